/*
 * Turns Reference attributes on columns into foreign key descriptions. References groups a table's
 * attributes by referenced type plus optional RefId, so several columns that point at one parent
 * with the same RefId form one composite key. Each grouped column is paired with a parent column,
 * found by the attribute's column name or else by the column's own name. Each reference's name is
 * built from the table name and the order in which it was created.
 */
using System;
using System.Text;
using System.Collections.Generic;
using tattva2;

namespace tattva2.sql {
	[Serializable]
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
	public class ReferenceAttribute : SqlAttribute {
		private Type mReference;
		private String mRefId;

		/// <summary>
		/// With no column name, the parent column is looked up under the child column's own name.
		/// </summary>
		public ReferenceAttribute(Type pType) : this(pType, null) { }
		internal static readonly Type Type = typeof(ReferenceAttribute);

		private String mRefCol = null;
		private RefUpdate mUpdate = RefUpdate.Restrict;
		private RefDelete mDelete = RefDelete.Restrict;

		public ReferenceAttribute(Type pType, String pColumn) {
			Utils.NullArg(pType, "pType");
			mReference = pType;
			mRefCol = pColumn;
		}

		public Type Reference { get { return mReference; } }
		public String RefId {
			get { return mRefId; }
			set { mRefId = value; }
		}
		public String ReferenceColumn { get { return mRefCol; } }

		public RefUpdate Update { get { return mUpdate; } set { mUpdate = value; } }
		public RefDelete Delete { get { return mDelete; } set { mDelete = value; } }
	}


	[Serializable]
	public class ReferenceColumn {
		private ReferenceAttribute mRefAttr;
		private iColumn mColumn;
		private iColumn mParent;

		public ReferenceColumn(iColumn pColumn, ReferenceAttribute pAttr, iTable pParentTable) {
			mRefAttr = pAttr;
			mColumn = pColumn;

			SearchParentColumn(pParentTable); // can throw exception from within
		}
		#region internal methods
		private void SearchParentColumn(iTable pParentTable) {
			String lColName = mRefAttr.ReferenceColumn;
			// Throws when the parent table has no such column, so a bad reference fails while the
			// references are being built.
			mParent = pParentTable.TableColumns[lColName != null ? lColName : mColumn.Name];
			if(mParent == null) {
				throw new SqlException(SqlErrorCode.NoRefColumn);
			}
		}
		#endregion internal methods
		public ReferenceAttribute RefAttr { get { return mRefAttr; } }
		public iColumn Column { get { return mColumn; } }
		public iColumn ParentColumn { get { return mParent; } }
	}

	[Serializable]
	class Reference : iReference {
		internal static List<iReference> References(iTable lTable) {
			List<String> lKeyCtr = new List<String>();
			Dictionary<String, Reference> lDic = new Dictionary<String, Reference>();

			foreach(iColumn lColumn in lTable.TableColumns) {
				foreach(ReferenceAttribute lRefAttr in lColumn.ReferenceAttrs) {
					String lKey = GetKey(lRefAttr.Reference, lRefAttr.RefId);
					Reference lRef = null;
					if(!lDic.TryGetValue(lKey, out lRef)) {
						lKeyCtr.Add(lKey);
						// lDic.Count before insertion gives each new reference a zero-based index
						// in first-seen order, and that index later goes into its name.
						lRef = new Reference(lTable, lRefAttr.Reference, lRefAttr.RefId, lDic.Count);
						lDic[lKey] = lRef;
					}
					lRef.Add(new ReferenceColumn(lColumn, lRefAttr, lRef.ParentTable));
				}
			}
			List<iReference> lR = new List<iReference>();
			// Walking the key list instead of the dictionary keeps the order in which each
			// reference was first met.
			foreach(String lKey in lKeyCtr) { lR.Add(lDic[lKey]); } // creates references in table.columns order
			return lR;
		}

		/// <summary>
		/// Example: type Ns.Customer with RefId "bill" gives "Ns.Customer:bill". Without a RefId it
		/// gives just "Ns.Customer", so all such attributes share one key.
		/// </summary>
		internal static String GetKey(Type pType, String pRefId) {
			StringBuilder lSB = new StringBuilder();
			lSB.Append(pType.FullName);
			if(pRefId != null) {
				lSB.Append(":");
				lSB.Append(pRefId);
			}

			return lSB.ToString();
		}

		private iTable mTable = null;

		private iTable mParentTable = null;
		private String mRefId = null;
		private List<ReferenceColumn> mRefCols = new List<ReferenceColumn>();

		private int mCtr = 0;

		public Reference(iTable pTable, Type pType, String pRefId, int pCtr) {
			mTable = pTable;
			mParentTable = tattva2.sql.Table.GetTable(pType);
			mRefId = pRefId;

			mCtr = pCtr;
		}

		public iTable Table { get { return mTable; } }

		public iTable ParentTable { get { return mParentTable; } }
		public String RefId { get { return mRefId; } }
		public ReferenceColumn[] RefCols { get { return mRefCols.ToArray(); } }

		/// <summary>
		/// The rules come only from the first column's attribute. Rules on the other columns of the
		/// same reference are not read.
		/// </summary>
		public RefUpdate OnUpdate { get { return mRefCols[0].RefAttr.Update; } }
		public RefDelete OnDelete { get { return mRefCols[0].RefAttr.Delete; } }

		private void Add(ReferenceColumn pRefCol) {
			mRefCols.Add(pRefCol);
		}

		/// <summary>
		/// Joins the prefix, the table name and the creation index with the underscore constant.
		/// Example: the second reference of table Order ends in Order, the underscore and 1.
		/// </summary>
		public void Expression(iSqlBuilder pBuilder) {
			StringBuilder lSB = pBuilder.Builder;
			Constants lConst = Constants.Value;

			lSB.Append(lConst.ForeignKeyPrefix);
			lSB.Append(lConst.Underscore);
			lSB.Append(mTable.Name);
			lSB.Append(lConst.Underscore);
			lSB.Append(mCtr);
		}
	}
}
