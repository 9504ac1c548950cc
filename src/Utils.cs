using System;
using System.Collections.Generic;
using System.Linq;

namespace tattva2 {
	/// <summary>
	/// Argument checks and array helpers shared by every part.
	/// </summary>
	public static class Utils {
		/// <summary>
		/// Throws ArgumentNullException naming pName when pArg is null.
		/// </summary>
		public static void NullArg(object pArg, string pName) {
			if(pArg == null) {
				throw new ArgumentNullException(pName);
			}
		}

		/// <summary>
		/// Returns the items sorted by their IComparable order; equal items keep their order.
		/// </summary>
		public static T[] StableSort<T>(IEnumerable<T> pItems) where T : IComparable {
			return pItems.OrderBy(lItem => lItem, Comparer<T>.Default).ToArray();
		}

		/// <summary>
		/// True when both arrays are null, or have the same length and Object.Equals items.
		/// </summary>
		public static bool ArrayEquality(object[] pA, object[] pB) {
			if(pA == null || pB == null) {
				return pA == pB;
			}
			return pA.Length == pB.Length && pA.SequenceEqual(pB);
		}
	}

	/// <summary>
	/// String tests and the truncation that CopyBuilder's emitted copiers call.
	/// </summary>
	public static class UtilsString {
		/// <summary>
		/// True when the string holds a character other than white space.
		/// </summary>
		public static bool StringHasContent(string pStr) {
			return !string.IsNullOrWhiteSpace(pStr);
		}

		/// <summary>
		/// True when the string is neither null nor empty.
		/// </summary>
		public static bool StringNotEmpty(string pStr) {
			return !string.IsNullOrEmpty(pStr);
		}

		/// <summary>
		/// Cuts pStr to at most pLength characters; null stays null.
		/// </summary>
		public static string CopyTruncate(string pStr, int pLength) {
			return (pStr != null && pStr.Length > pLength) ? pStr.Substring(0, pLength) : pStr;
		}
	}

	public enum TattvaErrCode {
		Unknown,
		Rethrow,
		CsvError,
		DecoratorError,
		FormsError,
		SqlError
	}

	/// <summary>
	/// A member of a named set; a null Set means the default set.
	/// </summary>
	public interface iSet {
		string Set { get; }
	}

	/// <summary>
	/// Lookup by key with the order of insertion kept for enumeration.
	/// </summary>
	public interface iHashedCollection<X, Y> : IEnumerable<Y> {
		Y this[X pKey] { get; set; }
		bool TryGetValue(X pKey, out Y pValue);
		void Remove(X pKey);
		void Sort();
		void Sort(Comparison<Y> pCompare);
		Y[] ToArray();
		void Clear();
	}
}
