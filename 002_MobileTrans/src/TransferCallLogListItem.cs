/*
 * Copies each call-log entry from the source device to the destination device. PrepareTransfer
 * must run first so the destination log is loaded. Transfer then optionally clears the
 * destination, adds every source entry, and saves the entries either one at a time or in one
 * batch, depending on the destination's sync methods. StepState moves through Loading, Loaded,
 * Start and Finish, and progress advances by one per entry.
 */
using System;

using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using ZALRELIN.Common;
using MobileTrans.UI;

namespace MobileTrans
{
	/// <summary>
	/// 通讯记录迁移类
	/// </summary>
	public class TransferCallLogListItem : TransferListItem
	{		
		public TransferCallLogListItem (int initialID, ZALRELIN.Device.IMobileDevice srcDevice, ZALRELIN.Device.IMobileDevice dstDevice, IRootTransferTask rootTask)
			: base (initialID, srcDevice, dstDevice, rootTask)
		{
			listType = TransferContent.Calllog;
		}

		// 设置迁移项数据,在PrepareTransfer函数中调用
		protected override void Init ()
		{
			// 显示名称
			this.GroupName = "Call logs";
			// 总条数
			this.TotalCount = this.sourceDevice.CallManager == null ? 0 : this.sourceDevice.CallManager.CallLog.Count;
		}
		
		/// <summary>
		/// 数据项目传输
		/// </summary>
		public override bool Transfer ()
		{
			// Returns true even when cancellation stops the copy early; the outcome shows only in
			// StepState.
			TransferCalllog ();
			return true;
		}

		public override void PrepareTransfer ()
		{
			// iOS调用之前必须先Load
			if (destDevice.CallManager != null && destDevice.CallManager.CallLog.SyncState != ZALRELIN.Device.SyncState.Loaded)
			{
				PhoneTransferTrace.Log("[PT] LoadData.CalllogManager.CallLog.Load");
				curTask = destDevice.CallManager.CallLog.Load ();
				// 等待Load完成
				curTask.WaitDone ();
				curTask = null;
			}

		}
		
		/// <summary>
		/// Calllog迁移
		/// </summary>
		void TransferCalllog ()
		{
			StepState = StepStates.Loading;

			if (rootTask.CleanBeforeTransfer)
			{
				curTask = destDevice.CallManager.ClearAll();
				curTask.WaitDone();
				curTask = null;
			}
			StepState = StepStates.Loaded;
			
			// A cancel here leaves StepState at Loaded, with the destination already cleared if
			// CleanBeforeTransfer was set.
			if (rootTask.IsCanceled)
				return;
				
			StepState = StepStates.Start;
			
			// When Add is supported, each entry is saved right after it is added inside the loop.
			bool supportAdd = ((destDevice.CallManager.CallLog.SupportSyncMethods & ZALRELIN.Device.MobileSyncMethods.Add) == ZALRELIN.Device.MobileSyncMethods.Add);
			ZALRELIN.Device.ICallManager sriM = sourceDevice.CallManager;

			foreach (var sItem in sourceDevice.CallManager.CallLog)
			{
				if (rootTask.IsCanceled)
					return;
				TimeSpan dur = sItem.Duration;
				//Android端 会下载通话时长为负值的通话记录,需要做下转换处理
				if(dur.Ticks < 0)	{
					// For example, a duration of -45 seconds is stored as 45 seconds.
					dur = new TimeSpan((System.Math.Abs(sItem.Duration.Ticks)));
				}
				var dItem = destDevice.CallManager.CallLog.Add(sItem.Number, sItem.Time, dur, sItem.CallType);
				//保存通讯记录
				PhoneTransferTrace.Log("[PT] TransferCalllog: sCalllogM.CallLog.Save");

				if (supportAdd)
				{
					curTask = dItem.Save();
					curTask.WaitDone();
					curTask = null;
				}

				// 统计已迁移的信条数
				ShowProgressStep(1, true);
				OnSaveProgress(this, new System.ComponentModel.ProgressChangedEventArgs(0, this));
			}
			// Save set without Add means the entries were only staged by Add, so the whole log is
			// saved once here. Finish is set only if that save succeeds; otherwise StepState stays
			// at Start.
			if ((destDevice.CallManager.CallLog.SupportSyncMethods & (ZALRELIN.Device.MobileSyncMethods.Save | ZALRELIN.Device.MobileSyncMethods.Add)) == ZALRELIN.Device.MobileSyncMethods.Save)
			{
				curTask = destDevice.CallManager.CallLog.Save(OnBatchSave, null);
				if (curTask != null && curTask.WaitDone ()) {
					StepState = StepStates.Finish;
				}
				curTask = null;
			}
			else
			{
				StepState = StepStates.Finish;
			}
		}
	}
}
