/*
 * Delegate receiving a context pointer and an iterator from native matching notifications.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A {
    internal delegate void IOServiceMatchingCallback(IntPtr refcon, IntPtr iterator);
}
