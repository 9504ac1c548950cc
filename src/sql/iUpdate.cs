namespace tattva2.sql
{
	/// <summary>Interface for all classes that form an UPDATE-statement</summary>
	public interface iUpdate : iInsUpdDel, iExpression
	{
		/// <summary>The table on which the operation has to be executed</summary>
		iTable Table { get; }
		/// <summary>Values to update</summary>
		iSetValues Set { get; }
		/// <summary>Conditions where the operation has to be executed</summary>
		iConditions Conditions { get; }
	}
}
