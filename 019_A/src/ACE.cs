using System;
using System.Runtime.CompilerServices;
using System.Security;

namespace A {
	/// <summary>
	/// The flag tells whether the USB device arrived or left.
	/// </summary>
	internal delegate void ACE(RXD.IXD usbInfo, Boolean isArrival);
}
