/*
 * Declares three marker attributes that carry no data. Each may appear once per property and is
 * not inherited.
 */
using System;

namespace tattva2.sql {
	[Serializable]
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
	public class MasterDataAttribute : SqlAttribute {
	}
	[Serializable]
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
	public class MasterByKeyAttribute : SqlAttribute {
	}
	[Serializable]
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
	public class InitialDataAttribute : SqlAttribute {
	}
}
