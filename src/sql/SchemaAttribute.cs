/*
 * Declares the attribute that marks an interface as a schema and holds an optional name, alias and
 * comment for the schema to read.
 */
using System;

namespace tattva2.sql {
	[Serializable]
	[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
	public class SchemaAttribute : SqlAttribute {
		private String mName = null;
		private String mAlias = null;
		private String mComment = null;
		/// <summary>
		/// The schema's name; empty means the type's name.
		/// </summary>
		public String Name { get { return mName; } set { mName = value; } }
		public String Alias { get { return mAlias; } set { mAlias = value; } }
		public String Comment { get { return mComment; } set { mComment = value; } }
		/// <summary>
		/// Type handle used to look the attribute up by reflection.
		/// </summary>
		public static readonly Type Type = typeof(SchemaAttribute);
	}
}
