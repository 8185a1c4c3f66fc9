/*
 * A labeled contact field whose value is a DateTime.
 */
using A;
using System;

namespace MobileDevice
{
	public interface IDateField : ILabeledField, TLH, ICloneable, ANH, XVD
	{
		DateTime Date { get; set; }
	}
}
