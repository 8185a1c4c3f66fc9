/*
 * Delegate for native interest notifications carrying a service, message type and argument.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A {
	internal delegate void IOServiceInterestCallback(IntPtr refcon, IntPtr service, UInt32 messageType, IntPtr messageArgument);
}
