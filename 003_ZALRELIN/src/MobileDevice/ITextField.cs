/*
 * Labeled field holding a string value and a numeric type code.
 */
using A;
using System;

namespace MobileDevice
{
	public interface ITextField : ILabeledField, TLH, ICloneable, ANH, XVD
	{
		string Value { get; set; }

		int Type { get; set; }
	}
}
