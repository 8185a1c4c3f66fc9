/*
 * Holds locked lists of device connections, USB device base info and device node info. Each list
 * locks on its inner List's SyncRoot for adds, removes, searches and copies. Monitor locks are
 * reentrant, so a member that holds the lock can call a search that takes it again, as
 * NodeInfoList.Add does with Find. DeviceConnectionList, when built with doEvent set, reports adds
 * and removals to ConnectionHub, and the other two lists raise nothing. Id searches ignore case
 * and return the first match or null.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace ZALRELIN.Device.Management
{
	public sealed class DeviceConnectionList : MarshalByRefObject, ICollection, ICollection<IDeviceConnection>, IDeviceConnectionCollect
	{
		private List<IDeviceConnection> list;
		/// <summary>
		/// Set once by the internal constructor; decides whether Add, Remove, RemoveAt and Clear
		/// call into ConnectionHub.
		/// </summary>
		private bool doEvent;
		
		internal DeviceConnectionList(bool doEvent)
		{
			list = new List<IDeviceConnection>();
			this.doEvent = doEvent;
		}


		public int Add(IDeviceConnection item)
		{
			lock (SyncRoot)
			{
				// The index is read before appending, so it is the new item's position: on a list
				// of 3 items Add returns 3.
				int index = list.Count;
				list.Add(item);
				// ConnectionHub.OnAddConnection is called while the lock is held, so another
				// thread needing this list waits until that call returns.
				if (doEvent)
				{
					ConnectionHub.OnAddConnection(item);
				}
				return index;
			}
		}

		public IUSBDeviceConnection Find(IDeviceNodeInfo nodeInfo)
		{
			if (nodeInfo != null)
			{
				lock (SyncRoot)
				{
					foreach (IDeviceConnection connection in this)
					{
						// Only USB-mode connections can match; the cast follows the mode check,
						// and each is compared by its DeviceInfo.DeviceNode.
						if (connection.Mode == DeviceConnectionMode.UsbConnect)
						{
							IUSBDeviceConnection usbConn = (IUSBDeviceConnection)connection;
							IDeviceNodeInfo connectionDeiceNodeInfo = usbConn.DeviceInfo.DeviceNode;

							if (nodeInfo.Equals(connectionDeiceNodeInfo))
							{
								return usbConn;
							}
						}
					};
				}
			}
			return null;
		}
		
		/// <summary>
		/// 根据网络信息查找需要的连接配置
		/// </summary>
		public IDeviceConnection Find(ZALRELIN.Device.Connection.IWirelessConnectionInfo nodeInfo)
		{
			if (nodeInfo!=null)
			{
				lock (SyncRoot)
				{
					foreach (IDeviceConnection connection in this)
					{
						// USB-mode connections are skipped, and the wireless info decides the
						// match through its own IsEqual.
						if (connection.Mode != DeviceConnectionMode.UsbConnect && nodeInfo.IsEqual(connection))
						{
							return connection;
						}
					};
				}
			}
			return null;
		}

		public IDeviceConnection Find(string deviceId, DeviceConnectionMode mode)
		{
			if (!string.IsNullOrEmpty(deviceId))
			{
				lock (SyncRoot)
				{
					foreach (IDeviceConnection connection in this)
					{
						// Id (ignoring case) and mode must both match: looking up "abc" in USB
						// mode returns a USB connection with id "ABC" but not one in another mode.
						if (string.Equals(connection.DeviceInfo.Id, deviceId, StringComparison.OrdinalIgnoreCase) && connection.Mode == mode)
						{
							return connection;
						}
					};
				}
			}
			return null;
		}

		public bool Contains(string deviceId, DeviceConnectionMode mode)
		{
			if (!string.IsNullOrEmpty(deviceId))
			{
				lock (SyncRoot)
				{
					foreach (IDeviceConnection connection in this)
					{
						if (string.Equals(connection.DeviceInfo.Id, deviceId, StringComparison.OrdinalIgnoreCase) && connection.Mode == mode)
						{
							return true;
						}
					};
				}
			}
			return false;
		}

		public void CopyTo(Array array, int index)
		{
			lock (SyncRoot)
			{
				((ICollection)list).CopyTo(array, index);
			}
		}


		public int Count
		{
			get { return list.Count; }
		}

		public bool IsSynchronized
		{
			get { return true; }
		}

		public IDeviceConnection[] ToArray()
		{
			lock (SyncRoot)
			{
				return list.ToArray();
			}
		}

		public object SyncRoot
		{
			get { return ((ICollection)list).SyncRoot; }
		}

		/// <summary>
		/// The enumerator is taken without the lock; if another thread adds or removes while it is
		/// in use, List's enumerator throws InvalidOperationException, so outside callers can lock
		/// SyncRoot or take a snapshot with ToArray.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		#region IList<T> 成员

		public IDeviceConnection this[int index]
		{
			get
			{
				return list[index];
			}
			set
			{
				list[index] = value;
			}
		}

		#endregion

		#region ICollection<T> 成员

		/// <summary>
		/// This explicit interface path only appends: it raises no add event, unlike the public
		/// Add.
		/// </summary>
		void ICollection<IDeviceConnection>.Add(IDeviceConnection item)
		{
			lock (SyncRoot)
			{
				list.Add(item);
			}
		}

		public void Clear()
		{
			IDeviceConnection[] connArray;
			lock (SyncRoot)
			{
				// The contents are copied before clearing so each removed connection can still be
				// reported; the hub calls happen after the lock is released, one per former entry.
				connArray = list.ToArray();
				list.Clear();
			}
			if (doEvent)
			{
				foreach (IDeviceConnection con in connArray)
				{
					ConnectionHub.OnConnectionRemoved(con);
				}
			}
		}

		public bool Contains(IDeviceConnection item)
		{
			return list.Contains(item);
		}

		public void CopyTo(IDeviceConnection[] array, int arrayIndex)
		{
			list.CopyTo(array, arrayIndex);
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove(IDeviceConnection item)
		{
			lock (SyncRoot)
			{
				bool rlt = list.Remove(item);
				if (doEvent)
				{
					ConnectionHub.OnConnectionRemoved(item);
				}
				return rlt;
			}
		}

		public void RemoveAt(int index)
		{
			// This throws ArgumentOutOfRangeException for an index outside 0..Count-1 before any
			// event is raised.
			IDeviceConnection item;
			lock (SyncRoot)
			{
				item = list[index];
				list.RemoveAt(index);
			}
			// The item read under the lock is reported after the lock is released, as in Clear.
			if (doEvent)
			{
				ConnectionHub.OnConnectionRemoved(item);
			}
		}

		#endregion
		#region IEnumerable<T> 成员

		IEnumerator<IDeviceConnection> IEnumerable<IDeviceConnection>.GetEnumerator()
		{
			return list.GetEnumerator();
		}

		#endregion
	}

	/// <summary>
	/// Unlike DeviceConnectionList, this list raises no hub events when it changes and is not a
	/// MarshalByRefObject.
	/// </summary>
	public sealed class USBDeviceBaseInfoList : ICollection
	{
		private List<IUSBDeviceBaseInfo> list;

		public USBDeviceBaseInfoList()
		{
			list = new List<IUSBDeviceBaseInfo>();
		}


		public int Add(IUSBDeviceBaseInfo item)
		{
			lock (SyncRoot)
			{
				int index = list.Count;
				list.Add(item);
				return index;
			}
		}

		public bool Remove(IUSBDeviceBaseInfo item)
		{
			lock (SyncRoot)
			{
				return list.Remove(item);
			}
		}

		public IUSBDeviceBaseInfo Find(string deviceId)
		{
			lock (SyncRoot)
			{
				foreach (IUSBDeviceBaseInfo item in this)
				{
					if (string.Equals(item.Id, deviceId, StringComparison.OrdinalIgnoreCase))
					{
						return item;
					}
				};
				return null;
			}
		}
		public IUSBDeviceBaseInfo Find(DeviceNodeInfo nodeInfo)
		{
			lock (SyncRoot)
			{
				foreach (IUSBDeviceBaseInfo item in this)
				{
					// Equals is called on the argument, so a null nodeInfo throws
					// NullReferenceException once the list has an item; an empty list returns
					// null.
					if (nodeInfo.Equals(item.DeviceNode))
					{
						return item;
					}
				};
				return null;
			}
		}

		public bool Contains(string deviceId)
		{
			lock (SyncRoot)
			{
				foreach (IUSBDeviceBaseInfo item in this)
				{
					if (string.Equals(item.Id, deviceId, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				};
				return false;
			}
		}

		public void CopyTo(Array array, int index)
		{
			lock (SyncRoot)
			{
				((ICollection)list).CopyTo(array, index);
			}
		}


		public int Count
		{
			get { return list.Count; }
		}

		public bool IsSynchronized
		{
			get { return true; }
		}

		public IUSBDeviceBaseInfo[] ToArray()
		{
			lock (SyncRoot)
			{
				return list.ToArray();
			}
		}

		public object SyncRoot
		{
			get { return ((ICollection)list).SyncRoot; }
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public IUSBDeviceBaseInfo this[int index]
		{
			get
			{
				return list[index];
			}
			set
			{
				list[index] = value;
			}
		}
	}

	internal sealed class NodeInfoList : ICollection
	{
		private List<DeviceNodeInfo> list;

		public NodeInfoList()
		{
			list = new List<DeviceNodeInfo>();
		}

		/// <summary>
		/// 添加(并加载)新项
		/// </summary>
		public DeviceNodeInfo Add(string deviceId)
		{
			lock (SyncRoot)
			{
				// Find takes the same lock, so the check and the add happen as one step and two
				// callers with the same id cannot both add an entry. An existing entry is reloaded
				// through Load rather than replaced, so references callers already hold stay the
				// same object.
				DeviceNodeInfo nodeInfo = Find(deviceId);
				if (nodeInfo == null)
				{
					nodeInfo = new DeviceNodeInfo(deviceId);
					list.Add(nodeInfo);
				}
				else
				{
					nodeInfo.Load();
				}
				return nodeInfo;
			}
		}

		/// <summary>
		/// Appends without checking for an existing entry, unlike Add(string).
		/// </summary>
		public int Add(DeviceNodeInfo item)
		{
			lock (SyncRoot)
			{
				int index = list.Count;
				list.Add(item);
				return index;
			}
		}

		public bool Remove(DeviceNodeInfo item)
		{
			lock (SyncRoot)
			{
				return list.Remove(item);
			}
		}

		public DeviceNodeInfo Find(string deviceId)
		{
			lock (SyncRoot)
			{
				foreach (DeviceNodeInfo item in this)
				{
					if (string.Equals(item.Id, deviceId, StringComparison.OrdinalIgnoreCase))
					{
						// Off Windows an id match alone is not enough: if DeviceHelper reports a
						// serial number for the id and it differs from the entry's, ignoring case,
						// the search moves on. Example: two entries share an id with serials "A"
						// and "B" and the device reports "B"; the first is skipped and the second
						// returned. An empty serial number accepts the first id match.
						if (!ZALRELIN.Common.OSUtils.IsWindows)
						{
							string serialNumber = ZALRELIN.Device.Interop.DeviceHelper.GetSerialNumber(deviceId);
							if (!string.IsNullOrEmpty(serialNumber) && !string.Equals(item.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase))
							{
								continue;
							}
						}
						return item;
					}
				};
				return null;
			}
		}
		public DeviceNodeInfo Find(DeviceNodeInfo nodeInfo)
		{
			lock (SyncRoot)
			{
				foreach (DeviceNodeInfo item in this)
				{
					if (nodeInfo.Equals(item))
					{
						return item;
					}
				};
				return null;
			}
		}

		public bool Contains(string deviceId)
		{
			lock (SyncRoot)
			{
				foreach (DeviceNodeInfo item in this)
				{
					// Unlike Find(string), this matches on id alone on every platform, so it can
					// return true where Find returns null.
					if (string.Equals(item.Id, deviceId, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				};
				return false;
			}
		}

		public void CopyTo(Array array, int index)
		{
			lock (SyncRoot)
			{
				((ICollection)list).CopyTo(array, index);
			}
		}


		public int Count
		{
			get { return list.Count; }
		}

		public bool IsSynchronized
		{
			get { return true; }
		}

		public DeviceNodeInfo[] ToArray()
		{
			lock (SyncRoot)
			{
				return list.ToArray();
			}
		}

		public object SyncRoot
		{
			get { return ((ICollection)list).SyncRoot; }
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public DeviceNodeInfo this[int index]
		{
			get
			{
				return list[index];
			}
			set
			{
				list[index] = value;
			}
		}
	}
	
}
