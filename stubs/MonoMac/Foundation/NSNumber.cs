// Stands in for the MonoMac library's MonoMac.Foundation.NSNumber: an object handle that holds a
// managed number or bool.
using System;
using System.Globalization;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	[Register ("NSNumber", true)]
	public class NSNumber : NSObject
	{
		internal NSNumber (object value) : base (NSObjectFlag.Empty)
		{
			LibObjc.SetValue (Handle, value);
		}

		public NSNumber (IntPtr handle) : base (handle)
		{
		}

		public string StringValue {
			get { return Convert.ToString (LibObjc.ValueOf (Handle), CultureInfo.InvariantCulture); }
		}

		public override string ToString ()
		{
			return StringValue;
		}
	}
}
