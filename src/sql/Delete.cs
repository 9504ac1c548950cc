using System;
using System.Text;


namespace tattva2.sql
{
    /// <summary>
    /// Constructs SQL deletion to work on tables.
    /// </summary>
    [ Serializable() ]
    class Delete : iDelete
    {
        /// <summary>
        /// Table to delete from.
        /// </summary>
        private iTable mTable = null;

        /// <summary>
        /// Table to delete from.
        /// </summary>
        public iTable From
        {
            get
            {
                return mTable;
            }
        }

        /// <summary>
        /// Conditions of WHERE.
        /// </summary>
        private Conditions mConditions = new Conditions();

        /// <summary>
        /// Conditions of WHERE.
        /// </summary>
        public iConditions Where
        {
            get
            {
                return mConditions;
            }
        }

        /// <summary>
        /// Create a new deletion.
        /// </summary>
        /// <param name="pTable">Table to delete records from.</param>
        public Delete( iTable pTable )
        {
            mTable = pTable;
        } // Delete

        /// <summary>
        /// Build the SQL string for deletion.
        /// </summary>
        /// <param name="pBuilder">String to add expression to.</param>
        public void Expression( iSqlBuilder pBuilder )
        {
            StringBuilder sb = pBuilder.Builder;
            Constants c = Constants.Value;
            SqlClauses sc = SqlClauses.Value;

            // DELETE
            sc.DeleteFromTable( mTable, pBuilder );

            // With no conditions no WHERE clause is written, so the statement deletes every row in
            // the table.
            if ( mConditions.Count > 0 )
            {
                sb.Append( c.Space );
                sb.Append( c.WhereSpace );
                mConditions.Expression( pBuilder );
            }
        } // Expression
    }
}
