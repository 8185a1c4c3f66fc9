/*
 * Copies SMS threads, their messages and their attachments from the source device to the
 * destination. PrepareTransfer loads both thread lists and sums attachment sizes, which TotalSize
 * and DestTotalSize report. Transfer then loads the source threads if needed, optionally clears
 * the destination, and rebuilds each thread on the destination. Depending on the destination's
 * sync methods, messages are saved one at a time, saved in one batch after the loop, or committed
 * through an IMobileTransaction. Batch progress percentages are turned into message counts, and
 * batch-save failures raise alerts on the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;

using ZALRELIN.Device;
using SmsCapacitability = ZALRELIN.Device.SmsCapacitabilities;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.Android;
using ZALRELIN.Common;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MobileTrans
{
	
	public class TransferSmsListItem : TransferMediaListItem
	{
		/// <summary>
		/// Holds the last absolute message count derived from a percentage, so the next report
		/// passes only the difference to ShowProgressStep.
		/// </summary>
		private int currentCount = 0;
		private string saveDefaultSmsApp = null;
		/// <summary>
		/// RestoreDefaultSmsApp does nothing unless this is true; saveDefaultSmsApp holds the app
		/// name it puts back.
		/// </summary>
		private bool isDefaultSmsAppChanged = false;
		/// <summary>
		/// While this is true after a batch save, the save loop in TransferSms runs again, and the
		/// loop clears it each round.
		/// </summary>
		private bool retrySave = false;
		private int startProgress = 0;
		/// <summary>
		/// Total attachment bytes already on the destination, summed by CalculateSpace in
		/// PrepareTransfer.
		/// </summary>
		private long destReleasSpace = 0;
		/// <summary>
		/// True only when BeginTransaction succeeded. In that case the batch save is not awaited,
		/// and the work ends in Commit or Rollback.
		/// </summary>
		private bool inTransaction = false;
		/// <summary>
		/// Holds the thread-list load running in PrepareTransfer so that Cancel can stop it; null
		/// otherwise.
		/// </summary>
		private ZALRELIN.Device.IAsyncTask loadTask = null;
		
		public TransferSmsListItem (int initialID, ZALRELIN.Device.IMobileDevice srcDevice, ZALRELIN.Device.IMobileDevice dstDevice, IRootTransferTask rootTask) : base(initialID, srcDevice, dstDevice, rootTask)
		{
			listType = MobileTrans.UI.TransferContent.Sms;
		}

		/// <summary>
		/// Source attachment bytes, accumulated into needSpace by PrepareTransfer.
		/// </summary>
		public override long TotalSize
		{
			get
			{
				return needSpace;
			}
		}

		public override long DestTotalSize
		{
			get
			{
				return destReleasSpace;
			}
		}
		
		protected override void Init ()
		{
			this.GroupName = "Text messages";
			this.TotalCount = sourceDevice.SmsManager == null ? 0 : this.sourceDevice.SmsManager.SMSCount;
		}

		private int ShowSetDefaultSMSMessageBox()
		{
			UI.Transface transface = rootTask.TransferUI;
			NSAlert alert = transface.CommonAlert(UI.TransferAlertID.AlertIDSetDefaultSMS);
			return alert.RunModal();
		}
		
		private int ShowRestoreDefaultSMSMessageBox()
		{
			UI.Transface transface = rootTask.TransferUI;
			NSAlert alert = transface.CommonAlert(UI.TransferAlertID.AlertIDRestoreDefaultSMS);
			return alert.RunModal();
		}
		
		/// <summary>
		/// Exported under an Objective-C selector so it can be invoked by name. It keeps setting
		/// the destination's default SMS app back to the saved one and asking the user, until the
		/// manager reports the saved name (ignoring case), the task is canceled, or the dialog
		/// returns anything other than 1.
		/// </summary>
		[Export("RestoreDefaultSmsApp")]
		public void RestoreDefaultSmsApp ()
		{
			var manager = this.destDevice.SmsManager as IDefaultSMSAppManager;
			if (isDefaultSmsAppChanged && manager != null && manager.SupportDefaultSmsApp)
			{
				while (!rootTask.IsCanceled && 
				       !String.Equals(manager.DefaultSmsApp, saveDefaultSmsApp, StringComparison.InvariantCultureIgnoreCase)
				      )
				{
					manager.DefaultSmsApp = saveDefaultSmsApp;
					if (ShowRestoreDefaultSMSMessageBox() != 1)
						break;
				}
			}
		}
		
		public override void Cleanup()
		{
		}
		
		public override bool Transfer()
		{			
			if (!LoadSmsInfo())
			{
				return false;
			}
			
			// 检查是否已取消
			if (rootTask.IsCanceled)
				return false;
			
			return TransferSms();
		}

		/// <summary>
		/// Also cancels a thread-list load that is still running in PrepareTransfer.
		/// </summary>
		public override void Cancel()
		{
			base.Cancel();
			if (loadTask != null)
			{
				loadTask.Cancel();
			}
		}
		
		/// <summary>
		/// Loads the destination thread list and then the source thread list, each blocking and
		/// skipped if already loaded. A cancel before either load returns without computing space.
		/// Both totals are added to rather than reset, so every call adds the attachment sizes
		/// again.
		/// </summary>
		public override void PrepareTransfer ()
		{
			// iOS短信同步前必须先Load
			if (destDevice.SmsManager != null && destDevice.SmsManager.Threads.SyncState != SyncState.Loaded)
			{
				if (rootTask.IsCanceled)
					return;

				PhoneTransferTrace.Log("[PT] LoadData: destDevice.SmsManager.Threads.Load");
				loadTask = destDevice.SmsManager.Threads.Load((ZALRELIN.Device.SyncCompletedHandler)null, null);
				loadTask.ProgressChanged += new ProgressChangedEventHandler (OnLoadSMSProgress);
				loadTask.WaitDone ();
				loadTask = null;
			}
			
			if (sourceDevice.SmsManager != null && sourceDevice.SmsManager.Threads.SyncState != SyncState.Loaded)
			{
				if (rootTask.IsCanceled)
					return;
				
				PhoneTransferTrace.Log("[PT] LoadData: destDevice.SmsManager.Threads.Load");
				loadTask = sourceDevice.SmsManager.Threads.Load((ZALRELIN.Device.SyncCompletedHandler)null, null);
				loadTask.ProgressChanged += new ProgressChangedEventHandler (OnLoadSMSProgress);
				loadTask.WaitDone ();
				loadTask = null;
			}
			
			CalculateSpace(destDevice, ref destReleasSpace);
			CalculateSpace(sourceDevice, ref needSpace);
		}

		/// <summary>
		/// On each load progress event, cancels curTask if one is set and the root task is
		/// canceled.
		/// </summary>
		void OnLoadSMSProgress (object obj, System.ComponentModel.ProgressChangedEventArgs e)
		{
			if (rootTask.IsCanceled && curTask != null)
			{
				curTask.Cancel ();
			}
		}

		/// <summary>
		/// Adds the Size of every attachment in every thread while holding the list's SyncRoot
		/// lock. For example, attachments of 2048 and 1024 bytes add 3072 to space. Exceptions are
		/// swallowed per message's attachments and per thread, so a failure leaves a partial sum,
		/// and the walk stops after any thread at which the device is found offline.
		/// </summary>
		void CalculateSpace (ZALRELIN.Device.IMobileDevice device, ref long space)
		{
			try
			{
				lock (device.SmsManager.Threads.SyncRoot)
				{
					foreach(ZALRELIN.Device.ISmsThread smsThread in device.SmsManager.Threads)
					{
						try 
						{
							foreach(var smsItem in smsThread.Items)
							{
								if (smsItem.Attachments != null && smsItem.Attachments.Count > 0)
								{
									try 
									{
										foreach(var attachment in smsItem.Attachments)
										{
											space += attachment.Size;
										}
									}
									catch {}
								}
							}
						}
						catch {}
						
						if (!device.IsOnline)
						{
							Console.WriteLine ("device is offline while calcuting free space...");
							PhoneTransferTrace.Log ("device is offline while calcuting free space...");
							break;
						}
					}
				}
			}
			catch (Exception) 
			{
			}
		}

		/// <summary>
		/// Returns false on cancellation or on a failed source load, leaving StepState at Loading.
		/// The source is loaded only when it has an SMS manager that can read SMS and its threads
		/// are not yet loaded.
		/// </summary>
		bool LoadSmsInfo ()
		{
			bool ret = true;
			StepState = StepStates.Loading;
			ISmsManager sSmsM = sourceDevice.SmsManager;
			ISmsManager dSmsM = destDevice.SmsManager;
			
			if (sourceDevice.SmsManager != null && 
			    (sourceDevice.SmsManager.Capacitabilities & SmsCapacitability.ReadSMS) == SmsCapacitability.ReadSMS &&
			    (sSmsM.Threads == null || sSmsM.Threads.SyncState != SyncState.Loaded)
			   )
			{
				if (rootTask.IsCanceled)
					return false;
				
				PhoneTransferTrace.Log("[PT] TransferSms:  sSmsM.Threads.Load");
				curTask =  sSmsM.Threads.Load ();
				ret = curTask.WaitDone ();
				if (!ret)
					return ret;
				curTask = null;
			}
			
			// 检查是否已取消
			if (rootTask.IsCanceled)
				return false;

			// Clearing comes after the source load, so a failed or canceled load never empties the
			// destination.
			if (rootTask.CleanBeforeTransfer)
			{
				curTask = destDevice.SmsManager.ClearAll ();
				curTask.WaitDone ();
				curTask = null;
			}
			StepState = StepStates.Loaded;
			return ret;
		}
		
		bool TransferSms()
		{
			bool ret = true;
			StepState = StepStates.Start;
			
			ISmsManager sSmsM = this.sourceDevice.SmsManager;
			ISmsManager dSmsM = this.destDevice.SmsManager;
			
			var dSmsTL = this.destDevice.SmsManager.Threads;

			// dRtm marks an Apple destination and sRtm a BlackBerry source; they control the
			// placeholder message and the NotSent default below.
			bool dRtm = this.destDevice.DeviceInfo.OSPlatform == MobilePlatformID.Apple;
			bool sRtm = this.sourceDevice.DeviceInfo.OSPlatform == MobilePlatformID.BlackBerry;
			MobileSyncMethods sms_tm_support = dSmsM.Threads.SupportSyncMethods;
			bool supportAdd = (sms_tm_support & MobileSyncMethods.Add) == MobileSyncMethods.Add;
			bool supportBatchSave = (sms_tm_support & MobileSyncMethods.BatchSave) == MobileSyncMethods.BatchSave;
			bool should_reboot = false;
			
			IMobileTransaction mt = null;
			// A transaction is used only when the destination advertises BatchSave and its SMS
			// manager implements IMobileTransaction; otherwise supportBatchSave becomes false.
			if (supportBatchSave)
			{
				mt = dSmsM as IMobileTransaction;
				supportBatchSave = mt != null;
			}
			if (supportBatchSave)
			{
				inTransaction = mt.BeginTransaction();
			}

			// Threads are walked from the last index down to 0. Returning on cancel rolls back
			// any open transaction first.
			for (int i = sSmsM.Threads.Count - 1; i >=0 ; --i)
			{
				if (rootTask.IsCanceled)
				{
					return AbortTransaction(mt);
				}

				// 加载短信
				var sTh = sSmsM.Threads[i];
				if (sTh.Items.SyncState != SyncState.Loaded)
				{
					PhoneTransferTrace.Log("[PT] TransferSms:  smsThread.Items.Load");
					curTask = sTh.Items.Load ();
					curTask.WaitDone ();
					curTask = null;
				}

				// 等待加载完成
				if (rootTask.IsCanceled)
				{
					return AbortTransaction(mt);
				}
				
				string[] numbers = sTh.Numbers;
				// Threads without numbers, or whose first number is empty, are created under the
				// single number "Draft".
				string[] dNums = numbers == null || numbers.Length == 0 || string.IsNullOrEmpty (numbers [0]) ? new string[] { "Draft" } : numbers;
				var dTh = dSmsTL.Add(sTh.Id, dNums, sTh.Time);
				
				// Android手机需要先保存短信会话
				if ((sms_tm_support & MobileSyncMethods.Add) == MobileSyncMethods.Add)
				{
					// With Add support, the new thread is saved before any messages are added to
					// it.
					curTask = dTh.Save ();
					curTask.WaitDone ();
					curTask = null;
				}

				// 群发短信 
				bool isBatchMsg = (numbers != null && numbers.Length > 1 && !string.IsNullOrEmpty (numbers [0]));
				
				foreach(var smsItem in sTh.Items)
				{
					// 检查是否已取消
					if (rootTask.IsCanceled)
					{
						return AbortTransaction(mt);
					}

					string name = smsItem.Number;
					// An empty message number falls back to the thread's first number, and then to
					// "Draft" when the destination is Android.
					if (string.IsNullOrEmpty(name))
					{
						name = numbers != null && numbers.Length > 0 ? numbers[0] : smsItem.Number;
					}
					if (string.IsNullOrEmpty (name) && this.destDevice.DeviceInfo.OSPlatform == ZALRELIN.Device.MobilePlatformID.Android)
					{
						name = "Draft";
					}
					var dSti = dTh.Items.Add (smsItem.SmsType, name, smsItem.Body);
					
					var sendState = smsItem.SendState;
					// An Unknown send state from a BlackBerry source is stored as NotSent.
					if (sRtm && sendState == SmsSendState.Unknown)
					{
						sendState = SmsSendState.NotSent;
					}
					dSti.SendState = sendState;
					dSti.Read = smsItem.Read;
					dSti.Time = smsItem.Time;
					dSti.Subject = smsItem.Subject;
											
					// 拷贝彩信附件
					TransferAttachments(smsItem, dSti, inTransaction);
					
					// Only in Add mode is each message saved and counted here; a failed save of an
					// inbox message sets should_reboot. In the other modes, progress comes from
					// the batch task or the commit.
					if (supportAdd)
					{
						PhoneTransferTrace.Log("[PT] TransferSms: dThread.Items.Save");
						curTask = dSti.Save ();
						if (!curTask.WaitDone () && !should_reboot) {
							try {
								if (smsItem.SmsType == SmsType.Inbox)
									should_reboot = true;
							} catch (Exception) {
							}
						}

						curTask = null;
						// 统计已迁移的短信条数
						ShowProgressStep(1, true);
						OnSaveProgress(this, new ProgressChangedEventArgs(0, this));
					} 
				}
				// On an Apple destination not connected over RIM_USB, a placeholder message is
				// added, saved, deleted and saved again, so the thread ends up without it.
				if (dRtm && destDevice.ConnectionMode != DeviceConnectionMode.RIM_USB) {
					string num = numbers != null && numbers.Length > 0 ? numbers[0] : String.Empty;
					var dummyItem = dTh.Items.Add(SmsType.All, num, "Dummy Message");
					curTask = dummyItem.Save();
					curTask.WaitDone();
					curTask = null;
					dummyItem.Delete ();
					curTask = dummyItem.Save();
					if (curTask != null) {
						curTask.WaitDone();
						curTask = null;
					}
				}
			}
			
			// 批量保存短信
			if ((sms_tm_support & (MobileSyncMethods.Save | MobileSyncMethods.Add)) == MobileSyncMethods.Save)
			{
				// Runs when the destination supports Save but not Add. Inside a transaction the
				// task is not awaited here and ret is left unchanged; the commit below completes
				// the work.
				while (true)
				{
					PhoneTransferTrace.Log("[PT] TransferSms: dThread.Items.Save");
					
					curTask = destDevice.SmsManager.Threads.Save (
								new ZALRELIN.Device.SyncCompletedHandler (this.OnSaveSmsCompleted), null);
					curTask.ProgressChanged += new ProgressChangedEventHandler (curTask_ProgressChanged);
					if (!inTransaction)
					{
						ret = curTask.WaitDone ();
						curTask = null;
					}
					if (!retrySave)
						break;
					retrySave = false;
				}
			}
			
			// 批量保存短信
			if (inTransaction)
			{
				// A cancel after the loop discards the transaction and the pending thread changes.
				// Otherwise Commit is awaited, and ret follows the StepState that
				// OnCommitCallBackup sets.
				if (rootTask.IsCanceled)
				{
					mt.Rollback();
					destDevice.SmsManager.Threads.RejectChanges();
				}
				else
				{
					curTask = mt.Commit (OnCommitCallBackup);
					curTask.ProgressChanged += new ProgressChangedEventHandler(OnCommitProgress);
					curTask.WaitDone ();
					curTask = null;
					ret = StepState != StepStates.Failed;
				}
			}
			// A Failed state set by a save or commit callback is kept; any other state becomes
			// Finish.
			if (StepState != StepStates.Failed)
			{
				StepState = StepStates.Finish;
			}
			return ret;
		}
		
		/// <summary>
		/// Rolls back only if a transaction is open, and always returns false so callers can return
		/// the result directly.
		/// </summary>
		private bool AbortTransaction(IMobileTransaction mt)
		{
			if (inTransaction)
			{
				mt.Rollback();
				destDevice.SmsManager.Threads.RejectChanges();
			}
			return false;
		}

		/// <summary>
		/// On a failed commit, marks the step Failed and drops the uncommitted thread changes.
		/// </summary>
		void OnCommitCallBackup(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == SyncResult.Success)
			{
				StepState = StepStates.Finish;
			}
			else
			{
				StepState = StepStates.Failed;
				destDevice.SmsManager.Threads.RejectChanges();
			}
		}

		void OnCommitProgress (object obj, System.ComponentModel.ProgressChangedEventArgs e)
		{
			// For example, TotalCount 200 at 30% gives 60; with currentCount at 40,
			// ShowProgressStep receives 20.
			int newValue = this.TotalCount * e.ProgressPercentage / 100;
			ShowProgressStep(newValue - this.currentCount, true);
			this.currentCount = newValue;
		}

		/// <summary>
		/// For an Apple destination, appends each source message number not already present. The
		/// check compares the number trimmed and without a trailing ';', but the number is added
		/// unchanged. Other destinations get destNumbers back as is.
		/// </summary>
		string[] CheckNumbersByOsPlatform (ZALRELIN.Device.ISmsThread sourceThread, string[] destNumbers)
		{
			// 如果OS是Apple，则尝试将源短信中的Number添加到会话中
			if (destDevice != null && destDevice.DeviceInfo.OSPlatform == ZALRELIN.Device.MobilePlatformID.Apple)
			{
				List<string> ret = new List<string>(destNumbers);
				foreach(ISmsItem item in sourceThread.Items)
				{
					if (!ret.Contains(item.Number.Trim().TrimEnd(';')))
					{
						ret.Add(item.Number);
					}
				}
				return ret.ToArray();
			}
			return destNumbers;
		}
		
		/// <summary>
		/// Reacts only to failures with a nonzero error code, and moves the handling to the main
		/// thread because it runs a modal NSAlert.
		/// </summary>
		void OnSaveSmsCompleted (object sender, ZALRELIN.Device.SyncCompletedEventArgs e)
		{
			if (e.Result == SyncResult.Failed && e.ErrorCode != 0)
			{
				InvokeOnMainThread(()=>{
					// 处理短信保存失败的情况 在主线程执行alert/dialog
					SafeSaveSmsCompleted(sender,  e);
				});
			}
		}
		
		/// <summary>
		/// Marks the step Failed and picks an alert by SMSErrorCode; only the device-full alert
		/// includes ErrorText. Results other than Failed show nothing.
		/// </summary>
		void SafeSaveSmsCompleted (object sender, ZALRELIN.Device.SyncCompletedEventArgs e)
		{
			UI.Transface transface = rootTask.TransferUI;
			NSAlert alert = null;
			switch (e.Result)
			{
			case SyncResult.Failed:
				StepState = StepStates.Failed;
				switch ((SMSErrorCode)e.ErrorCode)
				{
				case SMSErrorCode.ErrorDeviceFull :
					alert =	transface.CommonAlertWithString(UI.TransferAlertID.AlertIDTransferFailedNoSpace, e.ErrorText);
					break;
				case SMSErrorCode.ErrorMessageNotRead :
					alert =	transface.CommonAlert(UI.TransferAlertID.AlertIDTransferFailedNotRead);
					break;
				case SMSErrorCode.ErrorSyncDisabled :
					alert =	transface.CommonAlert(UI.TransferAlertID.AlertIDTransferFailedSyncDisabled);
					break;
				default:
					alert =	transface.CommonAlert(UI.TransferAlertID.AlertIDTransferFailedCommon);
					break;
				}
				break;
			}
			if (alert != null)
			{
				System.Console.WriteLine("SaveSmsCompleted failed with errorCode:" + e.ErrorCode);
				alert.RunModal ();
			}
		}
		
		void curTask_ProgressChanged (object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			OnProgress (sender, e);
		}
		
		void OnProgress (object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			// Outside a transaction, converts the percentage into a count delta and updates the
			// tip text: "reboot" sets it, and any other non-empty UserState clears it.
			// OnSaveProgress is raised in both cases with currentCount.
			if (!inTransaction)
			{
				int newValue = TotalCount * e.ProgressPercentage / 100;
				ShowProgressStep(newValue - currentCount, true);
				currentCount = newValue;
				
				var userState = e.UserState as string;
				if (!string.IsNullOrEmpty (userState))
				{
					switch (userState)
					{
					case "reboot":
						this.rootTask.TransferTipInfo = "reboot";
						break;
					default:
						this.rootTask.TransferTipInfo = string.Empty;
						break;
					}
				}
			}
			OnSaveProgress(this, new ProgressChangedEventArgs(currentCount, this));
		}

		/// <summary>
		/// Each attachment is handled in its own try block, so a failing attachment is skipped and
		/// the rest are still copied.
		/// </summary>
		void TransferAttachments (ISmsItem sourceItem, ZALRELIN.Device.ISmsItem destItem, bool inTransaction)
		{
			if (sourceItem.Attachments == null || sourceItem.Attachments.Count == 0)
				return;
			
			var attachments = sourceItem.Attachments;
			foreach (IAttachment attachment in attachments)
			{
				try 
				{
					// iOS端rcpt-1.xml这个附件要忽略
					if ("application/smil".Equals(attachment.MimeType))
						continue;

					string fileName = attachment.FileName;
					string extension;
					// A name without an extension gets one from its MIME type; for example, if the
					// lookup yields "png", then "image001" becomes "image001.png".
					if (!String.IsNullOrEmpty(fileName) && 
					    String.IsNullOrEmpty(Path.GetExtension(fileName)))
					{
						extension = MimeTypes.ExtensionByMimeType(
							attachment.MimeType);
						if (!String.IsNullOrEmpty(extension))
						{
							fileName = fileName + "." + extension;
						}
					}
					string sfileName = PathUtils.ReplaceFileNameInvalidChars (fileName, ' ');
					// Attachments whose cleaned name is empty, or that are contacts, are added
					// with their properties only, and no data is written.
					if (String.IsNullOrEmpty(sfileName) || attachment.MediaType == MediaType.Contacts)
					{
						// 不能保存的附件，只创建附件，不保存附件数据
						var d_attm = destItem.Attachments.Add(attachment.Title, sfileName, attachment.MimeType, attachment.MediaType);
						
						// 赋值其它属性到目标对象
						IAssignable<IAttachment> aItem = d_attm as IAssignable<IAttachment>;
						if (aItem != null)
						{
							aItem.Assign(attachment);
						}
					}
					else
					{
						// 创建附件
						IMediaCapacitability destMediaMgr = null;
						var d_attm = destItem.Attachments.Add(attachment.Title, sfileName, attachment.MimeType, attachment.MediaType);
						
						// 保存附件
						bool ret = TransferAttachment(attachment, d_attm, fileName, sfileName, destMediaMgr, false, inTransaction);
						
						// 传送失败的话，从目标对象中删除该媒体
						if (!ret)
						{
							// A failed write removes the attachment, so the message keeps no entry
							// without data.
							destItem.Attachments.Remove(d_attm);
						}
					}
				}
				catch (Exception ex)
				{
				}
			}
		}
		
		/// <summary>
		/// Copies properties, opens the source as a sequential read stream and waits for the
		/// asynchronous write. Returns false on cancellation, on any exception, or when the write
		/// fails.
		/// </summary>
		protected bool TransferAttachment (IFileMedia sourceMedia, IFileMedia destMedia, string sourcefileName, string destFileName, 
		                                   IMediaCapacitability destMediaMgr, bool needConvert, bool inTransaction)
		{
			Stream sourceMediaStream = null;
			try 
			{
				// 赋值其它属性到目标对象
				IAssignable<IFileMedia> aItem = destMedia as IAssignable<IFileMedia>;
				if (aItem != null)
				{
					aItem.Assign(sourceMedia);
				}
				
				// 获取源媒体的Stream
				sourceMediaStream = sourceMedia.Open(
					FileStreamAccess.Read, 
					FileOptions.SequentialScan);
				if (rootTask.IsCanceled)
					return false; 
							
				// 目标媒体支持Stream，则写入媒体数据
				bool b = false;
		        if (sourceMediaStream.CanRead)
		        {
					curTask = destMedia.Write(
						sourceMediaStream,
						null, null);
					// 附件传送是异步动作
					curTask.ProgressChanged += new ProgressChangedEventHandler(OnAttachmentWriteProgress);
			        b = curTask != null && curTask.WaitDone();
				}
				
				// For an Apple destination the stream is left open here; OnAttachmentWriteProgress
				// closes a Stream passed as UserState once progress reaches 100.
				if (destDevice.DeviceInfo.OSPlatform != MobilePlatformID.Apple)
				{
					sourceMediaStream.Close ();
					sourceMediaStream = null;
				}
				return b;
			}
			catch (Exception ex)
			{
				Loger.Write ("TransferAttachment Error: ", ex);
				return false;
			}
		}

		void OnAttachmentWriteProgress (object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			// 传送成功后关闭Stream
			if (e.ProgressPercentage == 100)
			{
				try {
					if (e.UserState != null && e.UserState is Stream)
					{
						((Stream)e.UserState).Close();
					}
				} catch (Exception ex) {
				}
			}
		}
	}
}
