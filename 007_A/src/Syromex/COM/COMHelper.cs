using System;
using System.Runtime.InteropServices;

namespace Syromex.COM
{
	public static class COMHelper
	{
		/// <summary>
		/// The object behind a raw IUnknown, or null for a null pointer. The pointer keeps its own
		/// reference.
		/// </summary>
		public static object SafeGetObjectForIUnknown(IntPtr unknown)
		{
			if (unknown == IntPtr.Zero)
			{
				return null;
			}
			return Marshal.GetObjectForIUnknown(unknown);
		}

		/// <summary>
		/// Ends an object handed across the COM boundary: a runtime wrapper is released, a managed
		/// object is disposed. Null is ignored.
		/// </summary>
		public static void DisposeComObject(object value)
		{
			if (value == null)
			{
				return;
			}
			if (Marshal.IsComObject(value))
			{
				Marshal.ReleaseComObject(value);
			}
			else
			{
				IDisposable disposable = value as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
	}

	public class CreateInterfaceException : A.EngineCreateException
	{
		public CreateInterfaceException(string message, int errorCode) : base(message, errorCode)
		{
		}
	}
}
