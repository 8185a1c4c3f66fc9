/*
 * Moves data from a source mobile device to a destination device, or between a device and a
 * backup, while driving a macOS transfer window. StartTransfer builds one list item per selected
 * content type from the TransferParam and fills the UI with groups and tasks. It then queues
 * TransferWork on the thread pool and blocks in a modal loop on the connect window until the
 * transfer sheet ends. On the worker thread, CheckTransfer runs the encryption, storage and
 * Android permission checks, and DoTransfer then runs the items in order, cleans them up, restores
 * the default SMS app and may reboot the destination. The worker and the main thread share
 * curState, curTask, transedCount and endCode, and the worker passes UI updates to the main thread
 * through InvokeOnMainThread or BeginInvokeOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.IO;
using MonoMac.Foundation;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.BlackBerry;
using ZALRELIN.Device.IOS;
using ZALRELIN.Configuration;
using ZALRELIN.Common;
using MonoMac.AppKit;
using Syromex.CBS;
using MobileTrans.UI;

namespace MobileTrans
{
    /// <summary>
    /// Derives from NSObject so that worker-thread code can reach the main thread through
    /// InvokeOnMainThread and BeginInvokeOnMainThread. The constructor subscribes to the device
    /// events and Close unsubscribes from them, so one instance is tied to one pair of devices.
    /// </summary>
    public class TransferController : MonoMac.Foundation.NSObject,
        IRootTransferTask
    {
        private IMobileDevice destDevice;
        private IMobileDevice sourceDevice;
        private bool cleanBeforeTransfer;
        private TransferParam transferParams;
        /// <summary>
        /// Equals int.MaxValue for the full version; any other value makes IsTrialVersion true,
        /// which limits InitTransferItems to contacts and makes CheckTransfer skip every check.
        /// </summary>
        private int trialTransferCount;
        /// <summary>
        /// Environment.TickCount taken in StartTransfer; Close subtracts it from the current tick
        /// count to report the elapsed whole minutes.
        /// </summary>
        private int transferStartTick;
        private string transferCachePath;
        /// <summary>
        /// The async task the worker is currently waiting on, kept so that CancelTransfer on
        /// another thread can cancel it and wait for it. Each waiting site sets it back to null
        /// when the wait ends.
        /// </summary>
        private IAsyncTask curTask;
        /// <summary>
        /// Starts as None and moves to Working in TransferWork, and to Completed, Failed or
        /// Canceled later. Cancel and CancelTransfer change it only from None or Working, so a
        /// finished state is never overwritten by a cancel.
        /// </summary>
        private TransferWorkState curState;
        private bool isCompleted;
        private bool isWorking;
        private bool isTransSuccess;
        /// <summary>
        /// Set only by CancelTransfer. TransferCompleted reads it to choose endCode, and DoTransfer
        /// reads it to decide whether unfinished sub-items are forced to Failed.
        /// </summary>
        private bool cancelledByUser;
        /// <summary>
        /// Space budget on the destination. LoadDestDeviceFreeSpace sets it, both
        /// CheckDestDeviceFreeSpace overloads subtract what they reserve, and it is long.MaxValue
        /// when the storage information could not be loaded.
        /// </summary>
        private long destFreeSpace;
        /// <summary>
        /// Makes ShowNoSpaceErrorMessageBox queue its message at most once per controller.
        /// </summary>
        private bool alreadyShowNoSpaceMsgBox;
        private IList<TransferListItem> transferItems;
        private string tipInfo;
        private Transface transUI;
        /// <summary>
        /// Sum of the TotalCount of every created list item; UpdateProgress divides transedCount by
        /// it to get the overall progress fraction.
        /// </summary>
        private int TotalCount;
        private int transedCount;
        /// <summary>
        /// Value returned by StartTransfer. TransferCompleted sets it to 1 when the user did not
        /// cancel; CancelTransfer and a failed CheckTransfer set it to 0.
        /// </summary>
        private int endCode;
        /// <summary>
        /// Set when SafeCheckTransfer asks the Android destination to become the default SMS app;
        /// DoTransfer then calls RestoreDefaultSmsApp to put saveDefaultSmsApp back.
        /// </summary>
        private bool isDefaultSmsAppChanged;
        /// <summary>
        /// Static, so IDs keep growing across controllers. Each list item gets its own value, and
        /// initialID then moves on by the item's TotalCount plus one, leaving room for the sub-item
        /// IDs in between.
        /// </summary>
        private static int initialID;
        private string saveDefaultSmsApp;
        /// <summary>
        /// Set when SMS progress arrives while TransferTipInfo is "reboot". It is cleared, and the
        /// UI put back to Transfering, by the next progress event from a group that is not call log
        /// or SMS.
        /// </summary>
        private bool isIOSRebootState;
        /// <summary>
        /// Set when DestDeviceShutdowning vetoes a reboot of the destination; DoTransfer performs
        /// that reboot itself once the items are done.
        /// </summary>
        private bool destDeviceNeedReboot;
        private TransferListItem smsItem;
        /// <summary>
        /// Static completion callback for the transfer sheet, created on the first StartTransfer.
        /// It stops the modal loop so that RunModalForWindow returns.
        /// </summary>
        private static NSAction beginSheetComplete;
        /// <summary>
        /// While true, reboot requests from the destination are cancelled; DoTransfer clears it
        /// just before calling Reboot itself.
        /// </summary>
        private bool blockingReboot = true;
        private int MaxProgressValue = 100;

        /// <summary>
        /// Stores the devices, parameters and UI. It records usage statistics and hooks the device
        /// events only when both devices are non-null, and in every case finishes by updating the
        /// last-use time in Initialize.
        /// </summary>
        public TransferController (IMobileDevice destDevice, IMobileDevice sourceDevice, TransferParam param, int trialTransferCount, Transface ui)
        {
            // Objective-C objects autoreleased by the calls inside the block are released when the
            // pool is disposed at the end of the block.
            using (NSAutoreleasePool pool = new NSAutoreleasePool()) {
                this.destDevice = destDevice;
                this.sourceDevice = sourceDevice;
                this.cleanBeforeTransfer = param.CleanBeforeTransfer;
                this.transferParams = param;
                this.transferItems = new List<TransferListItem>();
                this.trialTransferCount = trialTransferCount;
                this.transUI = ui;
                // Close checks each device for null on its own before unsubscribing, so it stays
                // valid even when this branch was skipped.
                if ((destDevice != null) && (sourceDevice != null))
                {
                    ProductClient.AutoCreatedIncreaseDataCollect("SourcePhone", (sourceDevice.DeviceInfo.Manufacturer.ToLower() + "_" + sourceDevice.DeviceInfo.Model.ToLower()));
                    ProductClient.AutoCreatedIncreaseDataCollect("DestinationPhone", (destDevice.DeviceInfo.Manufacturer.ToLower() + "_" + destDevice.DeviceInfo.Model.ToLower()));
                    ProductClient.AutoCreatedIncreaseDataCollect("Source_Destination", (sourceDevice.DeviceInfo.Manufacturer.ToLower() + "_" + sourceDevice.DeviceInfo.Model.ToLower() + "___" + destDevice.DeviceInfo.Manufacturer + "_" + destDevice.DeviceInfo.Model.ToLower()));
                    // The shutdown handler can veto destination reboots while a transfer runs;
                    // both devices' disconnect events only record statistics.
                    destDevice.Shutdowning += new DeviceShutdowningEventHandler(DestDeviceShutdowning);
                    destDevice.DisConnected += new EventHandler(destDisConnected);
                    sourceDevice.DisConnected += new EventHandler(sourceDisConnected);
                }

                Initialize();
            }
        }

        /// <summary>
        /// Created lazily. On the first read, and on any read while the cached value is still null
        /// or empty, it takes the path from the application configuration and creates the directory
        /// if it does not exist.
        /// </summary>
        public string TransferCachePath
        {
            get
            {
                if (string.IsNullOrEmpty(transferCachePath))
                {
                    transferCachePath = ZalrelinConfig.AppConfig.WorkingDirectory.TransferCachePath;
                    DirectoryInfo dir = new DirectoryInfo(transferCachePath);
                    if (!dir.Exists)
                    {
                        dir.Create();
                    }
                }
                return transferCachePath;
            }
        }

        public TransferWorkState CurrentState
        {
            get
            {
                return curState;
            }
        }

        /// <summary>
        /// IsCompleted, IsFailed and IsCanceled are each read from curState, so at most one of them
        /// is true at a time.
        /// </summary>
        [Browsable(false)]
        public bool IsCompleted
        {
            get
            {
                return curState == TransferWorkState.Completed;
            }
        }

        [Browsable(false)]
        public bool IsFailed
        {
            get
            {
                return curState == TransferWorkState.Failed;
            }
        }

        [Browsable(false)]
        public bool IsCanceled
        {
            get
            {
                return curState == TransferWorkState.Canceled;
            }
        }

        public bool CleanBeforeTransfer
        {
            get
            {
                return cleanBeforeTransfer;
            }
        }

        /// <summary>
        /// The setter ignores null or empty values, so once set the tip can only be replaced, never
        /// cleared. OnTransSubItemProgressChanged compares it with "reboot".
        /// </summary>
        public string TransferTipInfo
        {
            get
            {
                return tipInfo;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    tipInfo = value;
                }
            }
        }

        public Transface TransferUI
        {
            get
            {
                return transUI;
            }
        }

        /// <summary>
        /// True only when both the source and the destination report that they are online.
        /// </summary>
        public bool IsDevicesOnline    // 设备是否都在线
        {
            get
            {
                return this.sourceDevice.IsOnline && this.destDevice.IsOnline;
            }
        }

        /// <summary>
        /// Reports how many whole days have passed since the last transfer, then saves the current
        /// time as the new last-use time. For example, a last use 3 days and 5 hours ago sends "3".
        /// A negative day count, from a saved time in the future, sends nothing.
        /// </summary>
        private void Initialize()
        {
            DateTime lastUseTime = ZalrelinConfig.AppConfig.PhoneTransfer.LastPhoneTransferTime;
            TimeSpan cha = DateTime.Now - lastUseTime;
            if (cha.Days >= 0)
            {
                ProductClient.AutoCreatedIncreaseDataCollect("TransDay", cha.Days.ToString());
            }
            ZalrelinConfig.AppConfig.PhoneTransfer.LastPhoneTransferTime = DateTime.Now;
        }

        /// <summary>
        /// Unsubscribes the device handlers and reports the transfer time. Removing a handler with
        /// a new delegate instance works because delegate equality compares the target object and
        /// the method.
        /// </summary>
        private void Close()
        {
            using (NSAutoreleasePool pool = new NSAutoreleasePool()) {
                if (destDevice != null)
                    {
                     destDevice.Shutdowning -= new DeviceShutdowningEventHandler(DestDeviceShutdowning);
                     destDevice.DisConnected -= new EventHandler(destDisConnected);
                    }
                if (sourceDevice != null)
                    {
                        sourceDevice.DisConnected -= new EventHandler(sourceDisConnected);
                    }

                int transferEndTick = System.Environment.TickCount;
                // Integer division truncates, so 150000 ms of ticks gives 150000 / 1000 / 60 = 2
                // minutes.
                int TransferTime = (transferEndTick - transferStartTick) / 1000 / 60; //转换为分钟
                ProductClient.AutoCreatedIncreaseDataCollect("TransTime", Utils.FormatNumbersRegion(TransferTime,10));
            }
        }

        /// <summary>
        /// Only records which source model disconnected. The worker notices the disconnect later,
        /// when WaitConnectDevice finds the device offline before the next item.
        /// </summary>
        private void sourceDisConnected(object sender, EventArgs e)
        {
            using (NSAutoreleasePool pool = new NSAutoreleasePool())
            {
                if (sourceDevice != null)
                {
                    ProductClient.AutoCreatedIncreaseDataCollect("TransDisconnect", (sourceDevice.DeviceInfo.Manufacturer + "_" + sourceDevice.DeviceInfo.Model));
                }
            }
        }

        /// <summary>
        /// Only records which destination model disconnected; reconnecting is attempted by
        /// WaitConnectDevice in DoTransfer.
        /// </summary>
        private void destDisConnected(object sender, EventArgs e)
        {
            using (NSAutoreleasePool pool = new NSAutoreleasePool())
            {
                if (this.destDevice != null)
                {
                    ProductClient.AutoCreatedIncreaseDataCollect("TransDisconnect", (destDevice.DeviceInfo.Manufacturer + "_" + destDevice.DeviceInfo.Model));
                }
            }
        }

        /// <summary>
        /// Cancels only reboot requests, and only while blockingReboot is true. It remembers that a
        /// reboot was wanted, so DoTransfer can reboot the destination once all items are done.
        /// Other shutdown kinds are not touched.
        /// </summary>
        private void DestDeviceShutdowning(object sender, DeviceShutdowningEventArgs e)
        {
            if (blockingReboot && e.Kind == DeviceShutdownKind.Reboot)
            {
                destDeviceNeedReboot = true;
                e.Cancel = true;
            }
        }

        private bool IsTrialVersion()
        {
            return this.trialTransferCount != int.MaxValue;
        }

        /// <summary>
        /// Marks the transfer as Canceled without stopping any running task, then unsubscribes and
        /// reports timing through Close. InitTransferItems uses it when no content was selected.
        /// </summary>
        public void Cancel()
        {
            switch (curState)
            {
                case TransferWorkState.None:
                case TransferWorkState.Working:
                    this.curState = TransferWorkState.Canceled;
                    break;
            }
            this.Close();

        }

        /// <summary>
        /// Cancel request from the UI side. It marks the state, cancels and waits for whatever task
        /// the worker is blocked on, and cancels every list item, so the worker's loop sees
        /// IsCanceled and falls through the remaining items.
        /// </summary>
        public void CancelTransfer()
        {
            switch (curState)
            {
                case TransferWorkState.None:
                case TransferWorkState.Working:
                    this.curState = TransferWorkState.Canceled;
                    break;
            }

            ProductClient.CommIncreaseDataCollect("TransStatus", "TransNormalFail");

            // Copied to a local because the worker thread may set curTask to null between the
            // check and the calls.
            IAsyncTask _curTask = curTask;
            if (_curTask != null)
            {
                _curTask.Cancel();
                _curTask.WaitDone();
            }

            foreach (TransferListItem item in this.transferItems)
            {
                item.Cancel();
            }

            this.cancelledByUser = true;
            // A user cancel returns 0 from StartTransfer; TransferCompleted does not overwrite it,
            // because cancelledByUser is now true.
            endCode = 0;
        }

        // 开始传输
        public int StartTransfer()
        {
            // The order matters: the items must exist before InitialUITask can add their groups
            // and tasks, and the UI must be built before the worker starts sending progress.
            TransferUtils.EnabledPowersave(false);
            transferStartTick = System.Environment.TickCount;
            InitTransferItems();
            InitialUITask();
            // When InitTransferItems cancelled because nothing was selected, curState is already
            // Canceled and no worker is queued.
            if (curState == TransferWorkState.None)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(TransferWork));
            }
            // Subscribed before the modal loop starts, so that closing the transfer window, from
            // the UI or from CheckTransfer, ends the sheet and lets this method return.
            transUI.TransferWindow.WillClose += TransferWindowWillClose;
            NSApplication nsa = NSApplication.SharedApplication;
            NSWindow nsw = transUI.TransferWindow;
            NSWindow nsw_connect = transUI.ConnectWindow;

            if (beginSheetComplete == null)
            {
                beginSheetComplete = () => NSApplication.SharedApplication.StopModal();
            }
            // Shows the transfer window as a sheet on the connect window; when the sheet ends,
            // beginSheetComplete calls StopModal.
            nsa.BeginSheet(nsw, nsw_connect, beginSheetComplete);

            // Blocks here, running the main event loop, until StopModal is called. endCode is read
            // only after the worker and the UI have finished with it.
            NSApplication.SharedApplication.RunModalForWindow(transUI.ConnectWindow);
            Console.WriteLine("end runModalForWindow");
            transUI.TransferWindow.WillClose -= TransferWindowWillClose;
            return endCode;
        }

        /// <summary>
        /// Builds the list items in a fixed order: contacts, SMS, call log, apps, photos, music,
        /// video. Example: with initialID at 0, the increment gives 1, and a contacts item with
        /// TotalCount 5 gets 1. initialID then becomes 1 + 5 + 1 = 7, so an SMS item would get 7.
        /// </summary>
        private void InitTransferItems()
        {
            this.TotalCount = 0;
            this.transedCount = 0;
            initialID++;
            try
            {
                TransferParam param = this.transferParams;
                // A static event, so state changes of TransferItem instances reach this controller
                // until DoTransfer removes the handler again.
                TransferItem.stateChangedNotify += new StateChangedHandler(OnTransItemStateChanged);
                if (param.ContactNeedTransfer)
                {
                    TransferListItem item = new TransferContactListItem(initialID, sourceDevice, destDevice, this, trialTransferCount);
                    this.TotalCount += item.TotalCount;
                    initialID += item.TotalCount + 1;
                    item.ItemProgressChanged += new ProgressChangedEventHandler(OnTransSubItemProgressChanged);

                    transferItems.Add(item);
                }

                // The trial version transfers contacts only. Returning here still runs the finally
                // block.
                if (IsTrialVersion())
                {
                    Console.WriteLine("TrialVersion!!");
                    return;
                }

                if (param.SMSNeedTransfer)
                {
                    TransferListItem item = new TransferSmsListItem(initialID, sourceDevice, destDevice, this);
                    item.ItemProgressChanged += new ProgressChangedEventHandler(OnTransSubItemProgressChanged);
                    transferItems.Add(item);

                    this.TotalCount += item.TotalCount;
                    initialID += item.TotalCount + 1;
                    this.smsItem = item;
                }

                if (param.CallLogNeedTransfer)
                {
                    TransferListItem item = new TransferCallLogListItem(initialID, sourceDevice, destDevice, this);
                    this.TotalCount += item.TotalCount;
                    initialID += item.TotalCount + 1;
                    item.ItemProgressChanged += new ProgressChangedEventHandler(OnTransSubItemProgressChanged);
                    transferItems.Add(item);
                }

                if (param.AppNeedTransfer)
                {
                    TransferListItem item = new TransferAppListItem(initialID, sourceDevice, destDevice, this);
                    this.TotalCount += item.TotalCount;
                    initialID += item.TotalCount + 1;
                    item.ItemProgressChanged += new ProgressChangedEventHandler(OnTransSubItemProgressChanged);
                    transferItems.Add(item);
                }

                if (param.PhotoNeedTransfer)
                {
                    TransferListItem item = new TransferPhotoListItem(initialID, sourceDevice, destDevice, this);
                    this.TotalCount += item.TotalCount;
                    initialID += item.TotalCount + 1;
                    item.ItemProgressChanged += new ProgressChangedEventHandler(OnTransSubItemProgressChanged);
                    transferItems.Add(item);
                }

                if (param.MusicNeedTransfer)
                {
                    TransferListItem item = new TransferAudioListItem(initialID, sourceDevice, destDevice, this);
                    this.TotalCount += item.TotalCount;
                    initialID += item.TotalCount + 1;
                    item.ItemProgressChanged += new ProgressChangedEventHandler(OnTransSubItemProgressChanged);
                    transferItems.Add(item);
                }

                if (param.VideoNeedTransfer)
                {
                    TransferListItem item = new TransferVideoListItem(initialID, sourceDevice, destDevice, this);
                    this.TotalCount += item.TotalCount;
                    initialID += item.TotalCount + 1;
                    item.ItemProgressChanged += new ProgressChangedEventHandler(OnTransSubItemProgressChanged);
                    transferItems.Add(item);
                }

                // With nothing to transfer, Cancel sets the state to Canceled, so StartTransfer
                // does not queue the worker.
                if (this.TotalCount > 0)
                {
                    this.MaxProgressValue = this.TotalCount;
                }
                else
                {

                    this
                        .Cancel();
                }
            }
            finally
            {
                // Runs on every exit, including the trial return, so MaxProgressValue always ends
                // equal to TotalCount.
                this.MaxProgressValue = this.TotalCount;
            }
        }

        /// <summary>
        /// Chooses the UI mode from the connection modes: a destination in Backup mode gives
        /// RestoreMode; otherwise a source in USB mode gives TransferMode, and anything else gives
        /// BackupMode. It then registers each group and its sub-item tasks and marks each group as
        /// Waiting.
        /// </summary>
        private void InitialUITask()
        {
            transUI.TransferWillStart(destDevice.ConnectionMode == DeviceConnectionMode.Backup ? TransMode.RestoreMode : sourceDevice.ConnectionMode == DeviceConnectionMode.USB ? TransMode.TransferMode : TransMode.BackupMode);
            foreach (TransferListItem item in this.transferItems)
            {
                transUI.AddTransferGroup(item.GroupID, item.ListType, item.TotalCount);
                foreach (TransferItem taskItem in item.SubItems)
                {
                    transUI.AddTransferTask(taskItem.ID, taskItem.Title, item.GroupID);
                }
                transUI.SetGroupState(item.GroupID, TransferGroupState.Waiting);
            }
            transUI.TransferDidStart();
            transUI.SetTranferState(TransferState.Transfering);
        }

        /// <summary>
        /// Counts the source device's messages by type and their attachments by media type, for
        /// statistics only. Nothing is counted when there is no SMS manager or SMSCount is 0, and
        /// the values are then all zeros. Message types and media types not listed in the switches
        /// are not counted.
        /// </summary>
        private void CollectMmsRate()
        {
            string mmsState = "MmsRate";
            int mms_sms = 0;
            int mms_t = 0;
            int mms_imessage = 0;
            int mms_attach_text = 0;
            int mms_attach_picture = 0;
            int mms_attach_video = 0;
            int mms_attach_Vcard = 0;
            int mms_attach_music = 0;
            int mms_attach_other = 0;
            if ((sourceDevice.SmsManager != null) && (sourceDevice.SmsManager.SMSCount > 0))
            {
                foreach (ISmsThread thread in sourceDevice.SmsManager.Threads)
                {
                    foreach (ISmsItem item in thread.Items)
                    {
                        switch (item.SmsType)
                        {
                            case SmsType.Sms:
                                {
                                    mms_sms++;
                                }
                                break;
                            case SmsType.Mms:
                                {
                                    mms_t++;
                                }
                                break;
                            case SmsType.iMessage:
                                {
                                    mms_imessage++;
                                }
                                break;
                        }
                        foreach (IAttachment attachment in item.Attachments)
                        {
                            switch (attachment.MediaType)
                            {
                                case MediaType.Text:
                                    {
                                        mms_attach_text++;
                                    }
                                    break;
                                case MediaType.Picture:
                                    {
                                        mms_attach_picture++;
                                    }
                                    break;
                                case MediaType.Video:
                                    {
                                        mms_attach_video++;
                                    }
                                    break;
                                case MediaType.VCard:
                                    {
                                        mms_attach_Vcard++;
                                    }
                                    break;
                                case MediaType.Music:
                                    {
                                        mms_attach_music++;
                                    }
                                    break;
                                case MediaType.Unknown:
                                    {
                                        mms_attach_other++;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            //vCard、Text、Picture、Video、Music、Other
            if (sourceDevice.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
            {
                // On iOS the first counter is the iMessage count, or the MMS count when there are
                // no iMessages. For example, 0 iMessages, 2 MMS and 10 SMS gives
                // "iMessage2:SMS10".
                int mms_Delta = 0;
                if (mms_imessage != 0)
                {
                    mms_Delta = mms_imessage;
                }
                else
                {
                    mms_Delta = mms_t;
                }
                ProductClient.AutoCreatedIncreaseDataCollect(mmsState, string.Format("iMessage{0}:SMS{1}", mms_Delta, mms_sms));
            }
            else
            {
                ProductClient.AutoCreatedIncreaseDataCollect(mmsState, string.Format("MMS{0}:SMS{1}", mms_t, mms_sms));
            }
            ProductClient.AutoCreatedIncreaseDataCollect("MmsAttachment", string.Format("{0}Text_{1}Picture_{2}Video_{3}Vcard_{4}Music_{5}Other", mms_attach_text, mms_attach_picture, mms_attach_video, mms_attach_Vcard, mms_attach_music, mms_attach_other));
        }

        /// <summary>
        /// Maps the item's concrete type to a status key and a success or failure value. An item
        /// that matches none of the listed types leaves both empty, and nothing is sent.
        /// </summary>
        private void CollectItemSuccessRate(TransferListItem item, bool Success)
        {
            string key = string.Empty;
            string val = string.Empty;

            if (item is TransferContactListItem)
            {
                key = "TransContactsStatus";
                if (!Success)
                    val = "TransContactsFailed";
                else
                    val = "TransContactsSuccess";
            }
            if (item is TransferSmsListItem)
            {
                key = "TransSMSStatus";
                if (!Success)
                    val = "TransSMSFailed";
                else
                    val = "TransSMSSuccess";
            }
            if (item is TransferPhotoListItem)
            {
                key = "TransPhotoStatus";
                if (!Success)
                    val = "TransPhotoFailed";
                else
                    val = "TransPhotoSuccess";
            }
            if (item is TransferAudioListItem)
            {
                key = "TransMusicStatus";
                if (!Success)
                    val = "TransMusicFailed";
                else
                    val = "TransMusicSuccess";
            }

            if (item is TransferVideoListItem)
            {
                key = "TransVideoStatus";
                if (!Success)
                    val = "TransVideoFailed";
                else
                    val = "TransVideoSuccess";
            }
            if (item is TransferCallLogListItem)
            {
                key = "TransCalllogStatus";
                if (!Success)
                    val = "TransCalllogFailed";
                else
                    val = "TransCalllogSuccess";
            }
            if (item is TransferAppListItem)
            {
                key = "TransAppsStatus";
                if (!Success)
                    val = "TransAppsFailed";
                else
                    val = "TransAppsSuccess";
            }

            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(val))
            {
                ProductClient.CommIncreaseDataCollect(key, val);
            }
        }

        /// <summary>
        /// Thread-pool entry point. It moves the state from None to Working, leaving a Canceled
        /// state as it is, so that DoTransfer can take its early-cancel path. When CheckTransfer
        /// fails, the state goes back to None and no transfer runs.
        /// </summary>
        private void TransferWork(object state)
        {
            using (NSAutoreleasePool pool = new NSAutoreleasePool()) {
                isWorking = true;

                if (curState == TransferWorkState.None)
                {
                    curState = TransferWorkState.Working;
                }

                //检测传输容量
                if (CheckTransfer() == 0)
                {
                    DoTransfer();
                }
                else
                {
                    curState = TransferWorkState.None;
                }
            }
        }

        /// <summary>
        /// Applies only when the destination's DeviceInfo is an IBackupDeviceInfo. It copies the
        /// source device information into it and waits for the save, with curTask set so that
        /// CancelTransfer can stop the wait.
        /// </summary>
        private void TransferBackupDeviceInfo()
        {
            IBackupDeviceInfo backupDevInfo = destDevice.DeviceInfo as IBackupDeviceInfo;
            if (backupDevInfo != null)
            {
                backupDevInfo.Assign(sourceDevice.DeviceInfo);

                curTask = backupDevInfo.Save(null, null);
                if (curTask != null)
                {
                    curTask.WaitDone();
                }

                curTask = null;
            }
        }

        /// <summary>
        /// Used on the early-cancel path. When the transfer is canceled or failed, each item is
        /// reset to Normal and any of its sub-items that did not reach Finish are marked Failed.
        /// </summary>
        private void cancelTaskBeforeExce()
        {
            foreach (TransferListItem item in transferItems)
            {
                if (this.IsCanceled || this.IsFailed)
                {
                    item.StepState = StepStates.Normal;
                    Console.WriteLine(string.Format("Transfer IsCanceled:{0}, IsFailed:{1}, cancelledByUser:{2}",
                        this.IsCanceled, this.IsFailed, cancelledByUser));
                    PhoneTransferTrace.Log(string.Format("Transfer IsCanceled:{0}, IsFailed:{1}",
                        this.IsCanceled, this.IsFailed));
                    foreach (TransferItem tItem in item.SubItems)
                    {
                        if (tItem.Step != DetialStepStates.Finish)
                        {
                            tItem.Step = DetialStepStates.Failed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the transfer on the worker thread: early-cancel handling, Android restore mode, the
        /// per-item loop, cleanup, SMS app restore, an optional reboot of the destination, and the
        /// final state and UI update.
        /// </summary>
        private void DoTransfer()
        {
            // Canceled before anything ran. Every item ends as Failed, the static handler is
            // removed, and the UI is finished at once.
            if (this.IsCanceled)
            {
                cancelTaskBeforeExce();
                this.curState = TransferWorkState.Canceled;
                TransferItem.stateChangedNotify -= new StateChangedHandler(OnTransItemStateChanged);
                foreach (TransferListItem item in this.transferItems)
                {
                    item.StepState = StepStates.Failed;
                }

                this.TransferCompleted(true);
                return;
            }

            // Paired with LeaveRestoreMode in the finally block below, so the Android destination
            // leaves restore mode even when the loop throws.
            if (destDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
            {
                destDevice.EnterRestoreMode();
            }

            try
            {
                TransferBackupDeviceInfo();

                // The loop visits every item even after a failure or cancel, so that each item
                // still gets its final step and group state set.
                foreach (TransferListItem item in this.transferItems)
                {
                    if (!this.IsCanceled && !this.IsFailed)
                    {
                        // Reconnects the source first. Because of the short-circuit &&, the
                        // destination is not tried when the source stays offline. Either failure
                        // marks the transfer Failed unless it is already Canceled.
                        bool isDestDevice = WaitConnectDevice(sourceDevice) && WaitConnectDevice(destDevice);
                        if (!isDestDevice)
                        {
                            if (!this.IsCanceled)
                            {
                                this.curState = TransferWorkState.Failed;
                            }
                        }
                    }

                    //transferring
                    {
                        SafeSetGroupState(item.GroupID, TransferGroupState.Transfering);

                        if (!this.IsCanceled && !this.IsFailed)
                        {
                            // May also be set to false on the main thread by
                            // OnTransItemStateChanged when a sub-item fails or is cancelled.
                            this.isTransSuccess = true;
                            try
                            {
                                isTransSuccess = item.Transfer();
                                if(isTransSuccess) 
                                {
                                    item.StepState = StepStates.Finish;
                                }
                                else
                                {
                                    item.StepState = StepStates.Failed;
                                }
                                this.CollectItemSuccessRate(item, isTransSuccess);
                                if (item is TransferSmsListItem)
                                {
                                    if (sourceDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android || sourceDevice.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
                                    {
                                        this.CollectMmsRate();
                                    }
                                }
                            }
                            catch (Exception exp)
                            {
                                // When Transfer throws, the item is still marked Finish, so it can
                                // reach the Finished group state below; the reason is sent as
                                // statistics with the group name in front.
                                item.StepState = StepStates.Finish;
                                ProductClient.CustomStringDataCollect("TransFailedReason", item.GroupName + exp.Message);

                                if (sourceDevice != null && destDevice.DeviceInfo != null && sourceDevice.DeviceInfo != null && destDevice.DeviceInfo != null)
                                {
                                    string macOSXVersion = string.Format("MacOSX{0}.{1}.{2}", TransUtils.MacOSXVersionMajor(), TransUtils.MacOSXVersionMinor(), TransUtils.MacOSXVersionBugFix());
                                    ProductClient.AutoCreatedIncreaseDataCollect("TransCrash", string.Format("{0}__{1}__{2}", sourceDevice.DeviceInfo.DisplayName, destDevice.DeviceInfo.DisplayName, macOSXVersion));
                                }
                            }
                        }

                        // A failed run marks the item Failed. A cancel marks it Failed unless it
                        // had already finished, in which case it is reset to Normal. In both cases
                        // its unfinished sub-items become Failed.
                        if (this.IsCanceled || this.IsFailed)
                        {
                            if (IsFailed)
                            {
                                item.StepState = StepStates.Failed;
                            }
                            else if (IsCanceled && item.StepState != StepStates.Finish)
                            {
                                item.StepState = StepStates.Failed;
                            }
                            else
                            {
                                item.StepState = StepStates.Normal;
                            }

                            Console.WriteLine(string.Format("Transfer IsCanceled:{0}, IsFailed:{1}, cancelledByUser:{2}", 
                                this.IsCanceled, this.IsFailed, cancelledByUser));
                            PhoneTransferTrace.Log(string.Format("Transfer IsCanceled:{0}, IsFailed:{1}",
                                this.IsCanceled, this.IsFailed));
                            foreach (TransferItem tItem in item.SubItems)
                            {
                                if (tItem.Step != DetialStepStates.Finish)
                                {
                                    tItem.Step = DetialStepStates.Failed;
                                }
                            }
                        }
                        else if (item.StepState != StepStates.Failed)
                        {
                            item.StepState = StepStates.Finish;
                        }

                        // Without a user cancel, sub-items left in any state other than Finish are
                        // shown as Failed, so nothing stays in a pending state once the run has
                        // ended.
                        if (!cancelledByUser)
                        {
                            foreach (TransferItem tItem in item.SubItems)
                            {
                                if (tItem.Step != DetialStepStates.Finish)
                                {
                                    tItem.Step = DetialStepStates.Failed;
                                }
                            }
                        }

                        // Failed items keep the Transfering group state set above; every other
                        // item's group is shown as Finished.
                        if (item.StepState != StepStates.Failed)
                        {
                            SafeSetGroupState(item.GroupID, TransferGroupState.Finished);
                        }
                    }
                }
                PhoneTransferTrace.Log("Transfer Cleanup...");
                // Cleanup errors are swallowed one item at a time, so one failing cleanup does not
                // skip the others or the SMS app restore.
                foreach (TransferListItem item in this.transferItems)
                {
                    try
                    {
                        item.Cleanup();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (this.isDefaultSmsAppChanged)
                {
                    RestoreDefaultSmsApp();
                }
                PhoneTransferTrace.Log("Transfer Completed");
            }
            catch (Exception)
            {
                if (this.curState == TransferWorkState.Working)
                {
                    this.curState = TransferWorkState.Failed;
                }
            }
            finally
            {
                // A destination still marked Unsigned is switched to Signed whether the loop
                // succeeded or not.
                if (destDevice.DeviceInfo.DriverInstallState == DeviceDriverInstallState.Unsigned)
                {
                    destDevice.DeviceInfo.DriverInstallState = DeviceDriverInstallState.Signed;
                }

                if (destDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                {
                    destDevice.LeaveRestoreMode();
                }
            }

            // Runs only when the transfer was not canceled. blockingReboot is cleared first so
            // that DestDeviceShutdowning no longer vetoes the reboot that follows.
            if (!this.IsCanceled)
            {
                blockingReboot = false;

                if (destDeviceNeedReboot)
                {
                    blockingReboot = false;
                    // Set for the length of the reboot; the finally block clears it again and puts
                    // the UI back to Transfering even when Reboot or the wait throws.
                    destDevice.IsBlockingEvents = true;

                    try
                    {
                       
                        base.BeginInvokeOnMainThread(() =>
                        {
                            Console.WriteLine("iOSDevice is rebooting...");
                            transUI.SetTranferState(TransferState.Rebooting);
                        });

                        destDevice.Reboot();
                       
                        IIOSDeviceInfo iosDevice = destDevice.DeviceInfo as IIOSDeviceInfo;
                        if (iosDevice != null)
                        {
                            // A non-zero value here makes the next GetEncryiTunesBackupFlag call
                            // query the device again instead of returning a cached zero.
                            iosDevice.EncryiTunesBackupFlag = -999;
                        }
                        
                        // Waits for the rebooted destination to reconnect, with a limit of 180000
                        // passed to WaitDone. curTask is set so that a cancel can stop the wait.
                        IAsyncTask _curTask = destDevice.WaitReady(WaitReadyState.Connected, null, null);
                        curTask = _curTask;
                        if (_curTask != null)
                        {
                            _curTask.WaitDone(180000);
                            curTask = null;
                        }
                    }
                    finally
                    {
                        if (destDevice != null)
                        {
                            destDevice.IsBlockingEvents = false;
                        }
                        base.BeginInvokeOnMainThread(() =>
                        {
                            Console.WriteLine("iOSDevice is normal...");
                            transUI.SetTranferState(TransferState.Transfering);
                        });
                    }
                }
            }

            // These counters are sent on every run that gets past the early-cancel return,
            // whatever curState is.
            using (NSAutoreleasePool pool = new NSAutoreleasePool())
            {
                ProductClient.CommIncreaseDataCollect("AllFunctions", "Transfer_View_Success");
                ProductClient.CommIncreaseDataCollect("TransStatus", "TransSuccess");
            }
            
            // Only Working becomes Completed; Failed and Canceled are kept, and IsCompleted,
            // IsFailed and IsCanceled report them.
            if (this.curState == TransferWorkState.Working)
            {
                this.curState = TransferWorkState.Completed;
            }
            this.isCompleted = true;
            this.isWorking = false;
            TransferItem.stateChangedNotify -= new StateChangedHandler(OnTransItemStateChanged);
            this.TransferCompleted(true);
        }

        /// <summary>
        /// Posts the end of the transfer to the main thread. Without a user cancel it sets endCode
        /// to 1; after a user cancel it shows the cancel state. In both cases it fills the progress
        /// bar and sets the End state.
        /// </summary>
        private void TransferCompleted(object userState)
        {
            base.BeginInvokeOnMainThread(delegate
            {
                if (!cancelledByUser)
                {
                    endCode = 1; // 显示传输有失败的按钮
                }
                else
                {
                    transUI.SetTranferState(TransferState.TransferCancel);
                }
                transUI.SetTransferProgress(1.0f);
                transUI.SetTranferState(TransferState.End);
            });
        }

        /// <summary>
        /// Reacts only when the window being closed is the transfer window. EndSheet triggers
        /// beginSheetComplete, which stops the modal loop in StartTransfer, and Close then
        /// unsubscribes and reports the timing.
        /// </summary>
        public void TransferWindowWillClose(object sender, EventArgs e)
        {
            NSNotification nsN = sender as NSNotification;
            NSWindow nsW = nsN.Object as NSWindow;
            if (nsW == this.transUI.TransferWindow)
            {
                Console.WriteLine("TransferWindowWillClose...");
                NSApplication.SharedApplication.EndSheet(transUI.TransferWindow);
                Close();
            }
        }

        /// <summary>
        /// Tries to connect only when the transfer is not canceled and the device is offline, and
        /// waits for the attempt with curTask set so it can be cancelled. The result is the
        /// device's online state afterwards; a null device gives false.
        /// </summary>
        private bool WaitConnectDevice(IMobileDevice device)
        {
            if (device != null)
            {
                if (!IsCanceled && !device.IsOnline)
                {
                    IAsyncTask _curTask = device.BeginConnect(null, null);
                    if (_curTask != null)
                    {
                        curTask = _curTask;
                        bool bret = _curTask.WaitDone();
                        curTask = null;
                    }
                }

                return device.IsOnline;
            }

            return false;
        }

        /// <summary>
        /// Loads the destination's storage information if it is not already loaded, retrying once
        /// after an Error. When loading still fails, the budget becomes long.MaxValue, so the later
        /// space check passes and the transfer goes ahead.
        /// </summary>
        private void LoadDestDeviceFreeSpace()
        {
            if (destDevice.StorageInfos.SyncState != SyncState.Completed)
            {
                curTask = destDevice.StorageInfos.Load(null, null);
                curTask.WaitDone();
                curTask = null;

                if (destDevice.StorageInfos.SyncState == SyncState.Error)
                {
                    PhoneTransferTrace.Log("First time to load device storage infos error, load again...");

                    curTask = destDevice.StorageInfos.Load(null, null);
                    curTask.WaitDone();
                    curTask = null;
                }
            }

            if (destDevice.StorageInfos.SyncState == SyncState.Completed)
            {
                destFreeSpace = destDevice.StorageInfos.Card.Available;
            }
            else
            {
                PhoneTransferTrace.Log("loading dest device storage infos error, transfering...");
                destFreeSpace = long.MaxValue;
            }
        }

        /// <summary>
        /// Reserves space from the running budget. The check is strict, so free 100 and need 100
        /// fails, while free 150 and need 100 passes and leaves 50. A failure shows the no-space
        /// message at most once.
        /// </summary>
        public bool CheckDestDeviceFreeSpace(long needSpace)
        {
            bool bret = destFreeSpace > needSpace;

            if (bret)
            {
                destFreeSpace -= needSpace;
            }
            else
            {
                ShowNoSpaceErrorMessageBox();
            }

            return bret;
        }

        /// <summary>
        /// The flag is set before the message is dispatched, so repeated failures queue at most one
        /// message.
        /// </summary>
        private void ShowNoSpaceErrorMessageBox()
        {
            if (!alreadyShowNoSpaceMsgBox)
            {
                alreadyShowNoSpaceMsgBox = true;
                this.InvokeOnMainThread(delegate
                {
                    SafeShowNoSpaceErrorMessageBox();
                });
            }
        }

        private void SafeShowNoSpaceErrorMessageBox()
        {
        }

        /// <summary>
        /// Keeps asking while the destination refuses app installs from outside its market. Any
        /// answer other than the first button, or the device going offline, returns ButtonSecond.
        /// ButtonFirst is returned when installs are already allowed, when the user allows them, or
        /// when the transfer is canceled.
        /// </summary>
        private int CheckAllowUnMarketAppInstall()
        {
            int nRet = (int)NSAlertResult.ButtonFirst;
            while (!this.IsCanceled && !destDevice.AppManager.IsAllowUnMarketInstall)
            {
                nRet = ShowAllowUnMarketMessageBox();
                if (nRet != (int)NSAlertResult.ButtonFirst || !destDevice.IsOnline)
                {
                    nRet = (int)NSAlertResult.ButtonSecond;
                    break;
                }
            }
            return nRet;
        }

        private int ShowAllowUnMarketMessageBox()
        {
            int nRet = 0;
            NSAlert alert = transUI.CommonAlert(TransferAlertID.UnknowSourceInstalled);
            nRet = (int)alert.RunModal();
            return nRet;
        }

        /// <summary>
        /// Adds step to the running count and posts the new fraction. For example, 10 done of
        /// TotalCount 40 shows 0.25.
        /// </summary>
        public void UpdateProgress(int nGroupID, int step)
        {
            transedCount += step;
            base.BeginInvokeOnMainThread(delegate 
            { 
                this.transUI.SetTransferProgress(((float)transedCount) / ((float)TotalCount)); 
            });
        }

        /// <summary>
        /// Closes in both cases, whether or not the transfer is completed.
        /// </summary>
        void btnResult_Click(object sender, EventArgs e)
        {
            if (!this.IsCompleted)
            {
                this.Close();
                return;
            }

            this.Close();
        }

        /// <summary>
        /// Maps a sub-item's state to the task state shown in the UI. Normal gives Init; Start and
        /// Loading give Transfering; Finish gives Finished; Failed and Cancelled give Failed.
        /// Converting changes nothing.
        /// </summary>
        private void OnTransItemStateChanged(object sender, ItemChangedEventArgs e)
        {
            base.BeginInvokeOnMainThread(delegate
            {
                if (e.ItemState == DetialStepStates.Normal)
                {
                    transUI.SetTaskState(e.ItemID, TransferTaskState.Init);
                }
                else if (e.ItemState == DetialStepStates.Start || e.ItemState == DetialStepStates.Loading)
                {
                    transUI.SetTaskState(e.ItemID, TransferTaskState.Transfering);
                }
                else if (e.ItemState == DetialStepStates.Finish)
                {
                    transUI.SetTaskState(e.ItemID, TransferTaskState.Finished);
                    TransferItem titem = sender as TransferItem;
                    // ProgressFinished makes the group's finished count grow only once per item,
                    // even if Finish is reported more than once.
                    if (!titem.ProgressFinished)
                    {
                        titem.ProgressFinished = true;
                        transUI.AddGroupFinishItemCount(titem.OwnerID);
                    }
                }
                else if (e.ItemState == DetialStepStates.Failed || e.ItemState == DetialStepStates.Cancelled)
                {
                    // A failure reported for any sub-item sets the shared success flag to false,
                    // on the main thread.
                    isTransSuccess = false;
                    //将该item的状态设置为Failed
                    transUI.SetTaskState(e.ItemID, TransferTaskState.Failed);
                    TransferItem titem = sender as TransferItem;
                    if (titem.FailToolTip != null && titem.FailToolTip != string.Empty)
                    {
                        ProcessDetailError(titem.ID, titem.FailToolTip);
                    }
                }
                else if (e.ItemState == DetialStepStates.Converting)
                {

                }
            });
        }

        /// <summary>
        /// Built on the first use and then kept for the life of the process. It maps exact,
        /// case-sensitive error strings to the case numbers of the switch below.
        /// </summary>
        private static Dictionary<string, int> mapPhoneTransferDetailError = null;
        /// <summary>
        /// Shows why a task failed. A known error string becomes a KnowedTaskErrorCode; any other
        /// text, or null, is passed to the UI unchanged as a description.
        /// </summary>
        private void ProcessDetailError(int nTaskID, string detail)
        {
            PhoneTransferTrace.Log(string.Format("ProcessDetailError nTaskID {0}, detail {1}", nTaskID, detail));

            Console.WriteLine("ProcessDetailError nTaskID {0}, detail {1}", nTaskID, detail);
            if (detail != null)
            {
                if (mapPhoneTransferDetailError == null)
                {
                    mapPhoneTransferDetailError = new Dictionary<string, int>(17);
                    mapPhoneTransferDetailError.Add("INF_Transfer_Error_File", 0);
                    mapPhoneTransferDetailError.Add("INF_PhoneTransferMain_NotSupportCopy", 1);
                    mapPhoneTransferDetailError.Add("Failed_No_Space", 2);
                    mapPhoneTransferDetailError.Add("Failed_Miss_Component", 3);
                    mapPhoneTransferDetailError.Add("Failed_Container_Error", 4);
                    mapPhoneTransferDetailError.Add("Failed_Older_Sdk", 5);
                    mapPhoneTransferDetailError.Add("Failed_Shared_User_Incompatible", 6);
                    mapPhoneTransferDetailError.Add("Failed_Update_Incompatible", 7);
                    mapPhoneTransferDetailError.Add("Failed_Dexopt", 8);
                    mapPhoneTransferDetailError.Add("Failed_Already_Exists", 9);
                    mapPhoneTransferDetailError.Add("Failed_Conflicting_Provider", 10);
                    mapPhoneTransferDetailError.Add("Failed_Inconsistent_Certificates", 11);
                    mapPhoneTransferDetailError.Add("Failed_Manifest_Malformed", 12);
                    mapPhoneTransferDetailError.Add("Failed_Unexpected_Exception", 13);
                    mapPhoneTransferDetailError.Add("Failed_No_Certificates", 14);
                    mapPhoneTransferDetailError.Add("install_failed_invalid_apk", 15);
                    mapPhoneTransferDetailError.Add("install_failed_media_unavailable", 16);
                }
                int nCode;
                // For example, "Failed_No_Space" gives 2, which sets KnowedTaskErrorCode.NoSpace
                // on the task.
                if (mapPhoneTransferDetailError.TryGetValue(detail, out nCode))
                {
                    switch(nCode)
                    {
                        case 0:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.AccessDenied);
                                break;
                            }
                        case 1:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.PhoneTransferMainNotSupportCopy);
                                break;
                            }
                        case 2:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.NoSpace);
                                break;
                            }
                        case 3:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.MissingComponent);
                                break;
                            }
                        case 4:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.ContainerError);
                                break;
                            }
                        case 5:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.OlderSdk);
                                break;
                            }
                        case 6:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.SharedUserIncompatible);
                                break;
                            }
                        case 7:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.DuplicatedVersions);
                                break;
                            }
                        case 8:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.DexoptDuplicated);
                                break;
                            }
                        case 9:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.AlreadyExits);
                                break;
                            }
                        case 10:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.ProviderDuplicated);
                                break;
                            }
                        case 11:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.CertificatesDuplicated);
                                break;
                            }
                        case 12:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.ManifestIllegal);
                                break;
                            }
                        case 13:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.UnknownException);
                                break;
                            }
                        case 14:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.CertificatesLack);
                                break;
                            }
                        case 15:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.FileNotAvailable);
                                break;
                            }
                        case 16:
                            {
                                this.transUI.SetTaskFailErrorCode(nTaskID, KnowedTaskErrorCode.MediaNotSupported);
                                break;
                            }
                    }
                }
                else
                {
                    // Text with no entry in the map is shown to the user as it is.
                    this.transUI.SetTaskFailErrorDescription(nTaskID, detail);
                }
            }
            else
            {
                this.transUI.SetTaskFailErrorDescription(nTaskID, detail);
            }
        }

        /// <summary>
        /// Turns a list item's progress into UI updates on the main thread. Call-log events add one
        /// finished entry each. Events from other groups set the sub-item's fraction from a
        /// percentage; for example, 45 gives 0.45, and e.UserState must be the TransferItem.
        /// </summary>
        private void OnTransSubItemProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            base.BeginInvokeOnMainThread(delegate            
            {
                TransferListItem listItem = sender as TransferListItem;
                if (listItem.ListType == TransferContent.Calllog || listItem.ListType == TransferContent.Sms)
                {
                    if (listItem.ListType == TransferContent.Calllog)
                    {
                        transUI.AddGroupFinishItemCount(listItem.GroupID);
                    }
                    else
                    {
                        // For iOS and BlackBerry destinations, ProgressPercentage is used as the
                        // finished count itself rather than as a percentage; for other
                        // destinations each event adds one.
                        if (destDevice.DeviceInfo.OSPlatform == MobilePlatformID.iOS
                            || destDevice.DeviceInfo.OSPlatform == MobilePlatformID.BlackBerry)
                        {   //ios，blackberry的进度条每次自动添加1
                            transUI.SetGroupFinishItemCount(listItem.GroupID, e.ProgressPercentage);
                        }
                        else
                        {   //android 每传输一项自动添加
                            transUI.AddGroupFinishItemCount(listItem.GroupID);
                        }

                        if (TransferTipInfo == "reboot") //黑莓传完通话记录后要重启
                        {
                            Console.WriteLine("iOSDevice is rebooting...");
                            this.transUI.SetTranferState(TransferState.Rebooting);
                            isIOSRebootState = true;
                        }
                    }
                }
                else
                {
                    if (isIOSRebootState)
                    {
                        this.transUI.SetTranferState(TransferState.Transfering);
                        isIOSRebootState = false;
                    }
                    TransferItem item = e.UserState as TransferItem;
                    this.transUI.SetTaskProgress(item.ID, ((float)e.ProgressPercentage) / 100.0f);
                }
            });            
        }

        /// <summary>
        /// Blocks the worker thread until the group state has been set on the main thread.
        /// </summary>
        private void SafeSetGroupState(int nGroupID, TransferGroupState state)
        {
            InvokeOnMainThread(delegate
            {
                transUI.SetGroupState(nGroupID, state);
            });
        }

        //检测传输目的地剩余空间
        //判断存储卡剩余空间或者content剩余空间
        private int CheckTransfer()
        {
            int nRet = 0;

            if (this.IsTrialVersion())
            {
                return nRet;
            }

            if (destDevice.DeviceInfo.OSPlatform == MobilePlatformID.iOS && destDevice.DeviceInfo.OSVersionCode.Major == 8)
            {                   
                if (transferParams.SMSNeedTransfer || transferParams.ContactNeedTransfer || transferParams.PhotoNeedTransfer)
                {
                    if (!CheckBackupEnryption(destDevice))
                    {
                        return -1;
                    }
                }
            }

            LoadDestDeivceStorageInfos();
            this.LoadSourceDeviceStorageInfos();

            // nRet is read after this call, which relies on InvokeOnMainThread having run the
            // delegate before returning. On failure, closing the transfer window goes through
            // TransferWindowWillClose and ends the modal loop in StartTransfer.
            base.InvokeOnMainThread(delegate
            {
                nRet = SafeCheckTransfer();
                if (nRet != 0)
                {
                    endCode = 0; //显示传输出错界面
                    transUI.TransferWindow.Close();
                }
            });

            return nRet;
        }

        /// <summary>
        /// Calls each item's PrepareTransfer in list order before SafeCheckTransfer reads the
        /// items' NeedSpace.
        /// </summary>
        private void LoadDestDeivceStorageInfos()
        {
            foreach(TransferListItem item in transferItems)
            {
                item.PrepareTransfer();
            }
        }

        /// <summary>
        /// Loads the source storage information once, only when it is not already loaded, and does
        /// not retry after an error.
        /// </summary>
        private void LoadSourceDeviceStorageInfos()
        {
            if (sourceDevice.StorageInfos.SyncState != SyncState.Completed)
            {
                curTask = sourceDevice.StorageInfos.Load(null, null);
                curTask.WaitDone();
                curTask = null;
            }
        }

        /// <summary>
        /// Three checks in order, each of which can stop the transfer with -1: enough space on the
        /// destination, the app being the default SMS app on an Android destination that receives
        /// SMS, and permission for app installs from outside the market on an Android destination
        /// that receives apps.
        /// </summary>
        private int SafeCheckTransfer()
        {
            if (!CheckDestDeviceFreeSpace())
            {
                PhoneTransferTrace.Log("dest device has no enough space, can not copy!");
                return -1;
            }

            if (destDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android
                && transferParams.SMSNeedTransfer)
            {
                IDefaultSMSAppManager defaultSmsAppManager = destDevice.SmsManager as IDefaultSMSAppManager;
                if (defaultSmsAppManager != null && defaultSmsAppManager.SupportDefaultSmsApp)
                {
                    // The current default is saved before it is changed, so RestoreDefaultSmsApp
                    // can switch back to it after the transfer.
                    saveDefaultSmsApp = defaultSmsAppManager.DefaultSmsApp;
                    // Each round asks the device to make the app the default SMS app, then waits
                    // for the user. The loop ends once the device reports the change, or when the
                    // transfer is canceled. Any answer other than the first button, or the device
                    // going offline, aborts the check.
                    while (!this.IsCanceled && !defaultSmsAppManager.IsDefaultSmsApp)
                    {
                        defaultSmsAppManager.IsDefaultSmsApp = true;
                        isDefaultSmsAppChanged = true;

                        {
                            if (this.ShowSetDefaultSMSMessageBox() != (int)NSAlertResult.ButtonFirst 
                                || !destDevice.IsOnline)
                            {
                                return -1;
                            }
                        }
                    }
                }
            }

            if (destDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android
                && transferParams.AppNeedTransfer 
                && CheckAllowUnMarketAppInstall() != (int)NSAlertResult.ButtonFirst)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// A cached flag of 0 is returned without querying the device. Any other value is refreshed
        /// from the device's ITunesManager and cached. An exception, including one from a
        /// DeviceInfo that is not IIOSDeviceInfo or a device that is not IiOSManagers, gives 0.
        /// </summary>
        private int GetEncryiTunesBackupFlag(IMobileDevice iOSDevice)
        {
            IIOSDeviceInfo iosDeviceInfo;
            int nRes;
            try
            {
                iosDeviceInfo = iOSDevice.DeviceInfo as IIOSDeviceInfo;
                if (iosDeviceInfo.EncryiTunesBackupFlag == 0)
                {
                    nRes = 0;
                }
                else
                {
                    int nEncryi = (iOSDevice as IiOSManagers).ITunesManager.IsEncryBeforeBackup();
                    iosDeviceInfo.EncryiTunesBackupFlag = nEncryi;
                    nRes = nEncryi;
                }
            }
            catch
            {
                nRes = 0;
            }

            return nRes;
        }

        //检测备份加密
        private bool CheckBackupEnryption(IMobileDevice iOSDevice)
        {
            int nEncry = -1;
            IIOSDeviceInfo iosDeviceInfo = iOSDevice.DeviceInfo as IIOSDeviceInfo;
            if (iosDeviceInfo != null)
            {
                nEncry = GetEncryiTunesBackupFlag(iOSDevice);
                if (nEncry != 0)
                {
                    bool retry = false;
                    while (!this.IsCanceled && ((nEncry != 0) && iOSDevice.IsOnline))
                    {
                        this.InvokeOnMainThread(delegate
                        {
                            NSAlert alert = null;
                            // A flag of -35 shows an alert that names the device; any other
                            // non-zero value shows the general alert.
                            if (nEncry == -35)
                            {
                                alert = this.transUI.CommonAlertWithString(TransferAlertID.CannotBackupEncryptedPhoneWithPasswordError, iOSDevice.DeviceInfo.DisplayName);
                            }
                            else
                            {
                                alert = this.transUI.CommonAlert(TransferAlertID.CannotBackupEncryptedPhone);
                            }
                            retry = (alert.RunModal() == (int)NSAlertResult.ButtonFirst);
                        });
                        if (retry)
                        {
                            nEncry = GetEncryiTunesBackupFlag(iOSDevice);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            return (nEncry != 0 ? false : true);
        }


        /// <summary>
        /// Sum of DestTotalSize over all items. CheckDestDeviceFreeSpace adds it to the budget when
        /// cleanBeforeTransfer is set, because that space is expected to be freed before the
        /// transfer.
        /// </summary>
        private long GetDestDeviceReleaseSpace()
        {
            long nSpace = 0;
            foreach (TransferListItem item in this.transferItems)
            {
                nSpace += item.DestTotalSize;
            }

            return nSpace;
        }

        /// <summary>
        /// The do/while(false) lets each break jump straight to the return. An offline or null
        /// destination gives false. Otherwise the free space is loaded, the release space is added
        /// when cleaning first, and the sum of the items' NeedSpace is compared with it. For
        /// example, free 500 and need 300 gives true and leaves a budget of 200.
        /// </summary>
        public bool CheckDestDeviceFreeSpace()
        {
            int ret = 0;
            bool bRet = false;
            do
            {
                /* 检查剩余空间时，检查设备的在线状态 */
                if (destDevice == null || !destDevice.IsOnline)
                {
                    Console.WriteLine("The destination device is offline before loading free space...");
                    PhoneTransferTrace.Log("The destination device is offline before loading free space...");
                    break;
                }

                LoadDestDeviceFreeSpace();
                if (cleanBeforeTransfer)
                {
                    destFreeSpace += GetDestDeviceReleaseSpace();
                }

                long lNeedSpace = 0;
                foreach (TransferListItem item in transferItems)
                {
                    long nSpace = item.NeedSpace;
                    lNeedSpace += nSpace;
                }
                {
                    bool bAndroidFree = false;
                    if (this.transferParams.SMSNeedTransfer && destDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                    {
                        if (this.smsItem != null)
                        {
                            bAndroidFree = destDevice.StorageInfos.Memory.Available > this.smsItem.TotalSize;
                        }
                        else
                        {
                            bAndroidFree = true;
                        }
                    }
                    else
                    {
                        bAndroidFree = true;
                    }
                    // A need of 0 always passes. Otherwise the free space must be strictly larger
                    // than the need.
                    bRet = (lNeedSpace == 0 || destFreeSpace > lNeedSpace);
                    if (bRet)
                    {
                        destFreeSpace -= lNeedSpace;
                        break;
                    }
                    {
                        // The message uses the card's available space, not the adjusted budget,
                        // and both values are divided by 1048576.
                        string errMsg = string.Format("FreeSpace{0}_NeedSpace{1}", destDevice.StorageInfos.Card.Available / 1048576L, lNeedSpace / 1048576L);
                        // Shortages on a destination in Backup mode are reported under the PC
                        // counter, and all others under the phone counter.
                        if (sourceDevice != null && destDevice.ConnectionMode == DeviceConnectionMode.Backup)
                        {
                            ProductClient.CommIncreaseDataCollect("PCNotEnoughSpace", "NotEnoughBackupPlace");
                            ProductClient.AutoCreatedIncreaseDataCollect("PCNotEnoughSpace", errMsg);
                        }
                        else
                        {
                            ProductClient.CommIncreaseDataCollect("PhoneNotEnoughSpace", errMsg);
                        }
                        PhoneTransferTrace.Log(string.Format("destDevice space not enough with needSpace:{0}, destFreeSpace:{1}", lNeedSpace, destFreeSpace));
                        // A BlackBerry destination only gets an informational alert and always
                        // fails the check.
                        if (destDevice.DeviceInfo.OSPlatform == MobilePlatformID.BlackBerry)
                        {
                            NSAlert alert = transUI.CommonAlertWithString(TransferAlertID.NoSpace, @"No enough space");
                            ret = (int)alert.RunModal();
                            bRet = false;
                            break;
                        }
                        // Other destinations may continue anyway by choosing the second button. In
                        // that case bRet becomes true without reducing destFreeSpace.
                        NSAlert alert2 = transUI.CommonAlertWithString(TransferAlertID.CleanAndContinue, "No enough space ");
                        ret = (int)alert2.RunModal();
                        if (ret == (int)NSAlertResult.ButtonSecond)
                        {
                            bRet = true;
                        }
                    }
                }
            } while (false);

            return bRet;
        }

        /// <summary>
        /// Returns ButtonSecond when the need fits into the loaded free space without any alert;
        /// otherwise it returns the button the user chose in the clean-and-continue alert.
        /// </summary>
        private int CheckFreeSpace()
        {
            int nRet = (int)NSAlertResult.ButtonSecond;
            LoadDestDeviceFreeSpace();

            long lNeedSpace = 0;
            foreach (TransferListItem item in transferItems)
            {
                long nSpace = item.NeedSpace;
                lNeedSpace += nSpace;
            }

            if (lNeedSpace > destFreeSpace)
            {
                PhoneTransferTrace.Log(string.Format("destDevice space not enough with needSpace:{0}, destFreeSpace:{1}", lNeedSpace, destFreeSpace));
                NSAlert alert = transUI.CommonAlertWithString(TransferAlertID.CleanAndContinue, "No enough space ");
                nRet = (int)alert.RunModal();
            }

            return nRet;
        }

        /// <summary>
        /// Shows the alert on the main thread and returns the button chosen there; nRet is read
        /// after InvokeOnMainThread has run the delegate.
        /// </summary>
        private int ShowSetDefaultSMSMessageBox()
        {
            int nRet = 0;
            this.InvokeOnMainThread(delegate
            {
                NSAlert alert = this.transUI.CommonAlert(TransferAlertID.SetDefaultSmsApp);
                nRet = (int)alert.RunModal();
            });
            return nRet;
        }

        /// <summary>
        /// Runs only when the default SMS app was changed and the manager supports it. Each round
        /// sets the saved app again and asks the user to confirm. The loop ends when the current
        /// default matches the saved name (compared without regard to case), when the user gives
        /// any other answer, or when the device is offline.
        /// </summary>
        private void RestoreDefaultSmsApp()
        {
            IDefaultSMSAppManager defaultSmsAppManager = destDevice.SmsManager as IDefaultSMSAppManager;
            if (this.isDefaultSmsAppChanged && defaultSmsAppManager != null && defaultSmsAppManager.SupportDefaultSmsApp)
            {
                while (!string.Equals(defaultSmsAppManager.DefaultSmsApp, this.saveDefaultSmsApp, StringComparison.InvariantCultureIgnoreCase))
                {
                    defaultSmsAppManager.DefaultSmsApp = this.saveDefaultSmsApp;

                    {
                        if (this.ShowRestoreDefaultSMSMessageBox() != (int)NSAlertResult.ButtonFirst 
                            || !destDevice.IsOnline)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as ShowSetDefaultSMSMessageBox, using the alert that asks to restore the
        /// previous default SMS app.
        /// </summary>
        private int ShowRestoreDefaultSMSMessageBox()
        {
            int nRet = 0;
            this.InvokeOnMainThread(delegate
            {
                NSAlert alert = this.transUI.CommonAlert(TransferAlertID.RestoreDefaultSmsApp);
                nRet = (int)alert.RunModal();
            });
            return nRet;
        }
    }
}
