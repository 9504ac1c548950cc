/*
 * Shortcuts to a type's table description, plus a copy of the comparison strings so callers never
 * change the shared array.
 */
using System;
using tattva2;

namespace tattva2.sql {
	public static class SqlUtils {
		public static iTable Table<T>() {
			return Table(typeof(T));
		}
		public static iTable Table(Type type) {
			return tattva2.sql.Table.GetTable(type);
		}
		public static String[] Compare() { return (String[])Constants.Value.mCndStrArray.Clone(); }
	}
}
