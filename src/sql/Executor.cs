using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace tattva2.sql {
	/// <summary>
	/// The iExecutor over an ADO.NET connection: it opens the connection and begins a transaction,
	/// and Dispose closes it.
	/// </summary>
	public class Executor : iExecutor {
		private IDbConnection mConn = null;
		private IDbTransaction mTrans = null;
		private IDbCommand mCmd = null;
		private TableMgr mTableMgr = null;
		private RowMgr mRowMgr = null;
		private ColMgr mColMgr = null;
		private SchemaMgr mSchemaMgr = null;

		/// <summary>
		/// Type handlers by property type; a handler's name is the column's SQL type.
		/// </summary>
		private static Dictionary<Type, iTypeHandler> sHandlers = new Dictionary<Type, iTypeHandler>();

		static Executor() {
			foreach(iTypeHandler lHandler in new iTypeHandler[] {
				new LongHandler("BIGINT"), new IntHandler("INT"), new StringHandler("VARCHAR"),
				new DoubleHandler("DOUBLE"), new DecimalHandler("DECIMAL"), new DateTimeHandler("DATETIME"),
				new BooleanHandler("BOOLEAN") }) {
				sHandlers[lHandler.Type] = lHandler;
			}
		}

		public Executor(IDbConnection pConn) {
			Utils.NullArg(pConn, "pConn");
			mConn = pConn;
			mConn.Open();
			mTrans = mConn.BeginTransaction();
			mCmd = mConn.CreateCommand();
			mCmd.Transaction = mTrans;
			mTableMgr = new TableMgr(this);
			mRowMgr = new RowMgr(this);
			mColMgr = new ColMgr(this);
			mSchemaMgr = new SchemaMgr(this);
		}

		public TableMgr TableMgr { get { return mTableMgr; } }
		public RowMgr RowMgr { get { return mRowMgr; } }
		public ColMgr ColMgr { get { return mColMgr; } }
		public SchemaMgr SchemaMgr { get { return mSchemaMgr; } }
		public IDbCommand Cmd { get { return mCmd; } }

		public void Commit() { mTrans.Commit(); }
		public void Rollback() { mTrans.Rollback(); }

		public void ThrowSqlExceptionIf(Exception pExc) {
			if(pExc != null) {
				throw new SqlException(SqlErrorCode.Database, pExc.Message, pExc);
			}
		}

		public void Dispose() {
			mCmd.Dispose();
			mConn.Close();
		}

		/// <summary>
		/// Runs a statement, its values as parameters.
		/// </summary>
		internal int Execute(iExpression pStatement) {
			return Prepare(pStatement).ExecuteNonQuery();
		}

		internal IDataReader Read(iExpression pSelect) {
			return Prepare(pSelect).ExecuteReader();
		}

		/// <summary>
		/// Puts the statement's text and parameters into the command.
		/// </summary>
		private IDbCommand Prepare(iExpression pStatement) {
			SqlBuilder lBuilder = new SqlBuilder();
			pStatement.Expression(lBuilder);
			lBuilder.Prepare(mCmd);
			return mCmd;
		}

		internal static iTypeHandler Handler(Type pType) {
			iTypeHandler lHandler = null;
			sHandlers.TryGetValue(pType, out lHandler);
			return lHandler;
		}
	}

	/// <summary>
	/// Finds the tables and creates them.
	/// </summary>
	public class TableMgr {
		private Executor mExe = null;
		internal TableMgr(Executor pExe) { mExe = pExe; }

		public iTable Table<X>() { return Table(typeof(X)); }
		public iTable Table(Type pType) { return tattva2.sql.Table.GetTable(pType); }

		/// <summary>
		/// CREATE TABLE with each column's type, the primary key, the uniques and the references.
		/// </summary>
		public void Create(Type pType) {
			Constants c = Constants.Value;
			SqlClauses sc = SqlClauses.Value;
			iTable lTable = Table(pType);
			mExe.Execute(new Statement(delegate(iSqlBuilder pBuilder) {
				StringBuilder sb = pBuilder.Builder;
				sb.Append(c.CreateTableSpace);
				lTable.Expression(pBuilder);
				sb.Append(c.Space);
				sb.Append(c.OpenParen);
				iColumn[] lCols = lTable.TableColumns.ToArray();
				for(int i = 0; i < lCols.Length; i++) {
					if(i > 0) {
						sb.Append(c.CommaSpace);
					}
					ColMgr.Definition(lCols[i], pBuilder);
				}
				if(lTable.TableColumns.PrimaryKey.Length > 0) {
					sb.Append(c.CommaSpace);
					sb.Append(c.PrimaryKeySpace);
					sc.List(lTable.TableColumns.PrimaryKey, pBuilder);
				}
				foreach(iUnique lUnique in Unique.Uniques(lTable)) {
					sb.Append(c.CommaSpace);
					sb.Append(c.ConstraintSpace);
					lUnique.Expression(pBuilder);
					sb.Append(c.SpaceUniqueSpace);
					sc.List(Array.ConvertAll(lUnique.Columns, lCol => (iExpression)lCol.Column), pBuilder);
				}
				foreach(iReference lRef in Reference.References(lTable)) {
					sb.Append(c.CommaSpace);
					sb.Append(c.ConstraintSpace);
					lRef.Expression(pBuilder);
					sb.Append(c.SpaceForeignKeySpace);
					sc.List(Array.ConvertAll(lRef.RefCols, lCol => (iExpression)lCol.Column), pBuilder);
					sb.Append(c.SpaceReferencesSpace);
					lRef.ParentTable.Expression(pBuilder);
					sb.Append(c.Space);
					sc.List(Array.ConvertAll(lRef.RefCols, lCol => (iExpression)lCol.ParentColumn), pBuilder);
					sb.Append(c.SpaceOnUpdateSpace);
					sb.Append(c.mRefActions[(int)lRef.OnUpdate]);
					sb.Append(c.SpaceOnDeleteSpace);
					sb.Append(c.mRefActions[(int)lRef.OnDelete]);
				}
				sb.Append(c.CloseParen);
			}));
		}
	}

	/// <summary>
	/// Reads, inserts, updates and deletes rows, matched by primary key.
	/// </summary>
	public class RowMgr {
		private Executor mExe = null;
		internal RowMgr(Executor pExe) { mExe = pExe; }

		/// <summary>
		/// A select of every column of X's table, to add conditions to.
		/// </summary>
		public iSelect Selector<X>() { return new SqlSelect(Table.GetTable(typeof(X))); }

		public X[] Select<X>(iSelect pSelect) { return (X[])Select(pSelect); }

		public Array Select(Type pType) { return Select(new SqlSelect(Table.GetTable(pType))); }

		/// <summary>
		/// Reads the rows of the select's table. A NULL reads as the column's
		/// DataAttribute.NullValue, else the type's default.
		/// </summary>
		public Array Select(iSelect pSelect) {
			iTable lTable = Table.GetTable(pSelect.ReturnType);
			iColumn[] lCols = lTable.TableColumns.ToArray();
			SqlFill lFill = SqlFillBuilder.Value[lTable];
			object[] lNulls = new object[lCols.Length];
			iTypeHandler[] lHandlers = new iTypeHandler[lCols.Length];
			for(int i = 0; i < lCols.Length; i++) {
				Type lType = lCols[i].ExprType;
				DataAttribute lData = lCols[i].DataAttribute;
				lNulls[i] = (lData != null && lData.NullValue != null) ? lData.NullValue
					: (lType.IsValueType ? Activator.CreateInstance(lType) : null);
				lHandlers[i] = Executor.Handler(lType);
			}
			ArrayList lRows = new ArrayList();
			using(IDataReader lReader = mExe.Read(pSelect)) {
				while(lReader.Read()) {
					object[] lValues = new object[lCols.Length];
					for(int i = 0; i < lCols.Length; i++) {
						int lIdx = lReader.GetOrdinal(lCols[i].Name);
						if(lReader.IsDBNull(lIdx)) {
							lValues[i] = lNulls[i];
						} else {
							lValues[i] = lHandlers[i] != null ? lHandlers[i].ReadDataReader(lReader, lIdx) : lReader.GetValue(lIdx);
						}
					}
					object lRow = Activator.CreateInstance(lTable.Type);
					lFill.SetAllColumns(lRow, lValues);
					lRows.Add(lRow);
				}
			}
			return lRows.ToArray(lTable.Type);
		}

		public void InsertObjects(Array pRows) {
			foreach(object lRow in pRows) {
				iTable lTable = Table.GetTable(lRow.GetType());
				Insert lInsert = new Insert(lTable);
				iColumn[] lCols = lTable.TableColumns.ToArray();
				object[] lValues = new object[lCols.Length];
				SqlFillBuilder.Value[lTable].GetAllColumns(lRow, lValues);
				for(int i = 0; i < lCols.Length; i++) {
					lInsert.Values.Add(lCols[i], lValues[i]);
				}
				mExe.Execute(lInsert);
			}
		}

		public void DeleteObjects(Array pRows) {
			foreach(object lRow in pRows) {
				Delete lDelete = new Delete(Table.GetTable(lRow.GetType()));
				KeyConditions(lDelete.From, lRow, lDelete.Where);
				mExe.Execute(lDelete);
			}
		}

		/// <summary>
		/// Sets the stored row's non-key columns to the wanted row's values.
		/// </summary>
		public void Update(object pStored, object pWanted) {
			iTable lTable = Table.GetTable(pStored.GetType());
			Update lUpdate = new Update(lTable);
			iColumn[] lCols = lTable.TableColumns.NonKeyColumns;
			object[] lValues = new object[lCols.Length];
			SqlFillBuilder.Value[lTable].GetNonKeyColumns(pWanted, lValues);
			for(int i = 0; i < lCols.Length; i++) {
				lUpdate.Set.Add(lCols[i], lValues[i]);
			}
			KeyConditions(lTable, pStored, lUpdate.Conditions);
			mExe.Execute(lUpdate);
		}

		/// <summary>
		/// Adds "key = value" for each primary key column of the row.
		/// </summary>
		private void KeyConditions(iTable pTable, object pRow, iConditions pWhere) {
			iColumn[] lKey = pTable.TableColumns.PrimaryKey;
			object[] lValues = new object[lKey.Length];
			SqlFillBuilder.Value[pTable].GetKeyColumns(pRow, lValues);
			for(int i = 0; i < lKey.Length; i++) {
				pWhere.Add(new Comparison(lKey[i], Constants.Value.mCndStrArray[0], new Literal(lValues[i])));
			}
		}
	}

	/// <summary>
	/// Adds and drops columns.
	/// </summary>
	public class ColMgr {
		private Executor mExe = null;
		internal ColMgr(Executor pExe) { mExe = pExe; }

		public void AlterAdd(iColumn pColumn) {
			Constants c = Constants.Value;
			mExe.Execute(new Statement(delegate(iSqlBuilder pBuilder) {
				pBuilder.Builder.Append(c.AlterTableSpace);
				pColumn.Table.Expression(pBuilder);
				pBuilder.Builder.Append(c.SpaceAddSpace);
				Definition(pColumn, pBuilder);
			}));
		}

		public void AlterDrop(iTable pTable, String pColumnName) {
			Constants c = Constants.Value;
			mExe.Execute(new Statement(delegate(iSqlBuilder pBuilder) {
				pBuilder.Builder.Append(c.AlterTableSpace);
				pTable.Expression(pBuilder);
				pBuilder.Builder.Append(c.SpaceDropColumnSpace);
				pBuilder.Builder.Append(pColumnName);
			}));
		}

		/// <summary>
		/// The column's name and SQL type: the DataAttribute's SqlSrvType, else the type handler's
		/// name, with the DataAttribute's length (and decimals) when it has one, e.g. VARCHAR(64).
		/// </summary>
		internal static void Definition(iColumn pColumn, iSqlBuilder pBuilder) {
			StringBuilder sb = pBuilder.Builder;
			DataAttribute lData = pColumn.DataAttribute;
			pColumn.Expression(pBuilder);
			sb.Append(Constants.Value.Space);
			if(lData != null && lData.SqlType.HasValue) {
				sb.Append(lData.SqlType.Value.ToString().ToUpperInvariant());
			} else {
				sb.Append(Executor.Handler(pColumn.ExprType).Name);
			}
			if(lData != null && lData.Length > 0) {
				sb.Append(Constants.Value.OpenParen);
				sb.Append(lData.Length);
				if(lData.Decimals > 0) {
					sb.Append(Constants.Value.CommaSpace);
					sb.Append(lData.Decimals);
				}
				sb.Append(Constants.Value.CloseParen);
			}
		}
	}

	/// <summary>
	/// Gives the schemas and starts their integrity.
	/// </summary>
	public class SchemaMgr {
		private Executor mExe = null;
		internal SchemaMgr(Executor pExe) { mExe = pExe; }

		public iSchema Schema<T>() { return tattva2.sql.Schema.GetSchema(typeof(T)); }

		/// <summary>
		/// The integrity of schema T on this executor; the caller runs TotalIntegrity on it.
		/// </summary>
		public iIntegrity<T> Integrity<T>(IntegrityEvents pEvents) { return new Integrity<T>(mExe, pEvents); }
	}

	/// <summary>
	/// A statement whose text a delegate writes.
	/// </summary>
	class Statement : iExpression {
		private Action<iSqlBuilder> mWrite = null;
		public Statement(Action<iSqlBuilder> pWrite) { mWrite = pWrite; }
		public void Expression(iSqlBuilder pBuilder) { mWrite(pBuilder); }
	}
}
