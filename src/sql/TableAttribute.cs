/*
 * Declares the class attribute that links a table class to its schema type, given once in the
 * constructor.
 */
using System;

namespace tattva2.sql {
	[Serializable]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class TableAttribute : SqlAttribute {
		public TableAttribute(Type pSchemaType) {
			mSchemaType = pSchemaType;
		}

		private Type mSchemaType = null;
		public Type SchemaType { get { return mSchemaType; } }

		public static readonly Type Type = typeof(TableAttribute);
	}
}
