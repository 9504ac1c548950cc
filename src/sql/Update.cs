using System;
using System.Text;

namespace tattva2.sql
{
    /// <summary>
    /// Implements update clause functionality.
    /// </summary>
    [ Serializable() ]
    class Update : iUpdate
    {
        /// <summary>
        /// Table to update.
        /// </summary>
        private iTable mTable = null;

        /// <summary>
        /// Table to update.
        /// </summary>
        public iTable Table
        {
            get
            {
                return mTable;
            }
        }


        /// <summary>
        /// SET to update.
        /// </summary>
        private iSetValues mSetValues = new SetValues();

        /// <summary>
        /// SET to update.
        /// </summary>
        public iSetValues Set
        {
            get
            {
                return mSetValues;
            }
        }

        /// <summary>
        /// Where clause to update.
        /// </summary>
        private iConditions mConditions = new Conditions();

        /// <summary>
        /// Where clause to update.
        /// </summary>
        public iConditions Conditions
        {
            get
            {
                return mConditions;
            }
        }

        /// <summary>
        /// Create a new update.
        /// </summary>
        /// <param name="pTable">Table to update records in.</param>
        public Update( iTable pTable )
        {
            mTable = pTable;
        } // Update

        /// <summary>
        /// Build the SQL string for the update.
        /// </summary>
        /// <param name="pBuilder">String to add expression to.</param>
        public void Expression( iSqlBuilder pBuilder )
        {
            Constants c = Constants.Value;
            StringBuilder sb = pBuilder.Builder;
            // Text is built as UPDATE, the table, SET with its values, then WHERE when conditions
            // exist.
            sb.Append( c.UpdateSpace );

            // Table to update.
            this.mTable.Expression( pBuilder );

            // Add the Set clauses.
            sb.Append( c.Space );
            sb.Append( c.SetSpace );
            mSetValues.Expression( pBuilder );


            // With no conditions no WHERE clause is written, so every row in the table is updated.
            if ( mConditions.Count > 0 )
            {
                // Where.
                sb.Append( c.Space );
                sb.Append( c.WhereSpace );
                mConditions.Expression( pBuilder );
            }
        } // Expression
    }
}
