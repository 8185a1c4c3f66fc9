using System;
using System.Collections.Generic;
using ZALRELIN;
using VirtualFS;
using Multimedia;
using BlackBerryBackupDevice;
using Backup10;

namespace BlackBerryBackup10.Device
{
	internal class ContactAccountList: List<CAI>, NZH, ICollection<CAI>, IEnumerable<CAI>, System.Collections.IEnumerable, ISyncVersioned
	{
		#region Объявление членов

		private TZB device;
		private ZGK syncState;
		private int syncVersion;

		#endregion

		#region Конструкторы и финализаторы

		internal ContactAccountList(TZB device)
		{
			this.device = device;
		}

		#endregion

		public IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler handler, object state)
		{
            return null;
		}

		public CAI I()
		{
			throw new NotSupportedException();
		}

		public CAI I(string name)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Compares each BE with name, ignoring case, and returns the first match; for example,
		/// "Work" finds an item named "WORK". Returns null when nothing matches.
		/// </summary>
		public CAI OD(string name)
		{
			foreach (CAI item in this)
			{
				if (string.Compare(item.BE, name, true) == 0)
				{
					return item;
				}
			}

			return null;
		}

		/// <summary>
		/// Возвращает тип элементов, содержащихся в коллекции.
		/// </summary>
		public DHK BB
		{
			get { return DHK.NHB; }
		}

		/// <summary>
		/// Возвращает или задает последнее состояние синхронизации коллекции.
		/// </summary>
		public ZGK SyncState
		{
			get { return syncState; }
			internal set { syncState = value; }
		}

		/// <summary>
		/// Возвращает версию последней синхронизации этой коллекции.
		/// </summary>
		public int SyncVersion
		{
			get { return syncVersion; }
		}

		public AHK CB
		{
			get { return (AHK)1; }
		}

		/// <summary>
		/// The explicit NZH members forward to List&lt;CAI&gt;. The indexer throws
		/// ArgumentOutOfRangeException for an index outside 0..Count-1.
		/// </summary>
		void NZH.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		CAI NZH.this[int index]
		{
			get { return base[index]; }
		}
	}
}
