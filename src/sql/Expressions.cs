using System;

namespace tattva2.sql
{
    /// <summary>
    /// A keyword element, of SQL.
    /// </summary>
    [ Serializable() ]
    public class Keyword : iExpression
    {
        /// <summary>
        /// Whether or not the keyword has spacing around it by default.
        /// </summary>
        private bool mSpacing = false;

        /// <summary>
        /// Whether or not the keyword has spacing around it by default.
        /// </summary>
        public bool Spacing
        {
            get
            {
                return mSpacing;
            }
        }

        /// <summary>
        /// The keyword string.
        /// </summary>
        private string mStr;

        /// <summary>
        /// The keyword string.
        /// </summary>
        public string Str
        {
            get
            {
                return mStr;
            }
        }

        /// <summary>
        /// Through the keyword string.
        /// </summary>
        /// <param name="pStr">keyword string.</param>
        public Keyword( string pStr )
            : this( pStr, false )
        {
        }

        /// <summary>
        /// Through the keyword string.
        /// </summary>
        /// <param name="pStr">keyword string.</param>
        /// <param name="pSpacing">For using white spaces.</param>
        public Keyword( string pStr, bool pSpacing )
        {
            mStr = pStr;
            mSpacing = pSpacing;
        }

        /// <summary>
        /// Append the actual text of the expression.
        /// </summary>
        public void Expression( tattva2.sql.iSqlBuilder pBuilder )
        {
            // With spacing on, the keyword gets one space on each side, e.g. "AND" is written as "
            // AND ".
            if ( mSpacing )
            {
                pBuilder.Builder.Append( Constants.Value.Space );
            }
            pBuilder.Builder.Append( mStr );
            if ( mSpacing )
            {
                pBuilder.Builder.Append( Constants.Value.Space );
            }
        }
    }

    /// <summary>
    /// A constant value in an expression. A null value is written as the NULL text; any other value
    /// is sent as a query parameter.
    /// </summary>
    [ Serializable() ]
    public class Literal : iValueExpr
    {
        private object mObject;

        public Literal()
            : this( null )
        {
        }
        public Literal( object pObject )
        {
            mObject = pObject;
        }

        /// <summary>
        /// Builds the sql expression to add to the query.
        /// </summary>
        /// <param name="pQuery">to add the expressions</param>
        public void Expression( tattva2.sql.iSqlBuilder pQuery )
        {
            if ( mObject == null )
            {
                pQuery.Builder.Append( Constants.Value.Null );
            }
            else
            {
                // A non-null value goes through AddParameter, so it is never appended to the SQL
                // text itself.
                pQuery.AddParameter( mObject );
            }            
        }

        public Type ExprType
        {
            get
            {
                // A null literal has no type, so ExprType is null and callers must allow for that.
                return ( mObject == null ? null : mObject.GetType() );
            }
        }
    }
}
