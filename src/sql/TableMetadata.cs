/*
 * Reads typed values from data reader columns. Each handler takes the raw column value and keeps
 * it when its runtime type already matches the handler's type. Otherwise it converts the value
 * through IConvertible, and returns a value that is not IConvertible unchanged.
 */
using System;
using System.Data;

namespace tattva2.sql {
	abstract class aTypeHandler<T> : iTypeHandler {
		private Type mType = typeof(T);
		private string mName = null;
		protected aTypeHandler(string pName) {
			mName = pName;
		}
		public Type Type { get { return mType; } }
		public string Name { get { return mName; } }

		/// <summary>
		/// The raw value always comes back through pValue. The result is true only for an exact
		/// runtime type match, so any other type goes on to conversion.
		/// </summary>
		protected Boolean GetValue(IDataReader pReader, int pIndex, out object pValue) {
			pValue = pReader.GetValue(pIndex);
			return pValue.GetType().Equals(typeof(T));
		}
		public abstract object ReadDataReader(IDataReader pReader, int pIndex);
	}
	class LongHandler : aTypeHandler<Int64> {
		public LongHandler(string pName) : base(pName) { }
		/// <summary>
		/// Example: a column that yields Int32 42 fails the Int64 match, and ToInt64 widens it to
		/// Int64 42. A null format provider means current-culture rules.
		/// </summary>
		public override object ReadDataReader(IDataReader pReader, int pIndex) {
			object o = null;
			if(!GetValue(pReader, pIndex, out o)) {
				if(o is IConvertible) {
					o = ((IConvertible)o).ToInt64(null);
				}
			}
			return o;
		}
	}
	class IntHandler : aTypeHandler<Int32> {
		public IntHandler(string pName) : base(pName) { }
		public override object ReadDataReader(IDataReader pReader, int pIndex) {
			object o = null;
			if(!GetValue(pReader, pIndex, out o)) {
				if(o is IConvertible) {
					o = ((IConvertible)o).ToInt32(null);
				}
			}
			return o;
		}
	}

	class StringHandler : aTypeHandler<String> {
		public StringHandler(string pName) : base(pName) { }
		/// <summary>
		/// Any IConvertible value, such as a number or a date, becomes its string form under
		/// current-culture formatting.
		/// </summary>
		public override object ReadDataReader(IDataReader pReader, int pIndex) {
			object o = null;
			if(!GetValue(pReader, pIndex, out o)) {
				if(o is IConvertible) {
					o = ((IConvertible)o).ToString(null);
				}
			}
			return o;
		}
	}

	class DoubleHandler : aTypeHandler<Double> {
		public DoubleHandler(string pName) : base(pName) { }
		public override object ReadDataReader(IDataReader pReader, int pIndex) {
			object o = null;
			if(!GetValue(pReader, pIndex, out o)) {
				if(o is IConvertible) {
					o = ((IConvertible)o).ToDouble(null);
				}
			}
			return o;
		}
	}
	class DecimalHandler : aTypeHandler<Decimal> {
		public DecimalHandler(string pName) : base(pName) { }
		public override object ReadDataReader(IDataReader pReader, int pIndex) {
			object o = null;
			if(!GetValue(pReader, pIndex, out o)) {
				if(o is IConvertible) {
					o = ((IConvertible)o).ToDecimal(null);
				}
			}
			return o;
		}
	}
	class DateTimeHandler : aTypeHandler<DateTime> {
		public DateTimeHandler(string pName) : base(pName) { }
		public override object ReadDataReader(IDataReader pReader, int pIndex) {
			object o = null;
			if(!GetValue(pReader, pIndex, out o)) {
				if(o is IConvertible) {
					o = ((IConvertible)o).ToDateTime(null);
				}
			}
			return o;
		}
	}
	class BooleanHandler : aTypeHandler<Boolean> {
		public BooleanHandler(string pName) : base(pName) { }
		/// <summary>
		/// A numeric value converts to true when it is nonzero, following the IConvertible rules
		/// for Boolean.
		/// </summary>
		public override object ReadDataReader(IDataReader pReader, int pIndex) {
			object o = null;
			if(!GetValue(pReader, pIndex, out o)) {
				if(o is IConvertible) {
					o = ((IConvertible)o).ToBoolean(null);
				}
			}
			return o;
		}
	}
}
