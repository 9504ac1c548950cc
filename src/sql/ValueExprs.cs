using System;
using System.Collections.Generic;

namespace tattva2.sql
{
    /// <summary>
    /// Represents a set of value expressions.
    /// </summary>
    [ Serializable() ]
    class ValueExprs : List<iValueExpr>, iValueExprs
    {
        /// <summary>
        /// Add a bunch of value expressions.
        /// </summary>
        void iValueExprs.AddRange( IEnumerable<iValueExpr> c )
        {
            // The explicit interface member forwards to List.AddRange, so items are appended in
            // enumeration order.
            base.AddRange( c );
        }
    }
}
