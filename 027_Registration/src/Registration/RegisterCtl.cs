/*
 * Drops the cached delegate and window references once base disposal has released the native
 * object.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Registration
{
	public partial class RegisterCtl : NSObject
	{
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// The references are cleared only when the handle is gone.
			if (this.Handle == IntPtr.Zero) {
				this.delegateRef   = null;
				this.firstWindowRef  = null;
				this.launchWndRef   = null;
				this.regWndRef = null;
			}
		}
	}
}
