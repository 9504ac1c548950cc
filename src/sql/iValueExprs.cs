using System.Collections.Generic;

namespace tattva2.sql
{
/// <summary>Interface-definition for a collection of SQL-expressions</summary>
public interface iValueExprs : IList<iValueExpr>
{
	/// <summary>Adds the given expressions to the collection</summary>
	void AddRange(System.Collections.Generic.IEnumerable<iValueExpr> pAddItems);
}
}
