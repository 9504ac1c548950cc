/*
 * Builds schema descriptions from types marked with SchemaAttribute and caches one per type, so
 * repeated lookups share one instance.
 */
using System;
using System.Collections.Generic;
using tattva2;
using System.Reflection;

namespace tattva2.sql {
	[Serializable]
	class Schema : iSchema {
		/// <summary>
		/// The lock covers both the check and the insert, so concurrent callers for one type get
		/// one instance. A type without the attribute throws in the constructor and is not cached.
		/// </summary>
		public static iSchema GetSchema(Type pType) {
			iSchema schema = null;
			lock(sCache) {
				if(!sCache.TryGetValue(pType, out schema)) {
					schema = new Schema(pType);
					sCache[pType] = schema;
				}
			}
			return schema;
		}

		private Type mType = null;
		private SchemaAttribute mAttr = null;

		private Schema(Type pType) {
			Utils.NullArg(pType, "pType");

			mType = pType;

			mAttr = (SchemaAttribute)Attribute.GetCustomAttribute(mType, SchemaAttribute.Type);
			if(mAttr == null) {
				throw new SqlException(SqlErrorCode.NotSchema);
			}
		}
		/// <summary>
		/// An empty or null attribute name falls back to the type's own name.
		/// </summary>
		public String Name { get { return (UtilsString.StringNotEmpty(mAttr.Name)) ? mAttr.Name : mType.Name; } }
		public String Alias { get { return mAttr.Alias; } }
		public String Comment { get { return mAttr.Comment; } }
		public void Expression(iSqlBuilder pBuilder) { pBuilder.Builder.Append(Name); }

		public Type Type { get { return mType; } }

		private static Dictionary<Type, iSchema> sCache = new Dictionary<Type, iSchema>();
	}
}
