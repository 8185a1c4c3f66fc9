/*
 * A text field that also names the service its value belongs to.
 */
using A;
using System;

namespace MobileDevice
{
	public interface IServiceField : ITextField, ILabeledField, TLH, ICloneable, ANH, XVD
	{
		string Service { get; set; }
	}
}
