/*
 * Delegate receiving USB device node info and an arrival flag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;

namespace A {
	internal delegate void USBDeviceChangedHandler(ZALRELIN.Device.Interop.DeviceHelper.USB_DEVICE_NODE_INFO usbInfo, Boolean isArrival);
}
