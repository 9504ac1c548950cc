using System;

namespace tattva2.sql {
	/// <summary>
	/// Abstract base of the sql attributes.
	/// </summary>
	[Serializable]
	public abstract class SqlAttribute : TattvaAttribute {
	}

	/// <summary>
	/// Marks a property as a column of its table. Name defaults to the property's name.
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class ColumnAttribute : SqlAttribute {
		private String mName = null;
		private bool mPrimaryKey = false;
		public String Name { get { return mName; } set { mName = value; } }
		/// <summary>
		/// The columns marked PrimaryKey form the table's key, in property order.
		/// </summary>
		public bool PrimaryKey { get { return mPrimaryKey; } set { mPrimaryKey = value; } }
		internal static readonly Type Type = typeof(ColumnAttribute);
	}

	/// <summary>
	/// A column's SQL type where the property type alone does not say it.
	/// </summary>
	public enum SqlSrvType {
		BigInt
	}

	/// <summary>
	/// Referential actions; the order matches Constants.mRefActions.
	/// </summary>
	public enum RefUpdate {
		Restrict,
		Cascade,
		SetNull,
		NoAction
	}

	public enum RefDelete {
		Restrict,
		Cascade,
		SetNull,
		NoAction
	}

	public enum SortOrder {
		Asc,
		Desc
	}

	/// <summary>
	/// The database's catalog, read by Integrity.
	/// </summary>
	[Schema]
	public interface InfoSchema {
	}
}
