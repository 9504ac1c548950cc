/*
 * Models the SET list of an UPDATE. Each SetValue pairs a column with an expression and writes
 * "column = value" into the caller's builder, and SetValues collects them and joins them with
 * comma separators.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace tattva2.sql
{
    [ Serializable() ]
    class SetValue : iSetValue
    {
        private iColumn mColumn = null;

        public iColumn Column
        {
            get
            {
                return mColumn;
            }
        }

        private iExpression mValue = null;

        public iExpression Value
        {
            get
            {
                return mValue;
            }
        }

        public SetValue( iColumn pColumn, iExpression pValue )
        {
            mColumn = pColumn;
            mValue = pValue;
        }

        public void Expression( iSqlBuilder pBuilder )
        {
            mColumn.Expression( pBuilder );
            pBuilder.Builder.Append( Constants.Value.SpaceEqualToSpace );
            mValue.Expression( pBuilder );
        }
    }

    [ Serializable() ]
    class SetValues : List<iSetValue>, iSetValues
    {
        public iSetValue Add( iColumn pColumn, iExpression pValue )
        {
            iSetValue item = new SetValue( pColumn, pValue );
            base.Add( item );
            return item;
        }

        /// <summary>
        /// Wraps a raw value in a Literal, so a null value is written as the NULL keyword and any
        /// other value goes through the builder's AddParameter.
        /// </summary>
        public iSetValue Add( iColumn pColumn, object pValue )
        {
            return this.Add( pColumn, new Literal( pValue ) );
        }

        public void Expression( iSqlBuilder pBuilder )
        {
            Constants c = Constants.Value;
            StringBuilder sb = pBuilder.Builder;

            // Expects at least one item: with an empty list, base[0] throws
            // ArgumentOutOfRangeException. The first item is written alone, and each later one is
            // preceded by CommaSpace.
            int lc = this.Count;
            iSetValue tSetV = base[ 0 ];
            tSetV.Expression( pBuilder );
            for ( int i = 1; i < lc; i++ )
            {
                tSetV = base[ i ];
                sb.Append( c.CommaSpace );
                tSetV.Expression( pBuilder );
            }
        }
    }
}
