/*
 * Builds unique constraint descriptions from Unique attributes. Uniques pairs each column with
 * each of its attributes and groups the pairs by set name through SetManager. It then makes one
 * constraint per group, so columns that share a set name form a composite key, and all unnamed
 * ones share the default group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace tattva2.sql {
	[Serializable]
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
	public class UniqueAttribute : SqlAttribute {
		private String mSet;
		public static Type Type { get { return typeof(UniqueAttribute); } }
		#region constructors
		public UniqueAttribute() : this(null) { }
		public UniqueAttribute(String pSet) { mSet = pSet; }
		public String Set { get { return mSet; } }
		#endregion constructors
	}
	public class UniqueColumn : iSet {
		#region fields
		private iColumn mColumn;
		private UniqueAttribute mUniqueAttr;

		#endregion fields
		#region constructor
		public UniqueColumn(iColumn pCol, UniqueAttribute pAttr) {
			mUniqueAttr = pAttr;
			mColumn = pCol;
		}
		#endregion constructor
		public iColumn Column { get { return mColumn; } }
		public UniqueAttribute UniqueAttribute { get { return mUniqueAttr; } }
		public String Set { get { return mUniqueAttr.Set; } }
	}

	public class Unique : iUnique {
		public static List<iUnique> Uniques(iTable pTable) {
			List<UniqueColumn> lList = new List<UniqueColumn>();
			foreach(iColumn c in pTable.TableColumns) {
				foreach(UniqueAttribute lAttr in c.UniqueAttrs) {
					lList.Add(new UniqueColumn(c, lAttr));
				}
			}
			SetManager<UniqueColumn> lSetManager = new SetManager<UniqueColumn>();
			lSetManager.classify(lList.ToArray());
			List<iUnique> lR = new List<iUnique>();
			foreach(List<UniqueColumn> c in lSetManager.AllSets) {
				// c[0] is always present, because AllSets skips an empty default set and a named
				// set is created only when its first item is added.
				lR.Add(new Unique(pTable, c[0].Set, c.ToArray()));
			}
			return lR;
		}
		private iTable mTable = null;
		private UniqueColumn[] 	mCols = null;
		private String mSet;

		public Unique(iTable pTable, String pSetName, UniqueColumn[] pColumns) {
			mTable = pTable;
			mSet = pSetName;
			mCols = pColumns; }
		public iTable Table { get { return mTable; } }
		public UniqueColumn[] Columns { get { return mCols; } }
		/// <summary>
		/// Writes the prefix and the table name, then an underscore and the trimmed set name when
		/// one is given. The default set gets only the prefix and the table name.
		/// </summary>
		public void Expression(iSqlBuilder pBuilder) {
			StringBuilder lSB = pBuilder.Builder;
			Constants lConst = Constants.Value;

			lSB.Append(lConst.UniquePrefix);
			lSB.Append(mTable.Name);

			if(UtilsString.StringNotEmpty(mSet)) {
				lSB.Append(lConst.Underscore);
				lSB.Append(mSet.Trim());
			}
		}
		public String Set { get { return mSet; } }
	}
}
