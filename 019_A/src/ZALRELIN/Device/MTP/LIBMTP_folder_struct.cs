/*
 * Native folder tree node: pSibling links folders under the same parent, pChild points to the
 * first subfolder.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace ZALRELIN.Device.MTP {
	public struct LIBMTP_folder_struct {
		public UInt32 folder_id;
		public UInt32 parent_id;
		public UInt32 storage_id;
		public IntPtr pname;
		public IntPtr pSibling;
		public IntPtr pChild;
	}
}
