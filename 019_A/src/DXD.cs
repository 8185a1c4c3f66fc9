using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace A
{
	internal class NativeIteratorHandle : NativeObjectHandle
	{
		private NativeIteratorHandle() : base(IntPtr.Zero, false)
		{
		}

		public NativeIteratorHandle(IntPtr handle, bool ownsHandle) : base(handle, ownsHandle)
		{
		}
	}

	internal class HandleCollection : IEnumerable<NativeObjectHandle>, IEnumerable<SafeHandle>, IEnumerable
	{
		private class HandleEnumerator : IEnumerator<NativeObjectHandle>, IEnumerator<SafeHandle>, IEnumerator
		{
			private NativeIteratorHandle iterator;

			private NativeObjectHandle current;

			private bool ownsIterator;

			public HandleEnumerator(NativeIteratorHandle iterator, bool ownsIterator)
			{
				this.iterator = iterator;
				this.ownsIterator = ownsIterator;
			}

			public void Dispose()
			{
				_ = XNK.I(current);
				if (ownsIterator)
				{
					_ = XNK.I(iterator);
				}
			}

			object IEnumerator.Current
			{
				get
				{
					return CurrentHandle;
				}
			}

			NativeObjectHandle IEnumerator<NativeObjectHandle>.Current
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

			public bool MoveNext()
			{
				_ = XNK.I(current);
				if (XNK.I(iterator))
				{
					current = XBE.I(iterator);
				}
				return XNK.I(current);
			}

			public void Reset()
			{
				XBE.kg(iterator);
			}
		}

		private NativeIteratorHandle iterator;

		private bool ownsIterator;

		public HandleCollection(NativeIteratorHandle iterator) : this(iterator, true)
		{
		}

		public HandleCollection(IntPtr iterator, bool ownsIterator) : this(new NativeIteratorHandle(iterator, ownsIterator), ownsIterator)
		{
		}

		public HandleCollection(NativeIteratorHandle iterator, bool ownsIterator)
		{
			this.iterator = iterator;
			this.ownsIterator = ownsIterator;
		}

		/// <summary>
		/// Every enumerator shares the same iterator, so separate enumerations move one native
		/// position rather than each having its own.
		/// </summary>
		public IEnumerator<NativeObjectHandle> GetEnumerator()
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

	internal class DeviceCollection : IEnumerable<RXD.DXD>, IEnumerable
	{
		private class DeviceEnumerator : IEnumerator<RXD.DXD>, IEnumerator
		{
			private NativeIteratorHandle iterator;

			private NativeObjectHandle current;

			private Guid deviceClass;

			public DeviceEnumerator(NativeIteratorHandle iterator, Guid deviceClass)
			{
				this.iterator = iterator;
				this.deviceClass = deviceClass;
			}

			/// <summary>
			/// The iterator is disposed even though the collection did not create it.
			/// HandleEnumerator only does this when it owns the iterator.
			/// </summary>
			public void Dispose()
			{
				_ = XNK.I(current);
				_ = XNK.I(iterator);
			}

			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			public RXD.DXD Current
			{
				get
				{
					string name = RXD.I(current);
					// A new DXD is built on every read of Current, and all of them wrap the same
					// current handle.
					return new RXD.DXD(current, name, deviceClass, RXD.MXD.Z);
				}
			}

			public bool MoveNext()
			{
				_ = XNK.I(current);
				if (XNK.I(iterator))
				{
					// Guid.Empty means no filter, so every element from the iterator is yielded as
					// it comes.
					if (YCE.I(deviceClass, Guid.Empty))
					{
						current = XBE.I(iterator);
					} else
					{
						// Keeps taking elements until one matches the numeric class, subclass and
						// protocol pattern for the requested class, or the iterator runs out.
						// Elements with no info are skipped.
						do
						{
							current = XBE.I(iterator);
							RXD.HXD info = RXD.ix(current);
							if (info != null)
							{
								// The CXD.DB class accepts two distinct patterns: 6/1/1, or
								// 255/255/0.
								if (YCE.I(deviceClass, CXD.DB))
								{
									if (info.CB == 6 && info.DB == 1 && info.EB == 1)
									{
										break;
									}
									if (info.CB == 255 && info.DB == 255 && info.EB == 0)
									{
										break;
									}
								} else if (YCE.I(deviceClass, CXD.HB) || YCE.I(deviceClass, CXD.IB))
								{
									if (info.BB == 2 && info.CB == 255 && info.DB == 66 && info.EB == 1)
									{
										break;
									}
									// In a do-while, continue jumps to the loop condition, so this
									// has the same effect as falling through.
									continue;
								} else if (YCE.I(deviceClass, CXD.PB))
								{
									if (info.BB == 2 && info.CB == 255 && info.DB == 254 && info.EB == 2)
									{
										break;
									}
								} else if (YCE.I(deviceClass, CXD.OB))
								{
									if (info.BB == 2 && info.CB == 8 && info.DB == 6 && info.EB == 80)
									{
										break;
									}
								} else if (YCE.I(deviceClass, CXD.MB) && info.CB == 9)
								{
									break;
								}
							}
						} while (XNK.I(current));
					}
				}
				return XNK.I(current);
			}

			public void Reset()
			{
				XBE.kg(iterator);
			}
		}

		private NativeIteratorHandle iterator;

		private Guid deviceClass;

		public DeviceCollection(NativeIteratorHandle iterator) : this(iterator, Guid.Empty)
		{
		}

		public DeviceCollection(NativeIteratorHandle iterator, Guid deviceClass)
		{
			this.iterator = iterator;
			this.deviceClass = deviceClass;
		}

		public IEnumerator<RXD.DXD> GetEnumerator()
		{
			return new DeviceEnumerator(iterator, deviceClass);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new DeviceEnumerator(iterator, deviceClass);
		}
	}
}
