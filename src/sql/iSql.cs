using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;

namespace tattva2.sql {
	/// <summary>Anything that writes itself as SQL text</summary>
	public interface iExpression {
		void Expression(iSqlBuilder pBuilder);
	}

	/// <summary>The SQL text being built and the values of its parameters</summary>
	public interface iSqlBuilder {
		StringBuilder Builder { get; }
		/// <summary>Writes a parameter name into the text and keeps the value for the command</summary>
		void AddParameter(object pValue);
	}

	/// <summary>A table, view or other source in FROM</summary>
	public interface iRelation : iExpression {
	}

	public interface iRelations : IList<iRelation> {
		void AddRange(IEnumerable<iRelation> pAddItems);
	}

	public interface iSchema : iExpression {
		String Name { get; }
		String Alias { get; }
		String Comment { get; }
		Type Type { get; }
	}

	public interface iTable : iRelation {
		String Name { get; }
		Type Type { get; }
		iSchema Schema { get; }
		TableColumns TableColumns { get; }
		Array InitialData { get; }
		Array MasterData { get; }
		Array MasterByKey { get; }
		/// <summary>True when every column value of the two rows is equal</summary>
		bool AreEqual(object pRowA, object pRowB);
	}

	public interface iColumn : iValueExpr {
		String Name { get; }
		PropertyInfo PropertyInfo { get; }
		iTable Table { get; }
		DataAttribute DataAttribute { get; }
		ReferenceAttribute[] ReferenceAttrs { get; }
		UniqueAttribute[] UniqueAttrs { get; }
	}

	/// <summary>Conditions of a WHERE clause, joined by AND</summary>
	public interface iConditions : IList<iExpression>, iExpression {
	}

	public interface iSelect : iExpression {
		Type ReturnType { get; }
		iValueExprs Select { get; }
		iRelations From { get; }
		iConditions Where { get; }
		iSortOrders OrderBy { get; }
		Boolean Distinct { get; set; }
	}

	public interface iSetValue : iExpression {
		iColumn Column { get; }
		iExpression Value { get; }
	}

	public interface iSetValues : IList<iSetValue>, iExpression {
		iSetValue Add(iColumn pColumn, iExpression pValue);
		iSetValue Add(iColumn pColumn, object pValue);
	}

	public interface iOrder : iExpression {
		iValueExpr Column { get; }
		SortOrder SortOrder { get; }
	}

	public interface iSortOrders : IList<iOrder> {
		iOrder Add(iValueExpr pColumn, SortOrder pOrder);
		iOrder Add(iValueExpr pColumn);
		void AddRange<T>(T[] pItems) where T : iValueExpr;
	}

	public interface iUnique : iExpression {
		iTable Table { get; }
		UniqueColumn[] Columns { get; }
		String Set { get; }
	}

	public interface iReference : iExpression {
		iTable Table { get; }
		iTable ParentTable { get; }
		String RefId { get; }
		ReferenceColumn[] RefCols { get; }
		RefUpdate OnUpdate { get; }
		RefDelete OnDelete { get; }
	}

	public interface iFunction : iValueExpr {
		string Name { get; }
		iExpression[] Params { get; }
	}

	/// <summary>A statement that changes rows</summary>
	public interface iInsUpdDel : iExpression {
	}

	public interface iDelete : iInsUpdDel {
		iTable From { get; }
		iConditions Where { get; }
	}

	/// <summary>Reads a column value of one .NET type; Name is its SQL type</summary>
	public interface iTypeHandler {
		Type Type { get; }
		string Name { get; }
		object ReadDataReader(IDataReader pReader, int pIndex);
	}

	public interface iIntegrity<T> {
		void TotalIntegrity();
	}

	/// <summary>
	/// Moves a row's column values to and from an object[] in column order. SqlFillBuilder emits
	/// one per table, in another assembly.
	/// </summary>
	public interface SqlFill {
		void GetAllColumns(object pRow, object[] pValues);
		void GetKeyColumns(object pRow, object[] pValues);
		void GetNonKeyColumns(object pRow, object[] pValues);
		void SetAllColumns(object pRow, object[] pValues);
		void SetKeyColumns(object pRow, object[] pValues);
		void SetNonKeyColumns(object pRow, object[] pValues);
	}

	/// <summary>Hands out the executor an Execution runs on</summary>
	public interface iGetExe {
		iExecutor GetExe();
	}

	public interface iExecutionCallback {
		void Before(iExecutor exe, Execution pExecution);
		void After(iExecutor exe, Execution pExecution);
	}

	public enum ExecutionState {
		Init,
		Success,
		Fail
	}

	public delegate R ReturnExeDlgParam<R, P>(iExecutor exe, P pParam);
	public delegate void VoidExeDlgParam<P>(iExecutor exe, P pParam);
	public delegate R ReturnExeDlgVoid<R>(iExecutor exe);

	/// <summary>
	/// Works on one open connection and transaction, through its table, row, column and schema
	/// managers.
	/// </summary>
	public interface iExecutor : IDisposable {
		TableMgr TableMgr { get; }
		RowMgr RowMgr { get; }
		ColMgr ColMgr { get; }
		SchemaMgr SchemaMgr { get; }
		IDbCommand Cmd { get; }
		void Commit();
		void Rollback();
		/// <summary>Throws an SqlException carrying pExc, when there is one</summary>
		void ThrowSqlExceptionIf(Exception pExc);
	}
}
