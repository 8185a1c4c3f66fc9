/*
 * Holds the call-log items of an Android device and keeps them in step with it. Sync requests the
 * logs page by page and replaces the whole list from the response, and Submit bundles the per-item
 * submits of all changed logs into one CommitTask. syncState moves through Synchronizing or
 * Committing and ends as Synchronized or FailedSync, depending on the outcome reported by the
 * response handlers.
 */
namespace ZALRELIN.Device.Android
{
	using System;

	using ZALRELIN.Device.DeviceConnection;
	using ZALRELIN.Device.DeviceConnection.Protocols;
	using ZALRELIN.Device.DeviceConnection.StringHelper;
	using ZALRELIN.Device.DeviceConnection.Tasks;

	using ZALRELIN.Device.Android.Connection;
	using ZALRELIN.Device.Android.Protocols;
	using ZALRELIN.Device.Android.Protocols.Packets;
	
	internal class CallLogs: DataItemList<CallLogItem, ICallLogItem>, ICallLogs, ISyncable, IAdroidSyncdItem
	{
		DeviceContext device;
		ItemListSyncState syncState;

		public CallLogs(DeviceContext device)
		{
			this.device = device;
		}

		/// <summary>
		/// Returns the list to an unknown, empty state, so the next Sync starts from scratch.
		/// </summary>
		internal void Reset()
		{
			syncState = ItemListSyncState.Unknown;
			ListClear();

			return;
		}

		public Task Sync(TaskOutputHandler handler, object context)
		{
			// Default paging of 50 items per page, with no task input.
			return this.Sync(50, null, handler, context);
		}

		public Task Sync(int itemsPerPage, TaskInput input, TaskOutputHandler handler, object context)
		{
			syncState = ItemListSyncState.Synchronizing;

			return CallLogQuery.Send(device.Connection, itemsPerPage,
				new IQResponseEventHandler(this.ProcessCallLogs),
				input, handler, context
			);
		}

		/// <summary>
		/// A successful response replaces the whole list. Each item is added with ListAdd and
		/// accepted, so freshly synced logs carry no pending change. Any other response leaves the
		/// items and sets FailedSync.
		/// </summary>
		private void ProcessCallLogs(object sender, IQResponseEventArgs e)
		{
			if(e.State == IQResponseType.response)
			{
				ListClear();
				CallLogResponse response = e.GetResponse<CallLogResponse>();
				if(response.items != null)
				{				
					foreach(CallLogNode c in response.items)
					{
						//Assemble all values into a new item.

						CallLogItem l = new CallLogItem(device, c);
						ListAdd(l);
						l.AcceptChanges();
					}
				}

				syncState = ItemListSyncState.Synchronized;
			}
			else
			{
				syncState = ItemListSyncState.FailedSync;
			}

			return;
		}

		public Task Submit(TaskOutputHandler handler, object context)
		{
			return this.Submit(handler, null, context);
		}

		/// <summary>
		/// Each changed item adds its own submit task to the commit, and the commit starts only
		/// after all of them have been added.
		/// </summary>
		public Task Submit(TaskOutputHandler handler, ItemCommitHandler itemHandler, object context)
		{
			syncState = ItemListSyncState.Committing;

			CommitTask commit = new CommitTask(device.Connection,
				new TaskOutputHandler(SubmitCallLogResponse),
				handler, context
			);

			CallLogItem[] callLogChanges = GetChanges();

			foreach(CallLogItem l in callLogChanges)
			{
				commit.Add(l.Submit(itemHandler, context));
			}
			
			commit.Start();

			return commit;
		}

		private void SubmitCallLogResponse(object sender, TaskOutputEventArgs e)
		{
			// Only a Complete output sets Synchronized. Any other output leaves the state as
			// Committing.
			if(e.Type == TaskOutputType.Complete)
			{
				syncState = ItemListSyncState.Synchronized;
			}
		}

		public SyncItemType SyncItemType
		{
			get { return SyncItemType.Pim; }
		}

		public ItemListSyncState SyncState
		{
			get { return syncState; }
			internal set { syncState = value; }
		}

		public ProtocolVersion ProtocolVersion
		{
			get { return ProtocolVersion.Protocol3; }
		}

		public ICallLogItem CreateItem(string number, System.DateTime callTime, System.TimeSpan duration, CallType callType)
		{
			CallLogItem call = new CallLogItem(device, number, callTime, duration, callType);
			Add(call);
			return call;
		}

		/// <summary>
		/// Linear search on WinCellID. Returns the first match or null.
		/// </summary>
		public CallLogItem GetItemByCallId(int id)
		{
			foreach(CallLogItem c in this)
			{
				if(c.WinCellID == id) { return c; }
			}
			return null;
		}

		ICallLogItem ICallLogs.GetItemByCallId(int id)
		{
			return GetItemByCallId(id);
		}

		void ICallLogs.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		ICallLogItem ICallLogs.this[int index]
		{
		    get { return base[index]; }
		}

		int IAdroidSyncdItem.SyncVersion
		{
			get { return syncVersion; }
		}

	}
}
