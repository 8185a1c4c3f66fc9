/*
 * Base field contract that adds a settable Label to TLH, ICloneable, ANH and XVD.
 */
using A;
using System;

namespace MobileDevice
{
	public interface ILabeledField : TLH, ICloneable, ANH, XVD
	{
		string Label { get; set; }
	}
}
