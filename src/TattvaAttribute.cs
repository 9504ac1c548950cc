/*
 * Abstract base class from which the copy and CSV attributes derive.
 */
using System;

namespace tattva2
{
	[Serializable()]
	public abstract class TattvaAttribute : Attribute
	{
		protected TattvaAttribute()
			: base()
		{
		}
	}
}
