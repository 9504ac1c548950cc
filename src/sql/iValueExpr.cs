using System;

namespace tattva2.sql
{
	/// <summary>Interface for all SQL-expressions, which will result in a value (see iValue-classes)</summary>
	public interface iValueExpr : iExpression
	{
		/// <summary>The class, corresponding with this expression (int, string, DateTime)</summary>
		Type ExprType { get; }
	}
}
