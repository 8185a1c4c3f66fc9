/*
 * Ties one mobile device to one slot of the transfer window, source or destination as chosen by
 * deviceType, and takes it from assignment to a usable state. Setting Device moves the connection
 * and info handlers from the old device to the new one, then calls LoadDevice, which shows the
 * connecting page and queues TryConnectDevice. The result comes back through OnConnected or
 * OnEndConnected, which may show authorize, unlock or reconnect prompts and retry. For a connected
 * source, LoadStatisticsInfo counts seven kinds of content against the opposite device, and each
 * item's itemLoaded handler pushes counts, states and check marks to transUI on the main thread.
 * Several steps also report usage counters through ProductClient.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using MonoMac.AppKit;
using MonoMac.Foundation;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Symbian;
using ZALRELIN.Device.IOS;
using ZALRELIN.DeviceManagement;
using MobileTrans.UI;
using System.IO;
using ZALRELIN.Common;
using DeviceHelper = ZALRELIN.Device.Interop.DeviceHelper;
namespace MobileTrans
{
	/// <summary>
	/// Derives from NSObject so it can hand work to the main thread with InvokeOnMainThread, which
	/// waits, or BeginInvokeOnMainThread, which does not. Each instance serves one slot of the
	/// window; the constructor sets that slot to Destination.
	/// </summary>
	public class ConnectController : NSObject, IConnectControl
	{
        /// <summary>
        /// Backing field for Title; a real change to it reloads the displayed device name.
        /// </summary>
        string title;
        /// <summary>
        /// The device this controller drives. Replace it only through the Device setter, so that
        /// the event handlers are removed from the old device and added to the new one.
        /// </summary>
        ZALRELIN.Device.IMobileDevice device;
        /// <summary>
        /// The other side of the transfer. LoadStatisticsInfo stores it here so that the delayed
        /// contact and SMS loads after the backup check count against the same destination.
        /// </summary>
        ZALRELIN.Device.IMobileDevice oppositeDevice;
        ZALRELIN.Device.IMobileDevice seDevice;
        /// <summary>
        /// Task returned by BeginConnect, kept so that CancelCurTask can cancel it;
        /// SafeOnEndConnected clears it once the attempt ends.
        /// </summary>
        ZALRELIN.Device.IAsyncTask connectTask;
        ConnectionPageType currentPage;
        /// <summary>
        /// Last image path or icon URL shown for the device. LoadDeviceImage compares against it so
        /// the same image is not sent again and the same URL is not downloaded twice; RefreshUI
        /// empties it to force a fresh send.
        /// </summary>
        string phoneImagePath;
        /// <summary>
        /// Fallback images from the application bundle's resource folder, one for Android devices
        /// and one for all others.
        /// </summary>
        string defaultPhoneImage;
        string defaultAndroidImage;
		/// <summary>
		/// Static, so it is shared by every controller. OnEndConnected holds it while it waits for
		/// the main thread, so the end-of-connect handling of two controllers, prompts included,
		/// runs one after the other.
		/// </summary>
		private static object uiLock = new Object();
        /// <summary>
        /// Per-instance lock taken by the background task in LoadStatisticsInfo.
        /// </summary>
        private readonly object statLock = new object();
        /// <summary>
        /// Ids handed out by SwitchToAnotherDevice, oldest first; created on first use.
        /// </summary>
        List<string> usedDeviceIds;
        /// <summary>
        /// Several methods call this without a null check (LoadStatisticsInfo, ResetStatisticsInfo,
        /// SetStatisticEnabled and the prompts), so it must be set before they run.
        /// </summary>
        public UI.Transface transUI;
        public DeviceTypes deviceType;
        /// <summary>
        /// Pending WaitReady request started by a prompt. A prompt cancels it before starting a new
        /// one, and the Device setter cancels it when the device is replaced.
        /// </summary>
        ZALRELIN.Device.IAsyncTask waitTask;
        /// <summary>
        /// The tip window or alert on screen right now, kept so that OnDeviceReady or the Device
        /// setter can close it from outside the code that opened it.
        /// </summary>
        NSWindow currSheetWindow            = null;
        NSAlert  currAlert                  = null;
        /// <summary>
        /// Set to false when a prompt starts and to true by OnDeviceReady on success.
        /// SafeOnEndConnected reads it after the prompt call returns to decide whether the attempt
        /// failed.
        /// </summary>
        bool     isReadySuccess;
        /// <summary>
        /// One statistics item for each content kind; StatLoaded needs all seven loaded.
        /// </summary>
        ContactStatisticsItem        stContact;
        SmsStatisticsItem            stSMS;
        CalllogStatisticsItem        stCallLog;
        AppStatisticsItem            stApp;
        PhotoStatisticsItem          stPhoto;
        MusicStatisticsItem          stMusic;
        VideoStatisticsItem          stVideo;
        /// <summary>
        /// Last MobileState chosen by ShowPage; the queued UI update reads it when it runs.
        /// </summary>
        MobileState                  currstate         = MobileState.WelcomePage;

        /// <summary>
        /// InitStatControls runs first so that the seven items and their handlers exist before any
        /// device or UI is attached.
        /// </summary>
        public ConnectController()
		{
			InitStatControls();
            deviceType = DeviceTypes.Destination;
            defaultPhoneImage = NSBundle.MainBundle.ResourcePath + "/ios.png";
            defaultAndroidImage = NSBundle.MainBundle.ResourcePath + "/android.png";
		}
        /// <summary>
        /// Setting the slot does not redraw anything; each later UI call reads deviceType again to
        /// pick Target or Source.
        /// </summary>
        public DeviceTypes DeviceType
        {
            get { return deviceType; }
            set
            {deviceType = value;}
        }
		#region properties

		#region title
		/// <summary>
		/// Setting a value different from the current one pushes the device's display name to the
		/// UI; the title string itself is not shown by this code.
		/// </summary>
		public string Title
		{
			get{return title;}
			set
			{
                if (value != title)
				{
					title = value;
					LoadDeviceInfo();
				}
			}
		}
		#endregion
        #region Opposite Device
        /// <summary>
        /// Only stores the reference; LoadStatisticsInfo also overwrites it with its destDevice
        /// argument.
        /// </summary>
        public ZALRELIN.Device.IMobileDevice OppositeDevice
        {
            get { return oppositeDevice; }
            set { oppositeDevice = value; }
        }

        public ZALRELIN.Device.IMobileDevice SeDevice
        {
            get { return seDevice; }
            set { seDevice = value; }
        }
        #endregion
        #region CurrentPage
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
        public ConnectionPageType CurrentPage
        {
			get{return currentPage;}
			set{ShowPage(value);}
        }
		#endregion
		#region Device
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
        public ZALRELIN.Device.IMobileDevice Device
        {
			get{return device;}
			set
			{
                // Assigning the device that is already set does nothing, so the handlers are never
                // added twice.
                if (value != device)
				{
					// The outgoing device is unhooked first so that its later events cannot change
					// this slot. Its prompts are then closed and the progress bar reset, all on
					// the main thread, because they may still be on screen.
					if(device != null)
					{
						device.Connected -= OnConnected;
						device.DisConnected -=OnDisConnected;
						device.BeginConnected -= OnBeginConnect;
						device.EndConnected -= OnEndConnected;
						device.DeviceInfo.Changed -= OnDeviceInfoChanged;
                        // The welcome page is shown at once. When the new value is not null,
                        // LoadDevice then switches the page to connecting.
                        ShowPage(ConnectionPageType.Welcome);
                        BeginInvokeOnMainThread(delegate()
                        {
                            if (currAlert != null)
                            {
                                if (waitTask != null)
                                {
                                    waitTask.Cancel();
                                    waitTask = null;
                                }
                                // The alert runs as a sheet inside a modal loop, so both EndSheet
                                // and StopModal are needed to dismiss it and let its RunSheetModal
                                // call return.
                                NSApplication.SharedApplication.EndSheet(currAlert.Window );
                                NSApplication.SharedApplication.StopModal();
                                currAlert = null;
                            }
                            if (currSheetWindow != null)
                            {
                                currSheetWindow.Close();
                                currSheetWindow = null;
                            }
                            if (deviceType == DeviceTypes.Destination)
                            {
                                transUI.ChangeMobileConnectProgress(UI.MobileIdentifier.Target, 0);
                            }
                            else
                            {
                                transUI.ChangeMobileConnectProgress(UI.MobileIdentifier.Source, 0);
                            }
                        });
					}
					device = value;
					if(device != null)
					{
                        // Shows the platform's default image right away; the real icon, if any, is
                        // swapped in later by LoadDeviceImage or its download.
                        LoadDefaultDeviceImage();
						device.Connected += OnConnected;
						device.DisConnected +=OnDisConnected;
						device.BeginConnected += OnBeginConnect;
						device.EndConnected += OnEndConnected;
						device.DeviceInfo.Changed += OnDeviceInfoChanged;
					}
					
					// Runs for null too: LoadDevice then shows the welcome page, and DeviceChanged
					// is raised either way.
					OnDeviceChanged(EventArgs.Empty);
				}
			}
		}
        #endregion
        #region Statistics
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public bool StatLoaded
        {
            get
            {
               return (stContact.IsLoaded && stSMS.IsLoaded && stCallLog.IsLoaded && stApp.IsLoaded && stPhoto.IsLoaded && stMusic.IsLoaded && stVideo.IsLoaded );
            }
        }
        #endregion
        #region HaveCopy
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HaveCopy
        {
            get
            {
                bool bHaveCopy = stContact.CanCopy && stContact.SaveChecked;
                bHaveCopy = bHaveCopy || (stSMS.CanCopy&& stSMS.SaveChecked);
                bHaveCopy = bHaveCopy || (stCallLog.CanCopy && stCallLog.SaveChecked);
                bHaveCopy = bHaveCopy || (stApp.CanCopy && stApp.SaveChecked);
                bHaveCopy = bHaveCopy || (stPhoto.CanCopy && stPhoto.SaveChecked);
                bHaveCopy = bHaveCopy || (stMusic.CanCopy && stMusic.SaveChecked);
                bHaveCopy = bHaveCopy || (stVideo.CanCopy && stVideo.SaveChecked);

                return bHaveCopy;
            }
        }
        #endregion
        #region CanCopyContacts
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public bool CanCopyContacts
        {
            get { return stContact.Enabled && stContact.SaveChecked; }
        }
        #endregion
        #endregion
        #region Events
        /// <summary>
        /// DeviceStatChanged and SwitchAnotherDeviceClick are only raised by private helpers, and
        /// DeviceStateLoaded fires each time an item handler finds all seven items loaded.
        /// </summary>
        public event EventHandler DeviceChanged;
		public event EventHandler DeviceLoaded;
		public event EventHandler DeviceDisConnected;
        public event EventHandler DeviceStatChanged;
		public event EventHandler SwitchAnotherDeviceClick;
        public event EventHandler DeviceStateLoaded;
        #endregion
        #region Statistics
        /// <summary>
        /// A kind is marked for transfer only when it is both Enabled and SaveChecked. The item
        /// handlers set Enabled from the load result, so a kind with no items is never transferred,
        /// even if the user checked it earlier.
        /// </summary>
        public TransferParam GetTransferParam()
        {
            TransferParam transferParam = new TransferParam();
            transferParam.ContactNeedTransfer  = stContact.Enabled && stContact.SaveChecked ? true: false;
            transferParam.SMSNeedTransfer      = stSMS.Enabled && stSMS.SaveChecked ? true: false;
            transferParam.CallLogNeedTransfer  = stCallLog.Enabled && stCallLog.SaveChecked ? true : false;
            transferParam.AppNeedTransfer      = stApp.Enabled && stApp.SaveChecked ? true : false;
            transferParam.PhotoNeedTransfer    = stPhoto.Enabled && stPhoto.SaveChecked ? true : false;
            transferParam.MusicNeedTransfer    = stMusic.Enabled && stMusic.SaveChecked ? true : false;
            transferParam.VideoNeedTransfer    = stVideo.Enabled && stVideo.SaveChecked ? true : false;

            return transferParam;
        }

        /// <summary>
        /// Does nothing without a device. Each count is bucketed by FormatNumbersRegion with the
        /// step given, 100 for music and contacts and 10 for the rest; music and video counts are
        /// reported only when the device reports storage.
        /// </summary>
        public void CBSDataCollectTransInfo(TransMode currentMode)
        {
            if (null != device)
            {
                Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("AppCount", Utils.FormatNumbersRegion(stApp.TotalCount, 10));
                if (device.IsStorageExists)
                {
                    Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("MusicCount", Utils.FormatNumbersRegion(stMusic.TotalCount, 100));
                    Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("VideoCount", Utils.FormatNumbersRegion(stVideo.TotalCount, 10));
                }
                Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("PhotoCount", Utils.FormatNumbersRegion(stPhoto.TotalCount, 10));
                Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("ContactCount", Utils.FormatNumbersRegion(stContact.TotalCount, 100));
                Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("SMSCount", Utils.FormatNumbersRegion(stSMS.TotalCount, 10));
                Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("CalllogCount", Utils.FormatNumbersRegion(stCallLog.TotalCount, 10));

                string sConstact  = CBSDataCollectCheckStatue("Constact" , stContact);
                string sSMS       = CBSDataCollectCheckStatue("SMS"      , stSMS);       
                string sCallLog   = CBSDataCollectCheckStatue("CallLog" , stCallLog);   
                string sApp       = CBSDataCollectCheckStatue("App"      , stApp);       
                string sPhoto     = CBSDataCollectCheckStatue("Photo"    , stPhoto);     
                string sMusic     = CBSDataCollectCheckStatue("Music"    , stMusic);     
                string sVideo     = CBSDataCollectCheckStatue("Video"    , stVideo);
                // Four tabs, then the seven codes joined by underscores. For example, contacts
                // enabled and checked, SMS enabled but not checked and call logs disabled start as
                // "2Constact_1SMS_0CallLog".
                string checkedList = string.Format("\t\t\t\t{0}_{1}_{2}_{3}_{4}_{5}_{6}", sConstact,
                                                                                            sSMS,      
                                                                                            sCallLog,  
                                                                                            sApp,      
                                                                                            sPhoto,    
                                                                                            sMusic,    
                                                                                            sVideo);
                // Normal sends only the check list, Backup and Restore also send the device's
                // manufacturer and model joined by two underscores, and any other mode sends
                // nothing beyond the counts.
                switch (currentMode)
                {
                    case TransMode.Normal:
                        Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("CheckContent", checkedList);
                        break;
                    case TransMode.Backup:
                        Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("BackupSelectContent", checkedList);
                        Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("BackupPhoneModel", string.Format("{0}__{1}", device.DeviceInfo.Manufacturer, device.DeviceInfo.Model));
                        break;
                    case TransMode.Restore:
                        Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("RestoreSelectContent", checkedList);
                        Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("RestorePhoneModel", string.Format("{0}__{1}", device.DeviceInfo.Manufacturer, device.DeviceInfo.Model));
                        break;
                }
            }

        }

        /// <summary>
        /// Prefixes the name with one digit: 0 when the item is disabled, 1 when enabled but
        /// unchecked, and 2 when enabled and checked. An enabled, checked photo item gives
        /// "2Photo".
        /// </summary>
        private string CBSDataCollectCheckStatue(string name, TransferStatisticsItem item)
        {
            string sTemp =string.Format("{0}{1}",item.Enabled?(item.SaveChecked?"2":"1"):"0", name);
            return sTemp;
        }

        /// <summary>
        /// Creates the seven items and gives each the same itemLoaded handler shape. Handlers run
        /// on the main thread and act only when a UI is attached and this controller is the source
        /// slot; a destination controller's items load without touching the UI.
        /// </summary>
        void InitStatControls()
		{
			stContact   = new ContactStatisticsItem();
			stSMS       = new SmsStatisticsItem();
			stCallLog   = new CalllogStatisticsItem();
			stApp       = new AppStatisticsItem();
			stPhoto     = new PhotoStatisticsItem();
			stMusic     = new MusicStatisticsItem();
			stVideo     = new VideoStatisticsItem();

            // An item can be checked only when it is supported, both its source and destination
            // sides report Loaded, and it has at least one entry. A phone with 0 contacts
            // therefore shows a disabled row, and Enabled is written back so GetTransferParam
            // agrees with the UI.
            stContact.itemLoaded += (object sender, EventArgs e) =>
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        if (transUI != null && deviceType == DeviceTypes.Source)
                        {
                            bool hasLoaded = stContact.SourceState == UpdateState.Loaded && stContact.DestState == UpdateState.Loaded;
                            bool canCheck = !stContact.NotSupport && hasLoaded == true && stContact.TotalCount > 0;
                            stContact.Enabled = canCheck;
                            transUI.SetContentItemCount(TransferContent.Contact, stContact.TotalCount);

                            // An unsupported kind shows the NotSupport state; every other case
                            // shows Loaded with the enabled flag computed above.
                            if (stContact.NotSupport)
                            {
                                transUI.SetContentState(TransferContent.Contact, UI.TransferContentState.NotSupport);
                            }
                            else if(stContact.IsLoaded)
                            {
                                transUI.SetContentState(TransferContent.Contact,UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.Contact, canCheck);
                            }
                            else
                            {
                                transUI.SetContentState(TransferContent.Contact, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.Contact, canCheck);
                            }

                            // The tick shown combines canCheck with SaveChecked, but SaveChecked
                            // itself is left alone, so the user's choice reappears once a later
                            // load enables the row.
                            transUI.SetContentChecked(TransferContent.Contact, canCheck && stContact.SaveChecked);

                            // Raised from every handler call that finds all seven loaded, so
                            // listeners can see it more than once, for example after a forced
                            // reload.
                            if (StatLoaded)
                            {
                                OnDeviceStateLoad(EventArgs.Empty);
                            }
                        }
                    });
                };

            // The same rules as the contact handler, applied to the SMS row.
            stSMS.itemLoaded += (object sender, EventArgs e) =>
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        if (transUI != null && deviceType == DeviceTypes.Source)
                        {
                            bool hasLoaded = stSMS.SourceState == UpdateState.Loaded && stSMS.DestState == UpdateState.Loaded;
                            bool canCheck = !stSMS.NotSupport && hasLoaded == true && stSMS.TotalCount > 0;
                            stSMS.Enabled = canCheck;
                            transUI.SetContentItemCount(TransferContent.Sms, stSMS.TotalCount);

                            if (stSMS.NotSupport)
                            {
                                transUI.SetContentState(TransferContent.Sms, UI.TransferContentState.NotSupport);
                            }
                            else if(stSMS.IsLoaded)
                            {
                                transUI.SetContentState(TransferContent.Sms, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.Sms, canCheck);
                            }
                            else
                            {
                                transUI.SetContentState(TransferContent.Sms, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.Sms, canCheck);
                            }

                            transUI.SetContentChecked(TransferContent.Sms, canCheck && stSMS.SaveChecked);

                            if (StatLoaded)
                            {
                                OnDeviceStateLoad(EventArgs.Empty);
                            }
                        }
                    });
                };

            // The same rules as the contact handler, applied to the call log row.
            stCallLog.itemLoaded += (object sender, EventArgs e) =>
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        if (transUI != null && deviceType == DeviceTypes.Source)
                        {
                            bool hasLoaded = stCallLog.SourceState == UpdateState.Loaded && stCallLog.DestState == UpdateState.Loaded;
                            bool canCheck = !stCallLog.NotSupport && hasLoaded == true && stCallLog.TotalCount > 0;
                            stCallLog.Enabled = canCheck;

                            transUI.SetContentItemCount(TransferContent.Calllog, stCallLog.TotalCount);

                            if (stCallLog.NotSupport)
                            {
                                transUI.SetContentState(TransferContent.Calllog, UI.TransferContentState.NotSupport);
                            }
                            else if (stCallLog.IsLoaded)
                            {
                                transUI.SetContentState(TransferContent.Calllog, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.Calllog, canCheck);
                            }
                            else
                            {
                                transUI.SetContentState(TransferContent.Calllog, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.Calllog, canCheck);
                            }

                            transUI.SetContentChecked(TransferContent.Calllog, canCheck && stCallLog.SaveChecked);

                            if (StatLoaded)
                            {
                                OnDeviceStateLoad(EventArgs.Empty);
                            }
                        }
                    });
                };

            // The same rules as the contact handler, applied to the application row.
            stApp.itemLoaded += (object sender, EventArgs e) =>
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        if (transUI != null && deviceType == DeviceTypes.Source)
                        {
                            bool hasLoaded = stApp.SourceState == UpdateState.Loaded && stApp.DestState == UpdateState.Loaded;
                            bool canCheck = !stApp.NotSupport && hasLoaded == true && stApp.TotalCount > 0;
                            stApp.Enabled = canCheck;

                            transUI.SetContentItemCount(TransferContent.App, stApp.TotalCount);

                            if (stApp.NotSupport)
                            {
                                transUI.SetContentState(TransferContent.App, UI.TransferContentState.NotSupport);
                            }
                            else if (stApp.IsLoaded)
                            {
                                transUI.SetContentState(TransferContent.App, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.App, canCheck);
                            }
                            else
                            {
                                transUI.SetContentState(TransferContent.App, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.App, canCheck);
                            }

                            transUI.SetContentChecked(TransferContent.App, canCheck && stApp.SaveChecked);

                            if (StatLoaded)
                            {
                                OnDeviceStateLoad(EventArgs.Empty);
                            }
                        }
                    });
                };

            // The same rules as the contact handler, applied to the photo row.
            stPhoto.itemLoaded += (object sender, EventArgs e) =>
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        if (transUI != null && deviceType == DeviceTypes.Source)
                        {
                            bool hasLoaded = stPhoto.SourceState == UpdateState.Loaded && stPhoto.DestState == UpdateState.Loaded;
                            bool canCheck = !stPhoto.NotSupport && hasLoaded == true && stPhoto.TotalCount > 0;
                            stPhoto.Enabled = canCheck;
                            transUI.SetContentItemCount(TransferContent.Photo, stPhoto.TotalCount);

                            if (stPhoto.NotSupport)
                            {
                                transUI.SetContentState(TransferContent.Photo, UI.TransferContentState.NotSupport);
                            }
                            else if (stPhoto.IsLoaded)
                            {
                                transUI.SetContentState(TransferContent.Photo, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.Photo, canCheck);
                            }
                            else
                            {
                                transUI.SetContentState(TransferContent.Photo, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.Photo, canCheck);
                            }

                            transUI.SetContentChecked(TransferContent.Photo, canCheck && stPhoto.SaveChecked);

                            if (StatLoaded)
                            {
                                OnDeviceStateLoad(EventArgs.Empty);
                            }
                        }
                    });
                };

            // The same rules as the contact handler, applied to the music row.
            stMusic.itemLoaded += (object sender, EventArgs e) =>
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        if (transUI != null && deviceType == DeviceTypes.Source)
                        {
                            bool hasLoaded = stMusic.SourceState == UpdateState.Loaded && stMusic.DestState == UpdateState.Loaded;
                            bool canCheck = !stMusic.NotSupport && hasLoaded == true && stMusic.TotalCount > 0;
                            stMusic.Enabled = canCheck;

                            transUI.SetContentItemCount(TransferContent.Music, stMusic.TotalCount);

                            if (stMusic.NotSupport)
                            {
                                transUI.SetContentState(TransferContent.Music, UI.TransferContentState.NotSupport);
                            }
                            else if (stMusic.IsLoaded)
                            {
                                transUI.SetContentState(TransferContent.Music, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.Music, canCheck);
                            }
                            else
                            {
                                transUI.SetContentState(TransferContent.Music, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.Music, canCheck);
                            }

                            transUI.SetContentChecked(TransferContent.Music, canCheck && stMusic.SaveChecked);

                            if (StatLoaded)
                            {
                                OnDeviceStateLoad(EventArgs.Empty);
                            }
                        }
                    });
                };

            // The same rules as the contact handler, applied to the video row.
            stVideo.itemLoaded += (object sender, EventArgs e) =>
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        if (transUI != null && deviceType == DeviceTypes.Source)
                        {
                            bool hasLoaded = stVideo.SourceState == UpdateState.Loaded && stVideo.DestState == UpdateState.Loaded;
                            bool canCheck = !stVideo.NotSupport && hasLoaded == true && stVideo.TotalCount > 0;
                            stVideo.Enabled = canCheck;

                            transUI.SetContentItemCount(TransferContent.Video, stVideo.TotalCount);

                            if (stVideo.NotSupport)
                            {
                                transUI.SetContentState(TransferContent.Video, UI.TransferContentState.NotSupport);
                            }
                            else if (stVideo.IsLoaded)
                            {
                                transUI.SetContentState(TransferContent.Video, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.Video, canCheck);
                            }
                            else
                            {
                                transUI.SetContentState(TransferContent.Video, UI.TransferContentState.Loaded);
                                transUI.SetContentEnable(TransferContent.Video, canCheck);
                            }

                            transUI.SetContentChecked(TransferContent.Video, canCheck && stVideo.SaveChecked);

                            if (StatLoaded)
                            {
                                OnDeviceStateLoad(EventArgs.Empty);
                            }
                        }
                    });
                };

            // Only the music and video items report database errors; both go to the same alert
            // code.
            stMusic.dbErrored += new iTunesDBErrorHandler(OniTunesDBError);
            stVideo.dbErrored += new iTunesDBErrorHandler(OniTunesDBError);
        }

        /// <summary>
        /// Records destDevice as the opposite device. If the source is missing or offline, every
        /// row is reset instead. Otherwise the rows are set to Loading and the counts run on a pool
        /// task; the method returns before any count finishes.
        /// </summary>
        public void LoadStatisticsInfo(ZALRELIN.Device.IMobileDevice destDevice, bool forceReload)
        {
            using (var pool = new NSAutoreleasePool())
            {
                oppositeDevice = destDevice;
                // The task captures the device current at call time, so replacing Device while
                // counting does not switch it to another phone.
                var sourceDevice = device;
                if (sourceDevice != null && sourceDevice.IsOnline)
                {
                    // InvokeOnMainThread waits until the rows show Loading, so that state is on
                    // screen before any itemLoaded handler can replace it.
                    InvokeOnMainThread(delegate
                    {                        
                        transUI.SetContentState(TransferContent.Contact, UI.TransferContentState.Loading);
                        transUI.SetContentState(TransferContent.Sms, UI.TransferContentState.Loading);
						transUI.SetContentState(TransferContent.Calllog, UI.TransferContentState.Loading);
						transUI.SetContentState(TransferContent.App, UI.TransferContentState.Loading);
						transUI.SetContentState(TransferContent.Photo, UI.TransferContentState.Loading);
						transUI.SetContentState(TransferContent.Music, UI.TransferContentState.Loading);
						transUI.SetContentState(TransferContent.Video, UI.TransferContentState.Loading);
					});

                    TaskFactory taskFactory = new TaskFactory();
                    // The source's and the destination's loads each start a count; the counts run
                    // one at a time, as a device's managers (made on first use) and the items are
                    // not read by two threads at once.
                    taskFactory.StartNew(() => { lock (statLock)
                    {
                        // On iOS major version 8, contacts and SMS depend on the backup encryption
                        // flag. They load directly only when the stored flag is 0 and no reload is
                        // forced. Otherwise a backup check starts unless one is already running;
                        // that check loads them itself later, and calls made while isChecking is
                        // true skip them this round.
                        if (sourceDevice.DeviceInfo.OSPlatform == MobilePlatformID.iOS
                                            && (sourceDevice.DeviceInfo.OSVersionCode.Major == 8))
                        {
                            IIOSDeviceInfo deviceInfo = device.DeviceInfo as IIOSDeviceInfo;
                            if (deviceInfo.EncryiTunesBackupFlag == 0 && !forceReload)
                            {
                                stContact.LoadStat(sourceDevice, destDevice, forceReload);
                                stSMS.LoadStat(sourceDevice, destDevice, forceReload);
                            }
                            else if (!isChecking)
                            {
                                isChecking = true;
                                CheckBackupEnryption(forceReload);
                            }
                        }
                        else
                        {
                            stContact.LoadStat(sourceDevice, destDevice, forceReload);
                            stSMS.LoadStat(sourceDevice, destDevice, forceReload);
                        }
                        // The other five kinds load on every platform, one after another on this
                        // task.
                        stCallLog.LoadStat(sourceDevice, destDevice, forceReload);
                        stApp.LoadStat(sourceDevice, destDevice, forceReload);
                        stPhoto.LoadStat(sourceDevice, destDevice, forceReload);
                        stMusic.LoadStat(sourceDevice, destDevice, forceReload);
                        stVideo.LoadStat(sourceDevice, destDevice, forceReload);
                    }});
                }
                else
                {
                    ResetStatisticsInfo();
                }
            }
        }

        /// <summary>
        /// Queued on the main thread, so the caller returns before the items are reset. Each row
        /// goes back to the Default state.
        /// </summary>
        public void ResetStatisticsInfo()
        {
            BeginInvokeOnMainThread(() =>
            {
                stContact.Reset();
                transUI.SetContentState(TransferContent.Contact, UI.TransferContentState.Default);
                stSMS.Reset();
                transUI.SetContentState(TransferContent.Sms, UI.TransferContentState.Default);
                stCallLog.Reset();
                transUI.SetContentState(TransferContent.Calllog, UI.TransferContentState.Default);
                stApp.Reset();
                transUI.SetContentState(TransferContent.App, UI.TransferContentState.Default);
                stPhoto.Reset();
                transUI.SetContentState(TransferContent.Photo, UI.TransferContentState.Default);
                stMusic.Reset();
                transUI.SetContentState(TransferContent.Music, UI.TransferContentState.Default);
                stVideo.Reset();
                transUI.SetContentState(TransferContent.Video, UI.TransferContentState.Default);
            });
        }

        /// <summary>
        /// Sets all seven rows at once and mirrors them to the UI; it does not switch threads
        /// itself. A later itemLoaded handler overwrites Enabled with its own canCheck result.
        /// </summary>
        public void SetStatisticEnabled(bool enabled)
        {
            stContact.Enabled  = enabled;
            transUI.SetContentEnable(TransferContent.Contact, stContact.Enabled);
            stSMS.Enabled      = enabled;
            transUI.SetContentEnable(TransferContent.Sms, stSMS.Enabled);
            stCallLog.Enabled  = enabled;
            transUI.SetContentEnable(TransferContent.Calllog, stCallLog.Enabled);
            stApp.Enabled      = enabled;
            transUI.SetContentEnable(TransferContent.App, stApp.Enabled);
            stPhoto.Enabled    = enabled;
            transUI.SetContentEnable(TransferContent.Photo, stPhoto.Enabled);
            stMusic.Enabled    = enabled;
            transUI.SetContentEnable(TransferContent.Music, stMusic.Enabled);
            stVideo.Enabled    = enabled;
            transUI.SetContentEnable(TransferContent.Video, stVideo.Enabled);
        }

        /// <summary>
        /// Only records the user's choice on the matching item; the UI is not touched, and a value
        /// outside the seven kinds is ignored.
        /// </summary>
        public void SetTransferContentChecked(UI.TransferContent content, bool bChecked)
        {
            if (content == UI.TransferContent.Contact)
            {
                stContact.SaveChecked = bChecked;
            }
            else if (content == UI.TransferContent.Sms)
            {
                stSMS.SaveChecked = bChecked; 
            }
            else if (TransferContent.Calllog == content)
            {
                stCallLog.SaveChecked = bChecked; 
            }
            else if (TransferContent.App == content)
            {
                stApp.SaveChecked = bChecked; 
            }
            else if (TransferContent.Photo == content)
            {
                stPhoto.SaveChecked = bChecked; 
            }
            else if (TransferContent.Music == content)
            {
                stMusic.SaveChecked = bChecked;
            }
            else if (TransferContent.Video == content)
            {
                stVideo.SaveChecked = bChecked; 
            }
        }

        /// <summary>
        /// Used by RefreshUI. Unlike the item handlers it shows SaveChecked as it is, without the
        /// canCheck filter, and it does nothing for the destination slot.
        /// </summary>
        private void UpdateTransContentChecked()
        {
            if (deviceType == DeviceTypes.Source)
            {
                transUI.SetContentChecked(TransferContent.Contact, stContact.SaveChecked);
                transUI.SetContentChecked(TransferContent.Sms, stSMS.SaveChecked);
                transUI.SetContentChecked(TransferContent.Calllog, stCallLog.SaveChecked);
                transUI.SetContentChecked(TransferContent.App, stApp.SaveChecked);
                transUI.SetContentChecked(TransferContent.Photo, stPhoto.SaveChecked);
                transUI.SetContentChecked(TransferContent.Music, stMusic.SaveChecked);
                transUI.SetContentChecked(TransferContent.Video, stVideo.SaveChecked);
            }
        }

        /// <summary>
        /// Delegate type that lets GetEncryiTunesBackupFlag run asynchronously through BeginInvoke
        /// and EndInvoke.
        /// </summary>
        delegate int EncryiTunesBackupFlagMethod();
        /// <summary>
        /// Asks the device's ITunesManager for the encryption flag, stores it on the iOS device
        /// info and returns it. Any exception returns 0, which callers treat as a passed check, and
        /// leaves the stored flag as it was.
        /// </summary>
        private int GetEncryiTunesBackupFlag()
        {
            try
            { 
                lock (this)
                {
                    IIOSDeviceInfo deviceInfo = device.DeviceInfo as IIOSDeviceInfo;
                    int flag = (Device as IiOSManagers).ITunesManager.IsEncryBeforeBackup();
                    deviceInfo.EncryiTunesBackupFlag = flag;
                    return deviceInfo.EncryiTunesBackupFlag;
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Shows an alert while the stored flag is nonzero. Retry re-reads the stored flag, which
        /// this method does not refresh, so the loop ends when something else sets it to 0 or the
        /// user declines.
        /// </summary>
        private void CheckBackupEnryption()
        {
            IIOSDeviceInfo deviceInfo = device.DeviceInfo as IIOSDeviceInfo;
            if (deviceInfo != null)
            {

                int nEncry = deviceInfo.EncryiTunesBackupFlag;

                if (nEncry != 0)
                {
                    bool retry = false;
                    while (nEncry != 0)
                    {
                        //dialog
                        InvokeOnMainThread(() =>
                        {
                            NSAlert alert = null;
                            // A flag of -35 selects the encrypted-backup alert naming the device;
                            // any other nonzero value selects FileMaybeModified. A RunModal result
                            // of 1 counts as retry.
                            if (nEncry == -35)
                            {
                                alert = this.transUI.CommonAlertWithString(TransferAlertID.TransferEncrytedBackupDetected, device.DeviceInfo.DisplayName);
                            }
                            else
                            {
                                alert = this.transUI.CommonAlert(TransferAlertID.FileMaybeModified);
                            }
                            retry = alert.RunModal() == 1;
                        });

                        if (retry)
                        {
                            nEncry = deviceInfo.EncryiTunesBackupFlag;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queries the encryption flag on a pool thread, then loads contacts and SMS. With a stored
        /// flag of 0 the new result is not inspected. Otherwise 0 loads at once; another value
        /// shows an alert, and retry repeats the whole check while declining loads anyway.
        /// Exceptions raised while starting the query are swallowed.
        /// </summary>
        private void CheckBackupEnryption(bool forceReload)
        {
            try
            {
                IIOSDeviceInfo deviceInfo = device.DeviceInfo as IIOSDeviceInfo;

                var asyncIsEncryDelegate = new EncryiTunesBackupFlagMethod(GetEncryiTunesBackupFlag);
                if (deviceInfo.EncryiTunesBackupFlag == 0)
                {
                    // The callback runs when the query has finished and stored its flag, so
                    // contacts and SMS load after the device info is updated.
                    asyncIsEncryDelegate.BeginInvoke((ar) =>
                    {
                        LoadContactCalendarSMS(forceReload);
                    }, asyncIsEncryDelegate);
                }
                else
                {
                    asyncIsEncryDelegate.BeginInvoke((ar) =>
                    {
                        int ret = (ar.AsyncState as EncryiTunesBackupFlagMethod).EndInvoke(ar);
                        //ret 0 check success.

                        bool process = false;
                        if (ret == 0)
                        {
                            process = true;
                        }
                        else
                        {
                            // Chooses the alert text the same way as the looping overload: -35
                            // names the device, other values warn that files may have changed.
                            NSAlert alert = null;
                            if (ret == -35)
                            {
                                alert = this.transUI.CommonAlertWithString(TransferAlertID.TransferEncrytedBackupDetected, device.DeviceInfo.DisplayName);
                            }
                            else
                            {
                                alert = this.transUI.CommonAlert(TransferAlertID.FileMaybeModified);
                            }
                                    
                            bool retry = false;
                            InvokeOnMainThread(() =>
                            {
                                // The prompt appears only if the device is still online as iOS 8;
                                // if not, retry stays false and loading goes ahead.
                                if (device != null && device.IsOnline &&
                                    device.DeviceInfo.OSPlatform == MobilePlatformID.iOS
                                                        && device.DeviceInfo.OSVersionCode.Major == 8)
                                {
                                    retry = alert.RunModal() == 1;
                                }
                            });

                            // Retry starts a new asynchronous check; contacts and SMS then load
                            // from that later pass instead of this one.
                            if (retry && device != null && device.IsOnline)
                            {
                                CheckBackupEnryption(forceReload);
                            }
                            else
                            {
                                process = true;
                            }
                        }
                        if (process)
                        {
                            LoadContactCalendarSMS(forceReload);
                        }
                    }, asyncIsEncryDelegate);
                }
            }
            catch
            {

            }
                
        }

        /// <summary>
        /// Loads contacts and then SMS on a new task, reading oppositeDevice when the task runs.
        /// Clearing isChecking afterwards lets the next LoadStatisticsInfo start another backup
        /// check.
        /// </summary>
        private void LoadContactCalendarSMS(bool forceReload)
        {
            try
            {
                var sourceDevice = device;
                TaskFactory taskFactory = new TaskFactory();
                taskFactory.StartNew(() =>
                {
                    if (sourceDevice != null)
                    {
                        stContact.LoadStat(sourceDevice, oppositeDevice, forceReload);
                        stSMS.LoadStat(sourceDevice, oppositeDevice, forceReload);
                    }
                    isChecking = false;
                });
            }
            catch
            {

            }
        }
        /// <summary>
        /// Error events may come from a worker thread; InvokeOnMainThread holds that thread until
        /// the user has answered the sheet.
        /// </summary>
        private void OniTunesDBError(object sender, iTunesDBErrorEventArgs e)
        {
            InvokeOnMainThread(() =>
            {
                ShowiTunesDBError(sender, e);
            });
        }

        /// <summary>
        /// Tests the error code against two bit patterns, the first one first. For example, 0x10003
        /// &amp; 0x10001 gives 0x10001, so 0x10003 gets the first alert even though it also holds
        /// 0x10002. Nothing is shown when ShowErrorForm is false.
        /// </summary>
        private void ShowiTunesDBError(object sender, iTunesDBErrorEventArgs e)
        {
            int returncode = 0;
            var devname = e.DestDevice.DeviceInfo.DisplayName;
            int errorcode = e.ErrorCode;
            var flag = e.ShowErrorForm;
            // currAlert holds the sheet while it runs so the Device setter can dismiss it if the
            // device is replaced.
            currAlert = null;
            if ((errorcode & 0x10001) == 0x10001)
            {
                if (flag)
                {
                    currAlert = transUI.CommonAlertWithString(TransferAlertID.TransferiTunesStatus2008r2, devname);
                    returncode = currAlert.RunSheetModal(transUI.ConnectWindow);
                }
            }
            else if ((errorcode & 0x10002) == 0x10002)
            {
                if (flag)
                {
                    currAlert = transUI.CommonAlertWithString(TransferAlertID.TransferiTunesStatus2011r2, devname);
                    returncode = currAlert.RunSheetModal(transUI.ConnectWindow);
                }
            }
            // A sheet result of 1 launches the desktop application named in the call; any other
            // result, or no sheet, does nothing.
            if (returncode == 1)
            {
                //open iTunes
                NSWorkspace.SharedWorkspace.LaunchApplication("iTunes");
            }
            currAlert = null;
        }
		/// <summary>
		/// Clearing phoneImagePath makes LoadDeviceImage send the image again even if its path has
		/// not changed; page, name and check marks are re-sent as well.
		/// </summary>
		public void RefreshUI()
		{
			phoneImagePath = string.Empty;
			ShowPage(currentPage);
			LoadDeviceImage();
			LoadDeviceInfo();
            UpdateTransContentChecked();
		}
		#endregion
		
		#region methods
		
		/// <summary>
		/// With a device, shows the connecting page and queues TryConnectDevice on the main thread,
		/// so the attempt starts after the current call has returned. Without one, shows the
		/// welcome page.
		/// </summary>
		private void LoadDevice()
		{			
			LoadDeviceImage();
			LoadDeviceInfo();
			
			if(device != null)
			{
				ShowPage(ConnectionPageType.Connecting);
				BeginInvokeOnMainThread(()=>
				{
					TryConnectDevice();
				});
			}
			else
			{
				ShowPage(ConnectionPageType.Welcome);
			}
		}

        /// <summary>
        /// An already connected device goes straight to the info page and raises DeviceLoaded, and
        /// an attempt already under way is left alone. Otherwise the interface status decides:
        /// Local connections use the device's ExpectInterfaceStatus, any other mode counts as
        /// Success.
        /// </summary>
        public void TryConnectDevice()
		{
            if (device == null)
                return;
            if (device.Status == DeviceConnectionStatus.Connected)
            {
                this.ShowPage(ConnectionPageType.Info);
                this.OnDeviceLoaded(EventArgs.Empty);
            }
            else
            {
                if (device.Status == DeviceConnectionStatus.Connecting)
                    return;
			
                this.ShowPage(ConnectionPageType.Connecting);
                IDeviceInfo deviceInfo = this.device.DeviceInfo;
                IDeviceNodeInfo deviceNode = deviceInfo.DeviceNode;
                DeviceNodeStatus expectInterfaceStatus = DeviceNodeStatus.Success;// 0x00000
                if (this.device.ConnectionMode == DeviceConnectionMode.Local)
                {
                    expectInterfaceStatus = deviceInfo.ExpectInterfaceStatus;
                }
                else
                {
                    expectInterfaceStatus = DeviceNodeStatus.Success;
                }
                if (deviceNode != null)
                {
                    PhoneTransferTrace.Log ("TryConnectDevice: nodeStatus = " + deviceNode.Status.ToString ()); 
                }
                PhoneTransferTrace.Log ("TryConnectDevice: ExpectInterfaceStatus = " + expectInterfaceStatus.ToString ()); 
                switch (expectInterfaceStatus)
				{
				// These statuses lead straight to the error page without any connection attempt.
				case DeviceNodeStatus.NoJreRuntime:
				case DeviceNodeStatus.NoAndroidDriver:
				case DeviceNodeStatus.UsbDebugModeNotOpened:
				case DeviceNodeStatus.TransferProcfileNotExist:
				case DeviceNodeStatus.ToolkitInvalid:
				case DeviceNodeStatus.IOSApplePodsNotInstalled:
                        this.OnConnectError();
					break;
				// These statuses continue to the device's prepare check before a connection is
				// started.
				case DeviceNodeStatus.Success:
				case DeviceNodeStatus.UsbDriverNotInstalled : 
				case DeviceNodeStatus.NoIosDriver:
                case DeviceNodeStatus.USBDebugMode:
				case DeviceNodeStatus.IosDeviceNotReady:
                    DeviceConnectPrepareStatus connectPrepareStatus = this.device.ConnectPrepareCheck();
					// iOS devices and devices without a node always connect. Others connect only
					// when the prepare status has every bit of 13 set; for example 15 connects,
					// while 9 gives 9 & 13 = 9 and goes to the tip and error path.
					if (deviceNode != null && ((int)connectPrepareStatus & 13) != 13 &&
						device.DeviceInfo.OSPlatform != MobilePlatformID.iOS)
					{
                        PhoneTransferTrace.Log("TryConnectDevice: ConnectPrepareStatus = " + connectPrepareStatus.ToString());
						if(device.DeviceInfo.OSPlatform == MobilePlatformID.Android 
                           || device.DeviceInfo.OSPlatform == default(MobilePlatformID))
						{
							// The USB debugging tip is shown only when bit 2 of the prepare status
							// is clear, the node status is 0, and IsPendingInstallEvents(10)
							// returns false. It is also skipped when another sheet is already
							// attached to the connect window.
							if(((int)connectPrepareStatus & 2) != 2
									&& deviceNode.Status == 0 && !DeviceHelper.IsPendingInstallEvents(10))
							{
                                string osversion = string.Format("MacOSX{0}.{1}.{2}",
                                                                 UI.TransUtils.MacOSXVersionMajor(),
                                                                 UI.TransUtils.MacOSXVersionMinor(),
                                                                 UI.TransUtils.MacOSXVersionBugFix());
                                Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("RemindUSBDebug", device.DeviceInfo.Model+"_"+osversion);
								if(transUI.ConnectWindow.AttachedSheet == null)
								{
                                    TransferUIUtil.SharedInstance().DocWindow = transUI.ConnectWindow;
									// currSheetWindow names the tip while it is up, so the Device
									// setter or OnDeviceReady can close it.
									currSheetWindow = transUI.USBDebugTipWindow;
                                    TransferUIUtil.SharedInstance().ShowModalWindow(transUI.USBDebugTipWindow);
									currSheetWindow = null;
								}
							}
						}
                        // After the tip, the error page is shown unless the device managed to
                        // connect in the meantime.
                        if (this.device != null && this.device.Status != DeviceConnectionStatus.Connected)
						    this.OnConnectError();
					}
					else
					{
						this.StartConnect();
					}
					break;
				// Any other status changes nothing, so the page stays on connecting.
				default:
                break;
                }
            }
		}
		
		/// <summary>
		/// Starts the connection with no callback; progress arrives through the task, and the
		/// outcome through the device's Connected and EndConnected events hooked in the Device
		/// setter.
		/// </summary>
		private void StartConnect()
		{
            System.Console.WriteLine("StartConnect with device {0}...", device.DeviceInfo.DisplayName);

            IAsyncTask task = device.BeginConnect(null, null);
            connectTask = task;
            if (task != null)
            {
                task.ProgressChanged += OnConnectProgressChanged;
            }
		}

		/// <summary>
		/// Turns the 0 to 100 percentage into the 0 to 1 fraction the progress bar expects; for
		/// example 45 becomes 0.45f. The value goes to Target or Source by slot.
		/// </summary>
		private void OnConnectProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			BeginInvokeOnMainThread(()=>
			{
				System.Console.WriteLine("SafeOnConnectProgressChanged {0}...", e.ProgressPercentage);
				if(transUI != null)
				{
                    if (deviceType == DeviceTypes.Destination)
                    {
                        transUI.ChangeMobileConnectProgress(UI.MobileIdentifier.Target, (float)e.ProgressPercentage / 100.0f);
                    }
                    else
                    {
                        transUI.ChangeMobileConnectProgress(UI.MobileIdentifier.Source, (float)e.ProgressPercentage / 100.0f);
                    }
				}
			});
		}

        /// <summary>
        /// Sends one counter for Android, iOS or Symbian; other platforms send nothing.
        /// </summary>
        private void CBSDataCollectDriverInstall()
        {
            using (var pool = new NSAutoreleasePool())
            {
                switch (device.DeviceInfo.OSPlatform)
                {
                    case MobilePlatformID.Android:
                        Syromex.CBS.ProductClient.CommIncreaseDataCollect("OtherCompetitors", "InstallDriver_Android");
                        break;
                    case MobilePlatformID.iOS:
                        Syromex.CBS.ProductClient.CommIncreaseDataCollect("OtherCompetitors", "InstallDriver_iTunes");
                        break;
                    case MobilePlatformID.Symbian:
                        Syromex.CBS.ProductClient.CommIncreaseDataCollect("OtherCompetitors", "InstallDriver_Symbian");
                        break;
                }
            }
        }
        /// <summary>
        /// iOS devices report "Has" followed by their DeviceClassName. Symbian devices report only
        /// when the manufacturer contains the fixed string in the test, compared without regard to
        /// case; other platforms report nothing.
        /// </summary>
        private void CollectDevicePlatform()
        {
            using (var pool = new NSAutoreleasePool())
            {
                MobilePlatformID platform = device.DeviceInfo.OSPlatform;
                switch (platform)
                {
                    case MobilePlatformID.iOS:
                        IIOSDeviceInfo iosDeviceInfo = device.DeviceInfo as IIOSDeviceInfo;
                        if (iosDeviceInfo != null)
                        {
                            Syromex.CBS.ProductClient.CommIncreaseDataCollect("TransPlatform", "Has" + iosDeviceInfo.DeviceClassName);
                            System.Console.WriteLine("CollectDevicePlatform iOS...");
                        }
                        break;

                    case MobilePlatformID.Symbian:
                        string manufacturer = device.DeviceInfo.Manufacturer;
                        if (!string.IsNullOrEmpty(manufacturer) && manufacturer.IndexOf("NOKIA", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            Syromex.CBS.ProductClient.CommIncreaseDataCollect("TransPlatform", "HasNokia");
                            System.Console.WriteLine("CollectDevicePlatform Symbian...");
                        }
                        break;
                }
            }
        }
		/// <summary>
		/// Reports the operating system for three platforms, root status for Android only, then
		/// model, brand, carrier when present, screen size and total storage. Card presence can
		/// report both InnerSD and OutsideSD, and NoSD only when both totals are 0 or less.
		/// </summary>
		private void CBSDataCollectDeviceVersion()
		{
            using (var pool = new NSAutoreleasePool())
            {
                MobilePlatformID platform = device.DeviceInfo.OSPlatform;
                switch (platform)
                {
                    case MobilePlatformID.Android:
                        Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("DeviceOsUnique_Android", Utils.ProcessCBSData(device.DeviceInfo.OSPlatform.ToString() + "_" + device.DeviceInfo.OSVersion));
                        if (device.DeviceInfo.HasRoot)
                        {
                            Syromex.CBS.ProductClient.CommIncreaseDataCollect("Root_First", "Root");
                        }
                        else
                        {
                            Syromex.CBS.ProductClient.CommIncreaseDataCollect("Root_First", "UnRoot");
                        }
                        break;

                    case MobilePlatformID.iOS:
                        Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("DeviceOsUnique_iOS", Utils.ProcessCBSData(device.DeviceInfo.OSPlatform.ToString() + "_" + device.DeviceInfo.OSVersion));
                        break;

                    case MobilePlatformID.Symbian:
                        Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("DeviceOsUnique_Symbian", Utils.ProcessCBSData(device.DeviceInfo.OSPlatform.ToString() + "_" + device.DeviceInfo.OSVersion));
                        break;
                }
                string model_upper = Utils.ProcessCBSData(device.DeviceInfo.Manufacturer + " " + device.DeviceInfo.Model);
                Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("DeviceTypeUnique", model_upper.ToUpper());
                Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("DeviceBrand", device.DeviceInfo.Manufacturer.ToUpper());
                if (!string.IsNullOrEmpty(device.DeviceInfo.Carrier))
                {
                    Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("DeviceCarrier", device.DeviceInfo.Carrier.ToUpper());
                }
                Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("DeviceScreenSize", string.Format("{0}*{1}", device.DeviceInfo.ScreenSize.Width, device.DeviceInfo.ScreenSize.Height));
                // The three storage totals are added and formatted by GetFileSizeStr; a total of 0
                // gives an empty string.
                Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("DeviceStorage", GetFileSizeStr(device.StorageInfos.Card.Total + device.StorageInfos.Memory.Total + device.StorageInfos.ExternalCard.Total));
                if (device.StorageInfos.Card.Total > 0)
                {
                    Syromex.CBS.ProductClient.CommIncreaseDataCollect("SDCard", "InnerSD");
                }
                if (device.StorageInfos.ExternalCard.Total > 0)
                {
                    Syromex.CBS.ProductClient.CommIncreaseDataCollect("SDCard", "OutsideSD");
                }
                if (device.StorageInfos.ExternalCard.Total <= 0 && device.StorageInfos.Card.Total <= 0)
                {
                    Syromex.CBS.ProductClient.CommIncreaseDataCollect("SDCard", "NoSD");
                }
                // Integer division gives whole binary gigabytes, rounded down: 31,000,000,000
                // bytes gives 28, which FormatNumbersRegion then buckets with a step of 2.
                Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("SDcardAmount", Utils.FormatNumbersRegion(device.StorageInfos.Card.Total / 1024 / 1024 / 1024, 2));
            }
		}
        /// <summary>
        /// Acts only while a device is set and not connected, so a late error report after a
        /// successful connection does not replace the info page.
        /// </summary>
        private void OnConnectError()
        {
            using (var pool = new NSAutoreleasePool())
            {
                var lDevice = device;
                if (lDevice != null && lDevice.Status != DeviceConnectionStatus.Connected)
                {
                    PhoneTransferTrace.Log("OnDeviceConnectError");
                    Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("ConnectFailDevice", lDevice.DeviceInfo.Manufacturer + "_" + lDevice.DeviceInfo.Model);
                    Syromex.CBS.ProductClient.CustomStringDataCollect("ConnectFailType", "General Error");
                    this.ShowPage(ConnectionPageType.Error);
                }
            }
        }
		#region Device connect Events
		/// <summary>
		/// Loads the device info and waits for it, because the counters and the page shown next
		/// read that info. Nothing more happens if the device went offline while loading.
		/// </summary>
		private void OnConnected(object sender, EventArgs e)
		{
            System.Console.WriteLine("OnConnected, device.DeviceInfo.Load...");
            IAsyncTask task = ((IMobileReadSync)(device.DeviceInfo)).Load(null, null);
            if (task != null)
            {
                task.WaitDone();
            }			
			if(device != null && device.IsOnline)
			{
				CollectDevicePlatform();
				CBSDataCollectDeviceVersion();
				SafeOnConnected(sender, e);
			}
		}
		
		/// <summary>
		/// Refreshes the name and image before showing the info page, then raises DeviceLoaded last
		/// so listeners see a finished slot.
		/// </summary>
		private void SafeOnConnected(object sender, EventArgs e)
		{
            LoadDeviceInfo();
            LoadDeviceImage();
            System.Console.WriteLine("SafeOnConnected will ShowPage {0}...", device.DeviceInfo.DisplayName);
            ShowPage(ConnectionPageType.Info);
            OnDeviceLoaded(e);
		}
		
		/// <summary>
		/// Ignores events from any device other than the current one, for example one already
		/// replaced through the Device setter.
		/// </summary>
		private void OnDisConnected(object sender, EventArgs e)
		{
			System.Console.WriteLine("OnDisConnected...");
			if(device != null && sender == device)
			{
				ShowPage(ConnectionPageType.Error);
				EventHandler lDeviceDisConnectedEvent = DeviceDisConnected;
				if(lDeviceDisConnectedEvent != null)
				{
					lDeviceDisConnectedEvent(this, e);
				}
			}
		}
		
		private void OnBeginConnect(object sender, EventArgs e)
		{
			System.Console.WriteLine("OnBeginConnect...");
			ShowPage(ConnectionPageType.Connecting);
		}
		
		/// <summary>
		/// The static lock is held while InvokeOnMainThread waits, and that wait includes any modal
		/// prompt shown, so end-of-connect handling for both slots runs one at a time.
		/// </summary>
		private void OnEndConnected(object sender, EventArgs e)
		{
			lock(uiLock)
			{
				InvokeOnMainThread(()=>
				{
					SafeOnEndConnected(sender, e);
				});
			}
		}
		
		/// <summary>
		/// Returns early when there is no device, when the device manager reports all devices
		/// closed, or when the device connected, since OnConnected handles that case. Every other
		/// status ends in a prompt, an error page, or both.
		/// </summary>
		private void SafeOnEndConnected(object sender, EventArgs e)
		{
            connectTask = null;
            System.Console.WriteLine("OnEndConnected...");
            IMobileDevice lDevice = device;
            if (lDevice == null || ZALRELIN.DeviceManagement.DeviceManager.IsClosedAlldevice || lDevice.Status == DeviceConnectionStatus.Connected)
            {
                return;
            }
		
			switch(lDevice.Status)
			{
			    // Both branches show a tip that also starts a WaitReady. If the device became
			    // ready while the tip was up, OnDeviceReady has set isReadySuccess and retried the
			    // connection; otherwise the error page follows.
			    case DeviceConnectionStatus.Auth:
                    bool autherror = true;
				    if(lDevice.DeviceInfo.OSPlatform != MobilePlatformID.iOS)
				    {
                        System.Console.WriteLine("SafeOnEndConnected DeviceConnectionStatus.Auth Android");
					    AndroidAuthorTip();
                        autherror = !isReadySuccess;
				    }
				    else
				    {
                        IOSAuthorizeTip();
                        
                        System.Console.WriteLine("SafeOnEndConnected DeviceConnectionStatus.Auth iOS");
                        autherror = !isReadySuccess;
				    }
                    if (autherror)
                        OnConnectError();
				    break;
			    // Same pattern as authorization: the unlock alert waits for readiness, and the
			    // error page is shown only if the device did not become ready.
			    case DeviceConnectionStatus.Password:
				    IOSUnlockTip();
                    System.Console.WriteLine("SafeOnEndConnected DeviceConnectionStatus.Password");
                    bool pwderror = !isReadySuccess;
                    if (pwderror)
                        OnConnectError();
				    break;
			    // The reconnect tip is informational only; the error page is always shown
			    // afterwards.
			    case DeviceConnectionStatus.Sleep:
				    if(transUI.ConnectWindow.AttachedSheet == null)
				    {
                        TransferUIUtil.SharedInstance().DocWindow = transUI.ConnectWindow;
					    currSheetWindow = transUI.AndroidReconnectTipWindow;
                        TransferUIUtil.SharedInstance().ShowModalWindow(transUI.AndroidReconnectTipWindow);
					    currSheetWindow = null;
				    }
                    System.Console.WriteLine("SafeOnEndConnected DeviceConnectionStatus.Sleep");
                    OnConnectError();
				    break;
                case DeviceConnectionStatus.Connecting:
                case DeviceConnectionStatus.Connected:
                case DeviceConnectionStatus.OffLine:
                // Every other status, including an offline device, ends on the error page.
                default:
                    OnConnectError();
                    break;
			}
		}
		#endregion	
		
		#region Android Device Events
		/// <summary>
		/// Retries the connection on the main thread unless the event was cancelled, in which case
		/// the error page is shown.
		/// </summary>
		private void OnDeviceAuthed(object sender, System.ComponentModel.CancelEventArgs e)
		{
			System.Console.WriteLine("OnDeviceAuthed...");
			if(!e.Cancel)
			{	
				BeginInvokeOnMainThread(()=>
				{
					TryConnectDevice();
				});
			}
			else
			{
                OnConnectError();
			}
		}
		
		#endregion Android Device Events
		
		#region iPhone Device Events
		/// <summary>
		/// Callback from WaitReady. Only success does anything: it closes whichever tip is still
		/// shown, marks readiness for SafeOnEndConnected and retries the connection on the main
		/// thread. Other results are ignored.
		/// </summary>
		private void OnDeviceReady(object sender, SyncCompletedEventArgs e)
		{
			waitTask = null;
			if(e.Result == SyncResult.Success)
			{
				BeginInvokeOnMainThread(()=>
				{
					if(currSheetWindow != null)
                    {
						currSheetWindow.Close();
                        currSheetWindow = null;
                    }
                    if (currAlert != null)
                    {
                        // EndSheet together with StopModal makes the pending RunSheetModal call in
                        // the prompt return.
                        NSApplication.SharedApplication.EndSheet(currAlert.Window );
					    NSApplication.SharedApplication.StopModal();
                        currAlert = null;
                    }
                    isReadySuccess = true;
                    TryConnectDevice();
				});
			}
		}
		#endregion	

		
		/// <summary>
		/// Only the displayed name follows info changes; the image is refreshed elsewhere.
		/// </summary>
		private void OnDeviceInfoChanged(object sender, EventArgs e)
		{
			System.Console.WriteLine("SafeOnDeviceInfoChanged...");
			LoadDeviceInfo();
		}
		
		/// <summary>
		/// LoadDevice runs before DeviceChanged is raised, so listeners already see the page that
		/// matches the new device.
		/// </summary>
		private void OnDeviceChanged(EventArgs e)
		{
			LoadDevice();
			EventHandler lDeviceChangedEvent = DeviceChanged;
			if(lDeviceChangedEvent != null)
			{
				lDeviceChangedEvent(this, e);
			}
		}
			
		private void OnDeviceLoaded(EventArgs e)
		{
			System.Console.WriteLine("OnDeviceLoaded...");			
			// Copying the handler to a local first keeps an unsubscribe between the null check and
			// the call from causing a null call; the other raisers do the same.
			EventHandler lDeviceLoadedEvent = DeviceLoaded;
			if(lDeviceLoadedEvent != null)
			{
				lDeviceLoadedEvent(this, e);
			}
		}

        private void OnDeviceStateLoad(EventArgs e)
        {
            EventHandler lDeviceStateLoadedEvent = DeviceStateLoaded;
            if (lDeviceStateLoadedEvent != null)
            {
                lDeviceStateLoadedEvent(this, e);
            }
        }

		private void stContact_CheckedChanged(object sender, EventArgs e)
		{
		}
		
		private void stContact_StatusChanged(object sender, EventArgs e)
		{
		}
		
		private void OnDeviceStatChanged(EventArgs e)
		{
			EventHandler lDeviceStatChangedEvent = DeviceStatChanged;
			if(lDeviceStatChangedEvent != null)
			{
				lDeviceStatChangedEvent(this, e);
			}
		}
		
		private void OnSwitchAnotherDeviceClick(EventArgs e)
		{
			EventHandler lSwitchAnotherDeviceClickEvent = SwitchAnotherDeviceClick;
			if(lSwitchAnotherDeviceClickEvent != null)
			{
				lSwitchAnotherDeviceClickEvent(this, e);
			}
		}
		
		/// <summary>
		/// Shows the connecting page, then retries at once on the calling thread rather than
		/// queueing the attempt.
		/// </summary>
		void btnReConnect_Click(object sender, EventArgs e)
		{
			ShowPage(ConnectionPageType.Connecting);
			TryConnectDevice();
		}
		
        /// <summary>
        /// Maps the page to a MobileState; a page not listed falls back to WelcomePage. currentPage
        /// and currstate change at once on the calling thread, while the UI update is queued and
        /// reads currstate when it runs, so the latest of two quick calls wins.
        /// </summary>
        private void ShowPage(ConnectionPageType page)
		{
			currentPage = page;
            MobileState state = UI.MobileState.WelcomePage;
            switch(page)
            {
			case ConnectionPageType.Welcome:
				System.Console.WriteLine("ShowPage ConnectionPageType.Welcome");
                state = MobileState.WelcomePage;
				break;
			case ConnectionPageType.Connecting:
                System.Console.WriteLine("ShowPage ConnectionPageType.Connecting");
                state = MobileState.ConnectingPage;
				break;
			case ConnectionPageType.Info:
                System.Console.WriteLine("ShowPage ConnectionPageType.Info");
                state = UI.MobileState.Connected;
				break;
			case ConnectionPageType.Error:
                System.Console.WriteLine("ShowPage ConnectionPageType.Error");
                state = UI.MobileState.DisConnected;
				break;
            }
            currstate = state;
            Console.WriteLine(currstate);
            BeginInvokeOnMainThread(()=>
            {
                if (deviceType == DeviceTypes.Destination)
                {
                    if (transUI != null)
                    {
                        transUI.ChangeMobileState(UI.MobileIdentifier.Target, currstate);
                    }
                }
                else
                {
                    if (transUI != null)
                    {
                        transUI.ChangeMobileState(UI.MobileIdentifier.Source, currstate);
                    }
                }
            });
		}
		
		/// <summary>
		/// Canceled the current operation
		/// </summary>
		public void CancelCurTask()
		{			
			// Cancels at the device and on the saved task; either may be null.
			if(device != null)
			{
				device.CancelConnect();
			}
			IAsyncTask task = connectTask;
			if(task != null)
			{
				task.Cancel();
			}
		}
		
		/// <summary>
		/// An empty name is sent when there is no device, which clears the label for that slot.
		/// Nothing is sent while no UI is attached.
		/// </summary>
		private void LoadDeviceInfo()
		{
            string nameTitle = string.Empty;
            if(device != null)
			{
				IDeviceInfo info = device.DeviceInfo;
                nameTitle = string.Format("{0}", info.DisplayName);
                System.Console.WriteLine("LoadDeviceInfo {0}", nameTitle);
			}
			if(transUI != null)
			{
                BeginInvokeOnMainThread(delegate
                {
                    if (deviceType == DeviceTypes.Destination)
                    {
                        transUI.ChangeMobileName(UI.MobileIdentifier.Target, nameTitle);
                    }
                    else
                    {
                        transUI.ChangeMobileName(UI.MobileIdentifier.Source, nameTitle);
                    }
				});
			}
		}


		/// <summary>
		/// The icon URL is mapped to a file in the image cache. A cached file is shown if it
		/// differs from what is on screen. Otherwise the platform default is shown, the URL is
		/// recorded so the same one is not fetched again, and a download starts. With no device or
		/// no icon URL the default image is used.
		/// </summary>
		private void LoadDeviceImage()
		{
			if (device != null && !string.IsNullOrEmpty (device.DeviceInfo.LargeIcon)) {
				//download image
				IDeviceInfo deviceInfo = device.DeviceInfo;
			
				string lImagePath = ZalrelinConfig.AppConfig.WorkingDirectory.GetCachedFileName (
                    			ZalrelinConfig.AppConfig.WorkingDirectory.DeviceImageCachePath, 
					deviceInfo.LargeIcon, true);			

				if (File.Exists (lImagePath)) {
					if (lImagePath.CompareTo (phoneImagePath) != 0) {
						phoneImagePath = lImagePath;
						ChangeMobileImage (phoneImagePath);
					 } 
				} else {
					if (deviceInfo.LargeIcon != phoneImagePath) {
						if (device.DeviceInfo.OSPlatform == MobilePlatformID.Android) {
							ChangeMobileImage (defaultAndroidImage);
						} else {
							ChangeMobileImage (defaultPhoneImage);
						}
                        phoneImagePath = deviceInfo.LargeIcon;
						AsyncLoadImage (phoneImagePath);
					}				
				}			
			} else {
                LoadDefaultDeviceImage();				
			}
		}

        /// <summary>
        /// Picks the Android image for Android and the general phone image for all other platforms,
        /// including unknown ones. Does nothing without a device.
        /// </summary>
        private void LoadDefaultDeviceImage()
        {
            if (device == null)
                return;
            if (device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
            {
                phoneImagePath = defaultAndroidImage;
            }
            else
            {
                phoneImagePath = defaultPhoneImage;
            }
            ChangeMobileImage(phoneImagePath);
        }

        /// <summary>
        /// Safe to call from any thread, since the actual change is queued to the main thread.
        /// </summary>
        void ChangeMobileImage (string imagePath)
        {
            System.Console.WriteLine("Will ChangeMobileImage onMainthread for imagePath {0}...", imagePath);
            lock (this) {
                // The icon is set later on the main thread; the caller does not wait. A bad image
                // file is ignored and the old icon stays.
                BeginInvokeOnMainThread (delegate
                {
                    try
                    {
                        System.Console.WriteLine("ChangeMobileImage imagePath {0}...", imagePath);
                        NSImage lImage = new NSImage(imagePath);
                        if (deviceType == DeviceTypes.Destination)
                        {
                            transUI.ChangeMobileIcon(UI.MobileIdentifier.Target, lImage);
                        }
                        else
                        {
                            transUI.ChangeMobileIcon(UI.MobileIdentifier.Source, lImage);
                        }
                    }
                    catch(Exception )
                    {

                    }
                    finally
                    {

                    }
                });
            }
        }
        /// <summary>
        /// Downloads on a thread-pool thread so the caller, often the main thread, is not blocked
        /// by the network.
        /// </summary>
        void AsyncLoadImage(string imageURL)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(DoLoadImage), imageURL);
        }

        /// <summary>
        /// Tries the icon URL and, if that yields nothing, a fallback built from the drivers
        /// database host and the model without spaces; a model of "Galaxy S5" asks for
        /// DeviceImages/GalaxyS5.png. The data is saved in the cache under the URL that worked.
        /// </summary>
        void DoLoadImage(object URLobj)
        {
            using(var pool = new NSAutoreleasePool()) 
            {
                string url = URLobj as string;
                string iconUrl = url;
                var lDevice = device;
                NSUrl imageUrl = new NSUrl(url);
                NSData imageData = NSData.FromUrl(imageUrl);

                //if failed, retry Model image
                if (imageData == null && lDevice != null && !string.IsNullOrEmpty(lDevice.DeviceInfo.Model))
                {
                    Uri uri = new Uri(ZalrelinConfig.AppConfig.Drivers.DriversDBUrl);
                    url = string.Format("http://{0}/DeviceImages/{1}.png",
                                                       uri.Host,
                                                       lDevice.DeviceInfo.Model.Replace(" ", string.Empty));
                    imageUrl = new NSUrl(url);
                    imageData = NSData.FromUrl(imageUrl);

                }
                if (imageData != null && imageData.Length > 0)
                {
                    NSError err = null;
                    string lImagePath = ZalrelinConfig.AppConfig.WorkingDirectory.GetCachedFileName(
                                ZalrelinConfig.AppConfig.WorkingDirectory.DeviceImageCachePath,
                                url, true);
                    imageData.Save(lImagePath, false, out err);
                    // Shows the image only if the same device is still assigned and its icon URL
                    // is unchanged, so a late download for a replaced device does not overwrite
                    // the slot.
                    if (lDevice != null && lDevice == device && lDevice.DeviceInfo.LargeIcon == iconUrl)
                    {
                        phoneImagePath = lImagePath;
                        ChangeMobileImage(phoneImagePath);
                    }
                }
                else
                {
                    Console.WriteLine(string.Format("Download image URL:{0} failed...", url));
                    PhoneTransferTrace.Log(string.Format("Download image URL:{0} failed...", url));
                }
            }
        }

        /// <summary>
        /// True from the start of a backup encryption check until LoadContactCalendarSMS has
        /// finished loading contacts and SMS.
        /// </summary>
        bool isChecking;

        #endregion
		
		#region some confirm and wait dialogs
		
		/// <summary>
		/// Cancels any earlier wait, starts a new one with OnDeviceReady as its callback, and shows
		/// the authorize tip window. When another sheet is already attached, no tip appears but the
		/// wait still runs.
		/// </summary>
		void AndroidAuthorTip()
		{			
            isReadySuccess = false;
            if (waitTask != null)
            {
                waitTask.Cancel();
                waitTask = null;
            }
            waitTask = device.WaitReady(WaitReadyState.Tip, OnDeviceReady, null);
            if (transUI.ConnectWindow.AttachedSheet == null)
            {
                TransferUIUtil.SharedInstance().DocWindow = transUI.ConnectWindow;
                currSheetWindow = transUI.AndroidAuthorizeTipWindow;
                TransferUIUtil.SharedInstance().ShowModalWindow(transUI.AndroidAuthorizeTipWindow);
                currSheetWindow = null;
            }
		}
		
		/// <summary>
		/// Same order as the Android tip, but the prompt is an alert sheet naming the device;
		/// currAlert holds it while RunSheetModal runs so OnDeviceReady can end it.
		/// </summary>
		void IOSAuthorizeTip()
		{			
            isReadySuccess = false;
            if (waitTask != null)
            {
                waitTask.Cancel();
                waitTask = null;
            }
            waitTask = device.WaitReady(WaitReadyState.AuthTip, OnDeviceReady, null);
            if (transUI.ConnectWindow.AttachedSheet == null)
			{
				currAlert = transUI.CommonAlertWithString(TransferAlertID.ConnectAuthorizeTip, device.DeviceInfo.DisplayName);
                currAlert.RunSheetModal(transUI.ConnectWindow);
                currAlert = null;
			}
		}
		
		/// <summary>
		/// Same as the iOS authorize tip, with the unlock message, waiting for the Tip state.
		/// </summary>
		void IOSUnlockTip()
		{			
            isReadySuccess = false;
            if (waitTask != null)
            {
                waitTask.Cancel();
                waitTask = null;
            }
            waitTask = device.WaitReady(WaitReadyState.Tip, OnDeviceReady, null);
            if (transUI.ConnectWindow.AttachedSheet == null)
			{
				currAlert = transUI.CommonAlertWithString(TransferAlertID.ConnectUnlockTip, device.DeviceInfo.DisplayName);
                currAlert.RunSheetModal(transUI.ConnectWindow);
                currAlert = null;
			}
		}
		#endregion
        #region SwitchAnotherDevice
        /// <summary>
        /// Hands out devices in turn, skipping the two given. First it picks the first known device
        /// whose id has never been handed out. Failing that, it takes the oldest used id still
        /// present, moves it to the end, and drops ids of devices that are gone. For example, with
        /// A, B and C known and A skipped, calls yield B, then C, then B again.
        /// </summary>
        public void SwitchToAnotherDevice(ZALRELIN.Device.IMobileDevice skipDevice1, ZALRELIN.Device.IMobileDevice skipDevice2)
        {
            if (usedDeviceIds == null)
            {
                usedDeviceIds = new List<string>();
            }
            var devices = ZALRELIN.DeviceManagement.DeviceManager.Devices.ToArray();
            // This local device hides the field; the assignment below goes through the Device
            // property, so handlers and connection start as usual.
            foreach (var device in devices)
            {
                var deviceId = device.DeviceInfo.Id;
                if (device != skipDevice1 && device != skipDevice2 && !usedDeviceIds.Contains(deviceId))
                {
                    Device = device;
                    usedDeviceIds.Add(deviceId);
                    return;
                }
            }

            // When every device has been handed out, the search goes through used ids from oldest
            // to newest. If none is found, Device is left unchanged.
            var ids = usedDeviceIds.ToArray();
            foreach (var id in ids)
            {
                var device = FindDevice(id, devices);
                if (device != null)
                {
                    if (device != skipDevice1 && device != skipDevice2)
                    {
                        Device = device;
                        usedDeviceIds.Remove(id);
                        usedDeviceIds.Add(id);
                        return;
                    }
                }
                else
                {
                    usedDeviceIds.Remove(id);
                }
            }
        }

        /// <summary>
        /// Compares ids with string.Equals, which is ordinal and case-sensitive; returns null when
        /// no device has the id.
        /// </summary>
        private static ZALRELIN.Device.IMobileDevice FindDevice(string id, ZALRELIN.Device.IMobileDevice[] devices)
        {
            foreach (var device in devices)
            {
                var lId = device.DeviceInfo.Id;
                if (string.Equals(lId, id))
                {
                    return device;
                }
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Binary units with whole numbers rounded down: 1536 gives "1KB" and 5,000,000,000 gives
        /// "4GB". Zero or negative sizes, and sizes of 1024 GB or more, give an empty string.
        /// </summary>
        private string GetFileSizeStr(long fileSize)
        {
            string rslt = string.Empty;
            if (fileSize > 0 && fileSize < 1*1024)
            {
                rslt = string.Format("{0}B", fileSize);
            }
            else if (fileSize >= 1*1024 && fileSize < 1*1024*1024)
            {
                rslt = string.Format("{0}KB", fileSize/(1*1024));
            }
            else if (fileSize >= 1*1024*1024 && fileSize < 1*1024*1024*1024)
            {
                rslt = string.Format("{0}MB", fileSize/(1*1024*1024));
            }
            else if (fileSize >= 1*1024*1024*1024 && fileSize < 1024L*1024*1024*1024)
            {
                rslt = string.Format("{0}GB", fileSize/(1*1024*1024*1024));
            }
            return rslt;
        }
	}
}
