/*
 * Turns native IOKit iterators into .NET enumerations. IOIteratorEnumerable yields each raw object
 * handle. DevNodeInfoEnumerable wraps each object as a DeviceHelper.EnumDevNodeInfo and, when a
 * non-empty device class GUID is given, skips objects whose USB interface descriptor does not
 * match that class. Each enumerable passes its single iterator handle to every enumerator it
 * creates, and the native iterator keeps the position, since GetEnumerator never resets it. Each
 * MoveNext calls SafeClose on the previous object handle before advancing, so a yielded handle is
 * usable only until the next step or disposal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZALRELIN.Extensions;

namespace ZALRELIN.Device.Interop.Mac
{
	public class IOIteratorHandle : IOObjectHandle
	{
		/// <summary>
		/// Parameterless constructor for the interop marshaller, which sets the handle afterwards;
		/// the wrapper owns that handle.
		/// </summary>
		private IOIteratorHandle() : base(IntPtr.Zero, true)
		{
		}

		public IOIteratorHandle(IntPtr handle, bool ownsHandle) : base(handle, ownsHandle)
		{
		}
	}

	internal class IOIteratorEnumerable : IEnumerable<IOObjectHandle>, IEnumerable<SafeHandle>, IEnumerable
	{
		private class HandleEnumerator : IEnumerator<IOObjectHandle>, IEnumerator<SafeHandle>, IEnumerator
		{
			private IOIteratorHandle iterator;

			private IOObjectHandle current;

			private bool ownsIterator;

			/// <summary>
			/// When ownsIterator is false, Dispose leaves the iterator for the caller to close.
			/// </summary>
			public HandleEnumerator(IOIteratorHandle iterator, bool ownsIterator)
			{
				this.iterator = iterator;
				this.ownsIterator = ownsIterator;
			}

			public void Dispose()
			{
				current.SafeClose();
				if (ownsIterator)
				{
					iterator.SafeClose();
				}
			}

			object IEnumerator.Current
			{
				get
				{
					return CurrentHandle;
				}
			}

			IOObjectHandle IEnumerator<IOObjectHandle>.Current
			{
				get
				{
					return current;
				}
			}

			SafeHandle IEnumerator<SafeHandle>.Current
			{
				get
				{
					return current;
				}
			}

			public SafeHandle CurrentHandle
			{
				get
				{
					return current;
				}
			}

			/// <summary>
			/// Returns false once IOIteratorNext yields an invalid handle, which is how an
			/// exhausted IOKit iterator reports its end.
			/// </summary>
			public bool MoveNext()
			{
				current.SafeClose();
				if (iterator.IsValid())
				{
					current = MacNativeMethods.IOIteratorNext(iterator);
				}
				return current.IsValid();
			}

			/// <summary>
			/// Rewinds only the native iterator; the current handle stays until the next MoveNext
			/// closes it.
			/// </summary>
			public void Reset()
			{
				MacNativeMethods.IOIteratorReset(iterator);
			}
		}

		private IOIteratorHandle iterator;

		private bool ownsIterator;

		public IOIteratorEnumerable(IOIteratorHandle iterator) : this(iterator, true)
		{
		}

		/// <summary>
		/// The same flag decides whether the new handle releases the raw iterator and whether the
		/// enumerators close it on Dispose.
		/// </summary>
		public IOIteratorEnumerable(IntPtr iterator, bool ownsIterator) : this(new IOIteratorHandle(iterator, ownsIterator), ownsIterator)
		{
		}

		public IOIteratorEnumerable(IOIteratorHandle iterator, bool ownsIterator)
		{
			this.iterator = iterator;
			this.ownsIterator = ownsIterator;
		}

		public IEnumerator<IOObjectHandle> GetEnumerator()
		{
			return new HandleEnumerator(iterator, ownsIterator);
		}

		IEnumerator<SafeHandle> IEnumerable<SafeHandle>.GetEnumerator()
		{
			return new HandleEnumerator(iterator, ownsIterator);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new HandleEnumerator(iterator, ownsIterator);
		}
	}

	internal class DevNodeInfoEnumerable : IEnumerable<DeviceHelper.EnumDevNodeInfo>, IEnumerable
	{
		private class DeviceEnumerator : IEnumerator<DeviceHelper.EnumDevNodeInfo>, IEnumerator
		{
			private IOIteratorHandle iterator;

			private IOObjectHandle current;

			private Guid deviceClass;

			public DeviceEnumerator(IOIteratorHandle iterator, Guid deviceClass)
			{
				this.iterator = iterator;
				this.deviceClass = deviceClass;
			}

			/// <summary>
			/// Unlike HandleEnumerator, this has no ownership flag, so it always calls SafeClose on
			/// the shared iterator.
			/// </summary>
			public void Dispose()
			{
				current.SafeClose();
				iterator.SafeClose();
			}

			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			/// <summary>
			/// Builds a new info object on every read, taking the node id from the current handle,
			/// and always reports status OK.
			/// </summary>
			public DeviceHelper.EnumDevNodeInfo Current
			{
				get
				{
					string name = DeviceHelper.GetDeviceNodeId(current);
					return new DeviceHelper.EnumDevNodeInfo(current, name, deviceClass, DeviceHelper.DevNodeStatus.OK);
				}
			}

			public bool MoveNext()
			{
				current.SafeClose();
				if (iterator.IsValid())
				{
					// With Guid.Empty there is no filtering, so every object the iterator returns
					// is yielded.
					if (A.GuidEquality.AreEqual(deviceClass, Guid.Empty))
					{
						current = MacNativeMethods.IOIteratorNext(iterator);
					} else
					{
						// Pulls objects until one's interface descriptor matches the requested
						// class or the iterator runs out, and skips objects with no descriptor
						// info. For a GUID that no branch recognizes, nothing matches and the loop
						// runs the iterator dry.
						do
						{
							current = MacNativeMethods.IOIteratorNext(iterator);
							DeviceHelper.USBInterfaceDescInfo info = DeviceHelper.GetDeviceNodeInterfaceInfo(current);
							if (info != null)
							{
								// The WPD class accepts two distinct patterns: 6/1/1, or
								// 255/255/0.
								if (A.GuidEquality.AreEqual(deviceClass, DeviceClassGuids.GUID_DEVINTERCLASS_WPD))
								{
									if (info.bInterfaceClass == 6 && info.bInterfaceSubClass == 1 && info.bInterfaceProtocol == 1)
									{
										break;
									}
									if (info.bInterfaceClass == 255 && info.bInterfaceSubClass == 255 && info.bInterfaceProtocol == 0)
									{
										break;
									}
								} else if (A.GuidEquality.AreEqual(deviceClass, DeviceClassGuids.AndroidUSBClassId) || A.GuidEquality.AreEqual(deviceClass, DeviceClassGuids.AndroidWinUSBClassId))
								{
									// Android needs two endpoints and class 255, subclass 66,
									// protocol 1. For example, a 255/66/1 interface with three
									// endpoints is skipped.
									if (info.bNumEndpoints == 2 && info.bInterfaceClass == 255 && info.bInterfaceSubClass == 66 && info.bInterfaceProtocol == 1)
									{
										break;
									}
									continue;
								} else if (A.GuidEquality.AreEqual(deviceClass, DeviceClassGuids.IOSUSBInterfaceId))
								{
									if (info.bNumEndpoints == 2 && info.bInterfaceClass == 255 && info.bInterfaceSubClass == 254 && info.bInterfaceProtocol == 2)
									{
										break;
									}
								} else if (A.GuidEquality.AreEqual(deviceClass, DeviceClassGuids.GUID_DEVINTERFACE_USBCDROM))
								{
									// A CD-ROM match needs two endpoints plus class 8, subclass 6,
									// protocol 80.
									if (info.bNumEndpoints == 2 && info.bInterfaceClass == 8 && info.bInterfaceSubClass == 6 && info.bInterfaceProtocol == 80)
									{
										break;
									}
								} else if (A.GuidEquality.AreEqual(deviceClass, DeviceClassGuids.UsbHubClassId) && info.bInterfaceClass == IOKitDefines.kUSBHubClass)
								{
									// Hubs are matched on interface class alone, whatever their
									// endpoints, subclass or protocol.
									break;
								}
							}
						} while (current.IsValid());
					}
				}
				// Also reached with an invalid handle when the filter loop exhausts the iterator,
				// which ends the enumeration.
				return current.IsValid();
			}

			public void Reset()
			{
				MacNativeMethods.IOIteratorReset(iterator);
			}
		}

		private IOIteratorHandle iterator;

		private Guid deviceClass;

		/// <summary>
		/// Without a class GUID, every node is yielded unfiltered.
		/// </summary>
		public DevNodeInfoEnumerable(IOIteratorHandle iterator) : this(iterator, Guid.Empty)
		{
		}

		public DevNodeInfoEnumerable(IOIteratorHandle iterator, Guid deviceClass)
		{
			this.iterator = iterator;
			this.deviceClass = deviceClass;
		}

		public IEnumerator<DeviceHelper.EnumDevNodeInfo> GetEnumerator()
		{
			return new DeviceEnumerator(iterator, deviceClass);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new DeviceEnumerator(iterator, deviceClass);
		}
	}
}
