/*
 * Holds the file and directory entries of one device listing as BaseDeviceFileSystemInfo items in
 * a DataItemList, and exposes them through several list interfaces whose members mostly forward to
 * the base list. The IFileSystemInfo overloads cast each argument down to BaseDeviceFileSystemInfo
 * before forwarding, while the IDeviceFileSystemInfo overloads pass values straight through. The
 * two sync capability flags are fixed by the constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Base
{
	public class BaseDeviceFileInfoList : DataItemList<BaseDeviceFileSystemInfo, IDeviceFileSystemInfo>, IDeviceFileInfoList
	{
		/// <summary>
		/// Both flag fields are set once in the constructor and only returned by SyncSupports and
		/// SupportSyncMethods; nothing here changes them.
		/// </summary>
		MobileSyncSupports syncSupports;
		MobileSyncMethods supportSyncMethods;
		/// <summary>
		/// complete state of <see cref="IMobileItem"/>
		/// </summary>
		protected SyncState syncState;
		
		public BaseDeviceFileInfoList(MobileSyncSupports syncSupports, MobileSyncMethods supportSyncMethods)
		{
			this.syncSupports = syncSupports;
			this.supportSyncMethods = supportSyncMethods;
		}

		#region IDeviceFileInfoList Members

		IDeviceFileInfo2 IDeviceFileInfoList.AddFile(string fullFileName)
		{
			throw new NotImplementedException();
		}

		IDeviceDirectoryInfo IDeviceFileInfoList.AddDirectory(string fullDirectoryName)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region IDeviceFileSystemInfoList Members


		/// <summary>
		/// Linear scan in list order that compares FullName with path by exact, case-sensitive
		/// string equality; returns the first match, or null when no entry matches, which includes
		/// an empty list.
		/// </summary>
		public IDeviceFileSystemInfo Find(string path)
		{
			foreach (IDeviceFileSystemInfo item in this)
			{
				if (item.FullName == path)
				{
					return item;
				}
			}
			return null;
		}
		
		#endregion

		#region IFileSystemList Members

		/// <summary>
		/// Explicit cast: an argument of any other IFileSystemInfo implementation throws
		/// InvalidCastException before the base list is touched; Contains and Remove below behave
		/// the same way.
		/// </summary>
		public void Add(IFileSystemInfo item)
		{
			base.Add((BaseDeviceFileSystemInfo)item);
		}

		public bool Contains(IFileSystemInfo item)
		{
			return base.Contains((BaseDeviceFileSystemInfo)item);
		}

		public void CopyTo(IFileSystemInfo[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}

		public bool Remove(IFileSystemInfo item)
		{
			return base.Remove((BaseDeviceFileSystemInfo)item);
		}

		#endregion

		#region IMobileReadSync Members

		IAsyncTask IMobileReadSync.Load(SyncCompletedHandler completed, object userState)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region IMobileWriteSync Members

		IAsyncTask IMobileWriteSync.Save(SyncCompletedHandler completed, object userState)
		{
			throw new NotImplementedException();
		}



		IAsyncTask IMobileListSync.Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object userState)
		{
			throw new NotImplementedException();
		}

		#endregion
		
		#region IMobileSync Members

		public MobileSyncMethods SupportSyncMethods
		{
			get { return supportSyncMethods; }
		}

		public MobileSyncSupports SyncSupports
		{
			get { return syncSupports; }
		}

		#endregion
		
		#region IMobileItemSync Members

		/// <summary>
		/// Returns the protected syncState field, which nothing in this class assigns, so it stays
		/// at the enum's default unless a subclass writes it.
		/// </summary>
		public SyncState SyncState
		{
			get { return syncState; }
		}

		#endregion

		#region IDeviceFileInfoList Members

		/// <summary>
		/// Unlike the IFileSystemInfo overloads above, this hands the value to the base list
		/// without a cast.
		/// </summary>
		bool IDeviceFileInfoList.Contains(IDeviceFileSystemInfo value)
		{
			return base.Contains(value);
		}

		void IDeviceFileInfoList.Clear()
		{
			this.Clear();
		}

		bool IDeviceFileInfoList.Remove(IDeviceFileSystemInfo value)
		{
			return base.Remove(value);
		}

		void IDeviceFileInfoList.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		#endregion

		#region IList2<IDeviceFileSystemInfo> Members

		IDeviceFileSystemInfo IDeviceFileInfoList.this[int index]
		{
			get
			{
				return this[index];
			}
		}

		#endregion
		
	}
}
