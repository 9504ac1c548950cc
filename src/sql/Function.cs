using System;

namespace tattva2.sql
{
    /// <summary>
    /// R sets only the reported ExprType; the parameters are not checked against it.
    /// </summary>
    [ Serializable() ]
    class Function<R> : iFunction
    {
        /// <summary>
        /// The parent clauses object.
        /// </summary>
        private SqlClauses mClauses = null;

        /// <summary>
        /// Name of the function.
        /// </summary>
        private string mName = null;

        /// <summary>
        /// Name of the function.
        /// </summary>
        public string Name
        {
            get
            {
                return mName;
            }
        }

        /// <summary>
        /// Parameters to send to the function.
        /// </summary>
        private iExpression[] mParams = new iExpression[0];

        /// <summary>
        /// Parameters to send to the function.
        /// </summary>
        public iExpression[] Params
        {
            get
            {
                return mParams;
            }
        }

        /// <summary>
        /// Initialize the function wrapper.
        /// </summary>
        /// <param name="pClauses">Parents SQL Cluases.</param>
        /// <param name="pName">Name of function.</param>
        /// <param name="pParams">Parameters passed to function.</param>
        public Function( SqlClauses pClauses, string pName, iExpression[] pParams )
        {
            mClauses = pClauses;
            mName = pName;
            // The caller's array is stored by reference, so later changes to it show up in the
            // generated SQL.
            mParams = pParams;
        }

        /// <summary>
        /// Type of the expression.
        /// </summary>
        public Type ExprType
        {
            get
            {
                return typeof( R );
            }
        } // ExprType


        /// <summary>
        /// Generate SQL for the function.
        /// </summary>
        /// <param name="pBuilder">To add the expression.</param>
        public void Expression( iSqlBuilder pBuilder )
        {
            // Rendering is left to the parent clauses object, which receives this function with
            // its name and parameters.
            mClauses.Function( this, pBuilder );
        } // Expression
    }
}
