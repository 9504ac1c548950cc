using System;
using System.Collections.Generic;
using System.Reflection;

namespace tattva2.sql {
	/// <summary>
	/// A class marked [Table]: its [Column] properties, its schema and its data arrays.
	/// </summary>
	[Serializable]
	class Table : iTable {
		/// <summary>
		/// Returns one shared Table per type. A class without TableAttribute throws NotTable.
		/// </summary>
		public static iTable GetTable(Type pType) {
			iTable lTable = null;
			lock(sCache) {
				if(!sCache.TryGetValue(pType, out lTable)) {
					lTable = new Table(pType);
					sCache[pType] = lTable;
				}
			}
			return lTable;
		}

		private static Dictionary<Type, iTable> sCache = new Dictionary<Type, iTable>();

		private Type mType = null;
		private iSchema mSchema = null;
		private TableColumns mColumns = null;

		private Table(Type pType) {
			Utils.NullArg(pType, "pType");
			mType = pType;

			TableAttribute lAttr = (TableAttribute)Attribute.GetCustomAttribute(mType, TableAttribute.Type);
			if(lAttr == null) {
				throw new SqlException(SqlErrorCode.NotTable, mType.FullName);
			}
			mSchema = tattva2.sql.Schema.GetSchema(lAttr.SchemaType);

			List<iColumn> lColumns = new List<iColumn>();
			foreach(PropertyInfo lProp in mType.GetProperties()) {
				ColumnAttribute lColAttr = (ColumnAttribute)Attribute.GetCustomAttribute(lProp, ColumnAttribute.Type);
				if(lColAttr != null) {
					lColumns.Add(new Column(this, lProp, lColAttr));
				}
			}
			mColumns = new TableColumns(lColumns);
		}

		public String Name { get { return mType.Name; } }
		public Type Type { get { return mType; } }
		public iSchema Schema { get { return mSchema; } }
		public TableColumns TableColumns { get { return mColumns; } }

		public Array InitialData { get { return StaticData(typeof(InitialDataAttribute)); } }
		public Array MasterData { get { return StaticData(typeof(MasterDataAttribute)); } }
		public Array MasterByKey { get { return StaticData(typeof(MasterByKeyAttribute)); } }

		/// <summary>
		/// The array that a static property marked with pAttrType returns, else null.
		/// </summary>
		private Array StaticData(Type pAttrType) {
			foreach(PropertyInfo lProp in mType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)) {
				if(Attribute.IsDefined(lProp, pAttrType)) {
					return lProp.GetValue(null, null) as Array;
				}
			}
			return null;
		}

		public bool AreEqual(object pRowA, object pRowB) {
			foreach(iColumn lCol in mColumns) {
				if(!Object.Equals(lCol.PropertyInfo.GetValue(pRowA, null), lCol.PropertyInfo.GetValue(pRowB, null))) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The schema's name, a dot, the table's name.
		/// </summary>
		public void Expression(iSqlBuilder pBuilder) {
			mSchema.Expression(pBuilder);
			pBuilder.Builder.Append(Constants.Value.Dot);
			pBuilder.Builder.Append(Name);
		}
	}

	/// <summary>
	/// A table's columns in property order, with lookup by column name.
	/// </summary>
	[Serializable]
	public class TableColumns : IEnumerable<iColumn> {
		private List<iColumn> mColumns = null;
		private Dictionary<String, iColumn> mByName = new Dictionary<String, iColumn>();
		private List<iColumn> mPrimaryKey = new List<iColumn>();
		private List<iColumn> mNonKey = new List<iColumn>();

		internal TableColumns(List<iColumn> pColumns) {
			mColumns = pColumns;
			foreach(Column lCol in pColumns) {
				mByName[lCol.Name] = lCol;
				(lCol.PrimaryKey ? mPrimaryKey : mNonKey).Add(lCol);
			}
		}

		/// <summary>
		/// The column of that name, or null for an unknown name.
		/// </summary>
		public iColumn this[String pName] {
			get {
				iColumn lCol = null;
				mByName.TryGetValue(pName, out lCol);
				return lCol;
			}
		}

		public iColumn[] PrimaryKey { get { return mPrimaryKey.ToArray(); } }
		public iColumn[] NonKeyColumns { get { return mNonKey.ToArray(); } }
		public iColumn[] ToArray() { return mColumns.ToArray(); }
		public IEnumerator<iColumn> GetEnumerator() { return mColumns.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return mColumns.GetEnumerator(); }
	}

	/// <summary>
	/// A [Column] property of a table class.
	/// </summary>
	[Serializable]
	class Column : iColumn {
		private iTable mTable = null;
		private PropertyInfo mProp = null;
		private ColumnAttribute mAttr = null;

		public Column(iTable pTable, PropertyInfo pProp, ColumnAttribute pAttr) {
			mTable = pTable;
			mProp = pProp;
			mAttr = pAttr;
		}

		/// <summary>
		/// ColumnAttribute.Name when it is not empty, else the property's name.
		/// </summary>
		public String Name { get { return UtilsString.StringNotEmpty(mAttr.Name) ? mAttr.Name : mProp.Name; } }
		public bool PrimaryKey { get { return mAttr.PrimaryKey; } }
		public PropertyInfo PropertyInfo { get { return mProp; } }
		public iTable Table { get { return mTable; } }
		public Type ExprType { get { return mProp.PropertyType; } }
		public DataAttribute DataAttribute { get { return (DataAttribute)Attribute.GetCustomAttribute(mProp, DataAttribute.Type); } }
		public ReferenceAttribute[] ReferenceAttrs { get { return (ReferenceAttribute[])Attribute.GetCustomAttributes(mProp, ReferenceAttribute.Type); } }
		public UniqueAttribute[] UniqueAttrs { get { return (UniqueAttribute[])Attribute.GetCustomAttributes(mProp, UniqueAttribute.Type); } }

		public void Expression(iSqlBuilder pBuilder) {
			pBuilder.Builder.Append(Name);
		}
	}
}
