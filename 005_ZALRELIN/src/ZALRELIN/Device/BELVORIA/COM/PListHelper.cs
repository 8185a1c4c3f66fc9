/*
 * Converts property-list bytes between binary and XML form. Each method parses the bytes with
 * NSPropertyList and writes them back in the requested format. Null input yields false and a null
 * output buffer. Parse errors are not caught here and reach the caller; IpaDecoder.Decode wraps
 * its call in a try block for that reason.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.BELVORIA.COM
{
	class PListHelper
	{
		//无缓冲区释放
		[DllImport("SEiMobileDevice.dll", ExactSpelling = true)]
        private static extern Int32 ReleaseBuf(IntPtr bufferPtr);

		//转换plist
		[DllImport("SEiMobileDevice.dll", ExactSpelling = true)]
        private static extern Int32 Plist2XML([In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Byte[] plistBuffer, Int32 plistLength,
            [Out]out IntPtr xmlBuffer, [Out]out Int32 xmlLength);

		//转换xml
		[DllImport("SEiMobileDevice.dll", ExactSpelling = true)]
        private static extern Int32 XML2Plist([In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]Byte[] xmlBuffer, Int32 xmlLength,
            [Out]out IntPtr plistBuffer, [Out]out Int32 plistLength);

		/// <summary>
		/// plist转xml
		/// </summary>
		/// <param name="plistBuffer">huan'cun</param>
		/// <param name="xmlBuffer"></param>
		/// <returns></returns>
		public static Boolean Plist2XML(byte[] plistBuffer, out byte[] xmlBuffer)
		{
            // Two-argument calls bind to this managed overload, not to the four-argument native
            // import of the same name.
            if (plistBuffer != null)
            {
                // A successful parse always returns true; whether the output is non-empty depends
                // only on NSPropertyList.
                xmlBuffer = NSPropertyList.FromData(plistBuffer).GetBytes(NSPropertyListFormat.Xml);
                return true;
            }
			else
			{
                xmlBuffer = null;
				return false;
			}
		}

		/// <summary>
		/// xml2Plist 和上面方法差不多
		/// </summary>
		/// <param name="xmlBuffer"></param>
		/// <param name="plistBuffer"></param>
		/// <returns></returns>
		public static Boolean XML2Plist(byte[] xmlBuffer, out byte[] plistBuffer)
		{
			if (xmlBuffer != null)
			{
                // Same path as Plist2XML, written out in binary format; both directions share one
                // parser, so either input form is accepted as far as FromData accepts it.
                plistBuffer = NSPropertyList.FromData(xmlBuffer).GetBytes(NSPropertyListFormat.Binary);
                return true;
			}
			else
			{
				plistBuffer = null;
				return false;
			}
		}
	}

    
}
