using System;

namespace tattva2.sql {
	/// <summary>
	/// Marks an interface as a schema. Schema rejects any type without it.
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
	public class SchemaAttribute : SqlAttribute {
		public static readonly Type Type = typeof(SchemaAttribute);
	}
}
