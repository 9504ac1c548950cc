using System;

namespace tattva2 {
	[Serializable]
	[AttributeUsage(AttributeTargets.Property)]
	public class ContainsAttribute : TattvaAttribute {
		public static readonly Type Type = typeof(ContainsAttribute);
	}

	/// <summary>
	/// Length 0 (UnknownLength) means the length is not specified. Decimals defaults to 0.
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class DataAttribute : TattvaAttribute {
		internal const Int32 UnknownLength = 0;

		#region Serializable
		public DataAttribute() : this(UnknownLength) { }
		#endregion Serializable

		private Int32 mLength = UnknownLength;
		private Int32 mDecimals = 0;
		private object mNullValue = null;
		private object mDefValue = null;
		private sql.SqlSrvType? mSqlType = null;

		/// <summary>
		/// Gives the column's SQL type where the property type alone does not say it.
		/// </summary>
		public DataAttribute(sql.SqlSrvType pSqlType) : this(UnknownLength) {
			mSqlType = pSqlType;
		}

		/// <summary>
		/// A negative length throws. Zero is allowed and means unknown.
		/// </summary>
		public DataAttribute(Int32 pLength) {
			if(pLength < 0) {
				throw new ArgumentOutOfRangeException("pLength", pLength, Resources.Err_InvalidSize);
			}
			mLength = pLength;
		}
		/// <summary>
		/// Max length of the property for string and byte[] arrays.
		/// Decimal places for floats and doubles.
		/// </summary>
		public Int32 Length { get { return mLength; } }
		/// <summary>
		/// A negative value throws. The exception reports the parameter as "pDecimals".
		/// </summary>
		public Int32 Decimals { get { return mDecimals; } set { if(value < 0) { throw new ArgumentOutOfRangeException("pDecimals", value, Resources.Err_InvalidSize); } else { mDecimals = value; } } }
		/// <summary>
		/// NullValue and DefaultValue are stored as given, with no check against the property's
		/// type.
		/// </summary>
		public object NullValue { get { return mNullValue; } set { mNullValue = value; } }
		public object DefaultValue { get { return mDefValue; } set { mDefValue = value; } }
		public sql.SqlSrvType? SqlType { get { return mSqlType; } }

		internal static readonly Type Type = typeof(DataAttribute);
	}
}
