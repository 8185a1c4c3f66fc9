/*
 * Runs the restore screen. It lists restore sources, which are backup archives of several formats
 * or iTunes music playlists, lets the user pick one, and shows per-category statistics (contacts,
 * SMS, call logs, apps, photos, music, video) comparing that source with the destination device.
 * Backup and playlist lists are fetched on thread-pool threads through delegate BeginInvoke, and
 * results reach the UI through BeginInvokeOnMainThread. Each list entry carries a
 * "kRestoreDataItemID" string equal to its position in allRestoreListItems, and selection,
 * deletion and playlist checking all turn that string back into an index. ActionWorkModeChange
 * calls InitStatControls, which creates the seven statistics items that the statistics methods
 * dereference, and selections also feed usage counters sent through a data-collection client.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;
using ZALRELIN.Device;

using ZALRELIN.Configuration;
using ZALRELIN.Common;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Backup.Archive;
using ZALRELIN.Device.iTunesBackupDevice;
using ZALRELIN.Device.BlackBerryBackupDevice;
using ZALRELIN.Device.BlackBerryBackupDevice.Archive;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MobileTrans.UI;

namespace MobileTrans
{
	/// <summary>
	/// Implements IConnectControl for restore mode. Device is the source picked in the restore
	/// list, and OppositeDevice is the destination the statistics are compared against.
	/// </summary>
	public class RestoreControl:NSObject
	,IConnectControl
	{
		/// <summary>
		/// The backup chosen in the list. It is updated only when a RestoreListItem is selected,
		/// cleared by restoreModeChanged, and read for encryption checks and restore-model
		/// analytics.
		/// </summary>
		private IBackupFileInfo backupFileInfo;
		/// <summary>
		/// Filled by GetiTunesPlayList on a worker thread and read afterwards by ConstructPlayList
		/// in the completion callback.
		/// </summary>
		private MusicDevice musicDevice;
		/// <summary>
		/// Hand-off buffer that the worker in AsyncGetFiles writes, GetFilesCallBack reads, and
		/// GetFilesCallBack then sets back to null.
		/// </summary>
		private IBackupFileInfo[] backupFiles;
		public Transface transUI;

		private ContactStatisticsItem stContact;
		private SmsStatisticsItem stSMS;
		private CalllogStatisticsItem stCallLog;
		private AppStatisticsItem stApp;
		private PhotoStatisticsItem stPhoto;
		private MusicStatisticsItem stMusic;
		private VideoStatisticsItem stVideo;

		private List<IMobileDevice> loadedDevice = new List<IMobileDevice>();
		private List<TransferStatisticsItem> allTransFerItems = new List<TransferStatisticsItem>();
		/// <summary>
		/// Entries shown in the restore list. An entry's position here equals the
		/// kRestoreDataItemID sent to the UI, so every rebuild numbers IDs again from 0.
		/// </summary>
		private List<IListItem> allRestoreListItems = new List<IListItem>();
		/// <summary>
		/// Maps each song to whether it is selected for iTunes music restore. The current instance
		/// is passed to BackupDiretoryManager.SetTransferMusics, and it is passed again whenever
		/// ResetMusicState replaces it.
		/// </summary>
		private Dictionary<MusicDetail, bool> itunesMusics = new Dictionary<MusicDetail, bool>();

		public RestoreControl ()
		{
			InitialBackupTypeMenu();
			try 
			{
			}
			catch(Exception ex)
			{
				string s = ex.Message;
			}
		}

		private ConnectionPageType currentPage = ConnectionPageType.Info;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ConnectionPageType CurrentPage
		{
			get{ return currentPage;}
			set{ currentPage = value;}
		}
		private string title;
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Title
		{
			get{
				return title;
			}
			set{
				title = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ConnectHint { get; set; }


		private IMobileDevice seDevice;
		public IMobileDevice SeDevice
		{
			get{return seDevice;}
			set{seDevice = value;}
		}

		private IMobileDevice device;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IMobileDevice Device
		{
			get 
			{ 
				return device; 
			}
			set
			{
				// Unhooks the previous device first so its Connected and DisConnected events stop
				// reaching this control. Without this, a replaced device would still raise
				// DeviceLoaded and DeviceDisConnected here.
				if(device != null)
				{
					device.Connected -= new EventHandler(device_Connected);
					device.DisConnected -= new EventHandler(device_DisConnected);
				}
				device = value; 
				if(device != null)
				{
					device.Connected += new EventHandler(device_Connected);
					device.DisConnected += new EventHandler(device_DisConnected);
				}
				// DeviceChanged fires on every assignment, including null and reassigning the same
				// device.
				OnDeviceChange(EventArgs.Empty);
			}
		}
		
		// recover device
		private IMobileDevice oppositeDevice;
		/// <summary>
		/// Destination device. LoadStatisticsInfo and LoadPlistInfo receive it as destDevice, and
		/// restore analytics stop early when it is null.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IMobileDevice OppositeDevice
		{
			get{return oppositeDevice;}
			set{ oppositeDevice = value;}
		}
		
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool StatLoaded
		{
			get
			{
				// True only when all seven categories report IsLoaded; it reads every statistics
				// item, so InitStatControls has to have run first.
				return  stContact.IsLoaded &&
				        stSMS.IsLoaded &&
				        stCallLog.IsLoaded &&
				        stApp.IsLoaded &&
				        stPhoto.IsLoaded &&
				        stMusic.IsLoaded &&
				        stVideo.IsLoaded;
			}
		}
		
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HaveCopy
		{
			get
			{
				// True when at least one category is both copyable and checked by the user. Unlike
				// CanCopyContacts, this tests CanCopy rather than Enabled.
				bool copy = stContact.CanCopy  && stContact.SaveChecked;
				copy |= stSMS.CanCopy && stSMS.SaveChecked;
				copy |= stCallLog.CanCopy && stCallLog.SaveChecked;
				copy |= stApp.CanCopy && stApp.SaveChecked;
				copy |= stPhoto.CanCopy && stPhoto.SaveChecked;
				copy |= stMusic.CanCopy && stMusic.SaveChecked;
				copy |= stVideo.CanCopy && stVideo.SaveChecked;
				return copy;
			}
		}
		
	
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CanCopyContacts
		{
			get
			{
				return stContact.Enabled && stContact.SaveChecked;
			}
		}
		
		
		public event EventHandler DeviceChanged;
		public event EventHandler DeviceLoaded;
		public event EventHandler DeviceDisConnected;
		
		public event EventHandler DeviceStatChanged;
		public event EventHandler SwitchAnotherDeviceClick;
		public event EventHandler<ChangeDeviceEventArgs> ChangeDeviceEvent;
		
		public event EventHandler DeviceStateLoaded;
		
		private BackupFileType fileType ;
		public BackupFileType FileType
		{
			get{ return fileType;}
			set{ fileType = value;}
		}
		
		public bool IsEncryption
		{
			get
			{
				// With no backup selected, for example right after a file-type switch, this
				// reports not encrypted.
				if(backupFileInfo ==null)
				{
					return false;
				}
				return	backupFileInfo.IsEncryption;
			}
		}
		
		private void device_DisConnected(object sender, EventArgs e)
		{
			OnDisconnected(sender, e);
		}
		
		private void OnDisconnected(object sender, EventArgs e)
		{
			// The delegate is copied to a local so that an unsubscribe between the null check and
			// the call cannot turn it null; the other On* raisers use the same pattern. The
			// original sender is replaced by this control.
			var ed = this.DeviceDisConnected;
			if(ed == null)
				return;
			
			ed(this, e);
		}
		
		private void device_Connected(object sender, EventArgs e)
		{
			// A device's Connected event is surfaced as DeviceLoaded; ConstructPlayList also calls
			// this handler directly.
			OnConnected(sender, e);
		}
		
		private void OnConnected(Object sender, EventArgs e)
		{
			var ed = this.DeviceLoaded;
			if(ed == null)
				return;
			
			ed(this, e);
		}
		
		#region interface
		public void SwitchToAnotherDevice(IMobileDevice skipDevice1, IMobileDevice skipDevice2)
		{
		}
		
		public void CBSDataCollectTransInfo(TransMode currentMode)
		{
			// Counters are sent only when a source device is set. Counts pass through
			// Utils.FormatNumbersRegion with 10, or 100 for music and contacts, and music and
			// video counts are sent only when the device reports storage.
			if(device != null)
			{
				Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("AppCount", Utils.FormatNumbersRegion(stApp.TotalCount, 10));
				if(device.IsStorageExists)
				{
					Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("MusicCount", Utils.FormatNumbersRegion(stMusic.TotalCount, 100));
					Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("VideoCount", Utils.FormatNumbersRegion(stVideo.TotalCount, 10));
				}
				Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("PhotoCount", Utils.FormatNumbersRegion(stPhoto.TotalCount, 10));
				Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("ContactCount", Utils.FormatNumbersRegion(stContact.TotalCount, 100));
				Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("SMSCount", Utils.FormatNumbersRegion(stSMS.TotalCount, 10));
				Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("CalllogCount", Utils.FormatNumbersRegion(stCallLog.TotalCount, 10));
				
				// Each category becomes a status digit plus a label, and the seven are joined with
				// underscores. For example, contacts checked, SMS enabled but unchecked and the
				// rest disabled gives "2Constact_1SMS_0CallLog_0App_0Photo_0Music_0Video".
				string contact = CBSDataCollectCheckStatue("Constact", stContact);
				string sms = CBSDataCollectCheckStatue("SMS", stSMS);
				string calllog = CBSDataCollectCheckStatue("CallLog", stCallLog);
				string app = CBSDataCollectCheckStatue("App", stApp);
				string photo = CBSDataCollectCheckStatue("Photo", stPhoto);
				string music = CBSDataCollectCheckStatue("Music", stMusic);
				string video = CBSDataCollectCheckStatue("Video", stVideo);
				
				string  content = string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}", contact,  sms, calllog, app, photo, music, video);
				switch(currentMode)
				{
				case TransMode.TransferMode:
				{
					Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("CheckContent", content);
				}
					break;
				case TransMode.Backup:
				{
					Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("BackupSelectContent", content);
					Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("BackupPhoneModel", string.Format("{0}__{1}", device.DeviceInfo.Manufacturer, device.DeviceInfo.Model));
				}
					break;
				case TransMode.Restore:
				{
					Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("RestoreSelectContent", content);
					string model =  string.Empty;
					// Restore events are sent in order, and the method returns as soon as a needed
					// value is missing. No selected backup skips both model events, and no
					// destination device skips only the paired-phones event.
					if(null == backupFileInfo)
					{
						return;
					}
					// For BlackBerry backups, the backup's Name takes the model's place in both
					// restore-model events.
					if(fileType == BackupFileType.BlackBerry)
					{
						model = backupFileInfo.Name;
					}
					else
					{
						model = device.DeviceInfo.Model;
					}
					Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("RestorePhoneModel", string.Format("{0}__{1}", device.DeviceInfo.Manufacturer, model));
					if(null == oppositeDevice)
					{
						return;
					}
					string phoneModels = string.Empty;
					if(fileType == BackupFileType.BlackBerry)
					{
						phoneModels = string.Format("{0}__{1}__{2}__{3}", device.DeviceInfo.Manufacturer, model, oppositeDevice.DeviceInfo.Manufacturer, oppositeDevice.DeviceInfo.Model);
					}
					else
					{
						// Produces "SourceMaker__SourceModel__DestMaker__DestModel" with double
						// underscores between the four parts.
						phoneModels = string.Format("{0}__{1}__{2}__{3}", device.DeviceInfo.Manufacturer, device.DeviceInfo.Model, oppositeDevice.DeviceInfo.Manufacturer, oppositeDevice.DeviceInfo.Model);
					}
					Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("BackupPhone_RestorePhone", phoneModels);
				}
					break;
				default:
				{
				}
					break;
				}
			}
		}
		
		private string CBSDataCollectCheckStatue(string name, TransferStatisticsItem item)
		{
			// The digit is "2" when enabled and checked, "1" when enabled only, and "0" when
			// disabled, and it is placed before the name.
			return string.Format("{0}{1}", item.Enabled?(item.SaveChecked?"2":"1"):"0", name);
		}
		
		
		public  TransferParam GetTransferParam()
		{
			TransferParam param = new TransferParam();
			bool empty = false;
			// && binds tighter than ?:, so each flag is just Enabled && SaveChecked. A category
			// that is checked but disabled (unsupported, not yet loaded or empty) is not
			// transferred.
			param.ContactNeedTransfer = stContact.Enabled && stContact.SaveChecked ? true : empty;
			param.SMSNeedTransfer = stSMS.Enabled && stSMS.SaveChecked ? true : empty;
			param.CallLogNeedTransfer = stCallLog.Enabled && stCallLog.SaveChecked ? true : empty;
			param.AppNeedTransfer = stApp.Enabled && stApp.SaveChecked ? true : empty;
			param.PhotoNeedTransfer = stPhoto.Enabled && stPhoto.SaveChecked ? true : empty;
			param.MusicNeedTransfer = stMusic.Enabled && stMusic.SaveChecked ? true : empty;
			param.VideoNeedTransfer = stVideo.Enabled && stVideo.SaveChecked ? true : empty;
			
			return param;
		}

		
		public void DeviceChange(bool add, TransMode entry, IMobileDevice device )
		{
			
		}
		
		public  void SetDefaultViewStatus(bool showPC)
		{
			
		}

		#endregion
		
		/// <summary>
		/// Creates fresh statistics items on every call, since ActionWorkModeChange calls it each
		/// time restore mode is entered. It binds one itemLoaded handler per category and lists the
		/// items in allTransFerItems in display order.
		/// </summary>
		private void InitStatControls()
		{
			// Make the statistics item list
			stContact = new ContactStatisticsItem();
			stSMS = new SmsStatisticsItem();
			stCallLog = new CalllogStatisticsItem();
			stApp = new AppStatisticsItem();
			stPhoto = new PhotoStatisticsItem();
			stMusic = new MusicStatisticsItem();
			stVideo = new VideoStatisticsItem();
			allTransFerItems.Clear();
			allTransFerItems.Add(stContact);
			allTransFerItems.Add(stSMS);
			allTransFerItems.Add(stCallLog);
			allTransFerItems.Add(stApp);
			allTransFerItems.Add(stPhoto);
			allTransFerItems.Add(stMusic);
			allTransFerItems.Add(stVideo);
			
			// bind event handler
			stContact.itemLoaded += delegate(object sender, EventArgs e) {
				// Moves to the main thread so the transUI calls run there whichever thread raised
				// itemLoaded. Nothing is updated while transUI is null.
				this.BeginInvokeOnMainThread( delegate {
				
				if(transUI!=null)
				{
					bool check = stContact.SourceState == UpdateState.Loaded && stContact.DestState == UpdateState.Loaded;
					// Sets both the item's Enabled and the local. An unsupported category is
					// always disabled; otherwise it is enabled only when source and destination
					// are both loaded and TotalCount > 0. For example, both loaded with 0 contacts
					// gives disabled, so the row shows unchecked even if SaveChecked is true.
					bool enabled = stContact.Enabled = stContact.NotSupport ? false : check && stContact.TotalCount > 0 ;
					transUI.SetContentItemCount(TransferContent.TransferContactContent, stContact.TotalCount);
					// NotSupport shows the NonSupport state; every other outcome shows Normal
					// together with the computed enabled flag.
					if(stContact.NotSupport)
					{
						transUI.SetContentState(TransferContent.TransferContactContent, TransferContentState.NonSupport);
					}
					else if(stContact.IsLoaded)
					{
						transUI.SetContentState(TransferContent.TransferContactContent, TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferContactContent, enabled);
					}
					else
					{
						transUI.SetContentState(TransferContent.TransferContactContent, TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferContactContent, enabled);
					}
					transUI.SetContentChecked(TransferContent.TransferContactContent, enabled && stContact.SaveChecked);
					// Every category's handler checks StatLoaded, so DeviceStateLoaded is raised
					// by whichever item finishes last. It is raised again on any later load that
					// leaves all seven loaded.
					if(StatLoaded)
					{
						OnDeviceStateLoad(EventArgs.Empty);
					}
				}
					
				});
			};

			// Same rules as the contacts handler, applied to the SMS row.
			stSMS.itemLoaded += delegate(object sender, EventArgs e) {
				this.BeginInvokeOnMainThread( delegate {
				
				if(transUI!=null)
				{
					bool check = stSMS.SourceState == UpdateState.Loaded && stSMS.DestState == UpdateState.Loaded;
					bool enabled = stSMS.Enabled = stSMS.NotSupport ? false : check && stSMS.TotalCount > 0 ;
					transUI.SetContentItemCount(TransferContent.TransferSmsContent, stSMS.TotalCount);
					if(stSMS.NotSupport)
					{
						transUI.SetContentState(TransferContent.TransferSmsContent,  TransferContentState.NonSupport);
					}
					else if(stSMS.IsLoaded)
					{
						transUI.SetContentState(TransferContent.TransferSmsContent, TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferSmsContent, enabled);
					}
					else
					{
						transUI.SetContentState(TransferContent.TransferSmsContent,TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferSmsContent, enabled);
					}
					transUI.SetContentChecked(TransferContent.TransferSmsContent, enabled && stSMS.SaveChecked);
					if(StatLoaded)
					{
						OnDeviceStateLoad(EventArgs.Empty);
					}
				}
					
				});

			};

			// Same rules as the contacts handler, applied to the call-log row.
			stCallLog.itemLoaded += delegate(object sender, EventArgs e) {
				this.BeginInvokeOnMainThread( delegate {
				
				if(transUI!=null)
				{
					bool check = stCallLog.SourceState == UpdateState.Loaded && stCallLog.DestState == UpdateState.Loaded;
					bool enabled = stCallLog.Enabled = stCallLog.NotSupport ? false : check && stCallLog.TotalCount > 0;
					transUI.SetContentItemCount(TransferContent.TransferCallLogContent, stCallLog.TotalCount);
					if(stCallLog.NotSupport)
					{
						transUI.SetContentState(TransferContent.TransferCallLogContent,  TransferContentState.NonSupport);
					}
					else if(stCallLog.IsLoaded)
					{
						transUI.SetContentState(TransferContent.TransferCallLogContent, TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferCallLogContent, enabled);
					}
					else
					{
						transUI.SetContentState(TransferContent.TransferCallLogContent, TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferCallLogContent, enabled);
					}
					transUI.SetContentChecked(TransferContent.TransferCallLogContent, enabled && stCallLog.SaveChecked);
					if(StatLoaded)
					{
						OnDeviceStateLoad(EventArgs.Empty);
					}
				}
					
				});

			};

			// Same rules as the contacts handler, applied to the app row.
			stApp.itemLoaded += delegate(object sender, EventArgs e) {
				this.BeginInvokeOnMainThread( delegate {
				
				if(transUI!=null)
				{
					bool check = stApp.SourceState == UpdateState.Loaded && stApp.DestState == UpdateState.Loaded;
					bool enabled = stApp.Enabled = stApp.NotSupport? false : check && stApp.TotalCount > 0;
					transUI.SetContentItemCount(TransferContent.TransferAppContent, stApp.TotalCount);
					if(stApp.NotSupport)
					{
						transUI.SetContentState(TransferContent.TransferAppContent,  TransferContentState.NonSupport);
					}
					else if(stApp.IsLoaded)
					{
						transUI.SetContentState(TransferContent.TransferAppContent,  TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferAppContent, enabled);
					}
					else
					{
						transUI.SetContentState(TransferContent.TransferAppContent, TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferAppContent, enabled);
					}
					transUI.SetContentChecked(TransferContent.TransferAppContent, enabled && stApp.SaveChecked);
					if(StatLoaded)
					{
						OnDeviceStateLoad(EventArgs.Empty);
					}
				}
					
				});

			};
			
			// Same rules as the contacts handler, applied to the picture row.
			stPhoto.itemLoaded += delegate(object sender, EventArgs e) {
				this.BeginInvokeOnMainThread( delegate {
				
				if(transUI!=null)
				{
					bool check = stPhoto.SourceState == UpdateState.Loaded && stPhoto.DestState == UpdateState.Loaded;
					bool enabled = stPhoto.Enabled = stPhoto.NotSupport ? false : check && stPhoto.TotalCount > 0;
					transUI.SetContentItemCount(TransferContent.TransferPictureContent, stPhoto.TotalCount);
					if(stPhoto.NotSupport)
					{
						transUI.SetContentState(TransferContent.TransferPictureContent, TransferContentState.NonSupport);
					}
					else if(stPhoto.IsLoaded)
					{
						transUI.SetContentState(TransferContent.TransferPictureContent, TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferPictureContent, enabled);
					}
					else
					{
						transUI.SetContentState(TransferContent.TransferPictureContent, TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferPictureContent, enabled);
					}
					transUI.SetContentChecked(TransferContent.TransferPictureContent, enabled && stPhoto.SaveChecked);
					if(StatLoaded)
					{
						OnDeviceStateLoad(EventArgs.Empty);
					}
				}
					
				});

			};

			// Same rules as the contacts handler, applied to the music row;
			// PlayListItemCheckEvent's music reloads also end here.
			stMusic.itemLoaded += delegate(object sender, EventArgs e) {
				this.BeginInvokeOnMainThread( delegate {
				
				if(transUI!=null)
				{
					bool check = stMusic.SourceState == UpdateState.Loaded && stMusic.DestState == UpdateState.Loaded;
					bool enabled = stMusic.Enabled = stMusic.NotSupport ? false: check && stMusic.TotalCount > 0;
					transUI.SetContentItemCount(TransferContent.TransferMusicContent, stMusic.TotalCount);
					if(stMusic.NotSupport)
					{
						transUI.SetContentState(TransferContent.TransferMusicContent,  TransferContentState.NonSupport);
					}
					else if(stMusic.IsLoaded)
					{
						transUI.SetContentState(TransferContent.TransferMusicContent, TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferMusicContent, enabled);
					}
					else
					{
						transUI.SetContentState(TransferContent.TransferMusicContent,  TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferMusicContent, enabled);
					}
					transUI.SetContentChecked(TransferContent.TransferMusicContent, enabled && stMusic.SaveChecked);
					if(StatLoaded)
					{
						OnDeviceStateLoad(EventArgs.Empty);
					}
				}
					
				});

			};
			
			// Same rules as the contacts handler, applied to the video row.
			stVideo.itemLoaded += delegate(object sender, EventArgs e) {
				this.BeginInvokeOnMainThread(delegate {

				if(transUI!=null)
				{
					bool check = stVideo.SourceState == UpdateState.Loaded && stVideo.DestState == UpdateState.Loaded;
					bool enabled = stVideo.Enabled = stVideo.NotSupport ? false : check && stVideo.TotalCount > 0;
					transUI.SetContentItemCount(TransferContent.TransferVideoContent, stVideo.TotalCount);
					if(stVideo.NotSupport)
					{
						transUI.SetContentState(TransferContent.TransferVideoContent,  TransferContentState.NonSupport);
					}
					else if(stVideo.IsLoaded)
					{
						transUI.SetContentState(TransferContent.TransferVideoContent, TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferVideoContent, enabled);
					}
					else
					{
						transUI.SetContentState(TransferContent.TransferVideoContent, TransferContentState.Normal);
						transUI.SetContentEnable(TransferContent.TransferVideoContent, enabled);
					}
					transUI.SetContentChecked(TransferContent.TransferVideoContent, enabled && stVideo.SaveChecked);
					if(StatLoaded)
					{
						OnDeviceStateLoad(EventArgs.Empty);
					}
				}

				});
			};
		}
		
		/// <summary>
		/// Reloads only the music statistic; PlayListItemCheckEvent uses it after the song
		/// selection changes. A null destination, or a source that is missing or offline, resets
		/// every category instead.
		/// </summary>
		public  void LoadPlistInfo( IMobileDevice destDevice, bool forceReload )
		{
			using(NSAutoreleasePool pool =new NSAutoreleasePool()){
			if( destDevice == null )
			{
				Console.WriteLine("destDevice == null");
				ResetStatisticsInfo();
				return;
			}
			
			// The source is captured before posting, so the queued block uses the device that was
			// current at call time even if Device changes before it runs.
			IMobileDevice sourceDevice = device;
			if(sourceDevice != null && sourceDevice.IsOnline)
			{
				Console.WriteLine("start BeginInvokeOnMainThread");
				this.BeginInvokeOnMainThread(delegate()
				{
					// Shows the Loading state before LoadStat, so the row shows progress until its
					// itemLoaded handler sets the final state.
					transUI.SetContentState ( TransferContent.TransferMusicContent, TransferContentState.Loading);
					stMusic.LoadStat( sourceDevice, destDevice, forceReload );
				});
			}
			else
			{
				Console.WriteLine("LoadStatisticsInfo ResetStatisticsInfo");
				ResetStatisticsInfo();
			}
			}
		}
		
		public  void LoadStatisticsInfo(  IMobileDevice destDevice, bool forceReload )
		{
			Console.WriteLine("start LoadStatisticsInfo");
			// An offline source gets one Connect attempt. IsOnline is checked again below, and if
			// the source is still offline all statistics are reset rather than loaded.
			if (null != device)
			{
				if(!device.IsOnline)
				{
                    Console.WriteLine("start LoadStatisticsInfo retry Connect");
					device.Connect();
				}
			}
			Console.WriteLine("start LoadStatisticsInfo  2");
			using(NSAutoreleasePool pool =new NSAutoreleasePool())
			{
			if( destDevice == null )
			{
				Console.WriteLine("destDevice == null");
				ResetStatisticsInfo();
				return;
			}
			IMobileDevice sourceDevice = device;
			if(sourceDevice != null && sourceDevice.IsOnline)
			{
				// All seven loads start from one main-thread block, and each row is switched to
				// Loading just before its LoadStat.
				this.BeginInvokeOnMainThread(delegate() {
					transUI.SetContentState(TransferContent.TransferContactContent, TransferContentState.Loading);
					stContact.LoadStat( sourceDevice, destDevice, forceReload );
					transUI.SetContentState(TransferContent.TransferSmsContent, TransferContentState.Loading);
					stSMS.LoadStat( sourceDevice, destDevice, forceReload );
					transUI.SetContentState(TransferContent.TransferCallLogContent,  TransferContentState.Loading);
					stCallLog.LoadStat( sourceDevice, destDevice, forceReload );
					transUI.SetContentState(TransferContent.TransferAppContent, TransferContentState.Loading);
					stApp.LoadStat( sourceDevice, destDevice, forceReload );
					transUI.SetContentState(TransferContent.TransferPictureContent,  TransferContentState.Loading);
					stPhoto.LoadStat( sourceDevice, destDevice, forceReload );
					transUI.SetContentState ( TransferContent.TransferMusicContent, TransferContentState.Loading);
					stMusic.LoadStat( sourceDevice, destDevice, forceReload );
					transUI.SetContentState ( TransferContent.TransferVideoContent, TransferContentState.Loading);
					stVideo.LoadStat( sourceDevice, destDevice, forceReload );
				});
			}
			else
			{
				Console.WriteLine("LoadStatisticsInfo ResetStatisticsInfo");
				ResetStatisticsInfo();
			}
			}
		}
		
		/// <summary>
		/// The items are reset at once on the calling thread, but the UI states are cleared on the
		/// main thread, so that change lands after any blocks already queued there.
		/// </summary>
		public  void ResetStatisticsInfo()
		{
			stContact.Reset();
			stSMS.Reset();
			stCallLog.Reset();
			stApp.Reset();
			stPhoto.Reset();
			stMusic.Reset();
			stVideo.Reset();
			
			this.BeginInvokeOnMainThread(delegate {
				transUI.SetContentState(TransferContent.TransferContactContent, TransferContentState.None );
				transUI.SetContentState(TransferContent.TransferSmsContent,  TransferContentState.None );
				transUI.SetContentState(TransferContent.TransferCallLogContent,  TransferContentState.None );
				transUI.SetContentState(TransferContent.TransferAppContent, TransferContentState.None );
				transUI.SetContentState(TransferContent.TransferPictureContent,  TransferContentState.None );
				transUI.SetContentState(TransferContent.TransferMusicContent,  TransferContentState.None );
				transUI.SetContentState(TransferContent.TransferVideoContent, TransferContentState.None);
			});
			
		}
		
		/// <summary>
		/// Forces one enabled flag onto every category and mirrors it to the UI. These values are
		/// overwritten the next time each category's itemLoaded handler runs.
		/// </summary>
		public void SetStatisticEnabled(bool enabled)
		{
			stContact.Enabled = enabled;
			transUI.SetContentEnable(TransferContent.TransferContactContent, stContact.Enabled);

			stSMS.Enabled = enabled;
			transUI.SetContentEnable(TransferContent.TransferSmsContent, stSMS.Enabled);
			
			stCallLog.Enabled = enabled;
			transUI.SetContentEnable(TransferContent.TransferCallLogContent, stCallLog.Enabled);
			
			stApp.Enabled = enabled;
			transUI.SetContentEnable(TransferContent.TransferAppContent, stApp.Enabled);
			
			stPhoto.Enabled = enabled;
			transUI.SetContentEnable(TransferContent.TransferPictureContent, stPhoto.Enabled);
			
			stMusic.Enabled = enabled;
			transUI.SetContentEnable(TransferContent.TransferMusicContent, stMusic.Enabled);

			stVideo.Enabled = enabled ;
			transUI.SetContentEnable(TransferContent.TransferVideoContent, stVideo.Enabled);
		}
		
		/// <summary>
		/// Maps a UI row to its item's SaveChecked; any other TransferContent value is ignored.
		/// </summary>
		public void SetTransferContentChecked(TransferContent content, bool bChecked)
		{
			if(content ==  TransferContent.TransferContactContent)
			{
				stContact.SaveChecked =  bChecked;
			}
			else if(content ==  TransferContent.TransferSmsContent)
			{
				stSMS.SaveChecked =  bChecked;
			}
			else if(content ==  TransferContent.TransferCallLogContent)
			{
				stCallLog.SaveChecked =  bChecked;
			}
			else if(content ==  TransferContent.TransferAppContent)
			{
				stApp.SaveChecked  = bChecked;
			}
			else if(content ==  TransferContent.TransferPictureContent)
			{
				stPhoto.SaveChecked =  bChecked;
			}
			else if(content ==  TransferContent.TransferMusicContent)
			{
				stMusic.SaveChecked =  bChecked;
			}
			else if(content ==  TransferContent.TransferVideoContent)
			{
				stVideo.SaveChecked =  bChecked;
			}
		}
		
		// 统计完成, 设备已经准备好进行转换
		private void OnDeviceStateLoad(EventArgs e)
		{
			// Called from the itemLoaded handlers, and only once StatLoaded is true.
			var ed = DeviceStateLoaded;
			if(null != ed)
			{
				ed(this, e);
			}
		}
		
		private void stContact_CheckedChanged(object sender, EventArgs e)
		{
			OnDeviceStatChanged(e);
		}
		
		private void stContact_StatusChanged(object sender, EventArgs e)
		{
			OnDeviceStatChanged(e);
		}
		
		private void OnDeviceStatChanged(EventArgs e)
		{
			var ed = DeviceStatChanged;
			if( ed == null)
				return;
			ed(this, e);
		}
		
		
		private void OnDeviceChange(EventArgs e)
		{
			var ed = DeviceChanged;
			if( ed == null)
				return;
			ed(this, e);
		}

		
		/// <summary>
		/// Sends one encrypted or not-encrypted event for BlackBerry or iTunes backups; other file
		/// types send nothing.
		/// </summary>
		private void CollectResotreFileEncryption(bool IsEncryption)
		{
			string content = string.Empty;
			if(fileType == BackupFileType.BlackBerry)
			{ 
				if(IsEncryption)
				{
					content = "RestoreBlackberryEncrypted";
				}
				else
				{
					content = "RestoreBlackberryNotEncrypted";
				}
				Syromex.CBS.ProductClient.CommIncreaseDataCollect("RestoreBlackberryEncrypted", content);
			}
			if(fileType == BackupFileType.iTunesBackup)
			{
				if(IsEncryption)
				{
					content = "RestoreiTunesEncrypted";
				}
				else
				{
					content = "RestoreiTunesNotEncrypted";
				}
				Syromex.CBS.ProductClient.CommIncreaseDataCollect("RestoreiTunesEncrypted", content);
			}
		}
		
		
		
		/// <summary>
		/// A null selection clears the source device and the statistics. Otherwise the
		/// kRestoreDataItemID string written when the list was built is parsed back into an
		/// allRestoreListItems index, and int.Parse throws if it is not numeric.
		/// </summary>
		public void restoreListChanged(NSDictionary seleteDic)
		{
			Console.WriteLine("restoreListChanged");
			
			if(seleteDic == null)
			{
				Device = null;
	            ResetStatisticsInfo();
				return;
			}
			
			NSString key = new NSString("kRestoreDataItemID");
			int index = int.Parse(seleteDic.ObjectForKey(key).ToString());
			clvRestoreList_SelectItem(index);
		}
		
		private void clvRestoreList_SelectItem(int index)
		{
			Console.WriteLine("clvRestoreList_SelectItem = {0}", index);
			// An index at or past the end of the list is ignored.
			if(allRestoreListItems.Count > index)
			{
				var listItem = allRestoreListItems[index];
				if(listItem != null)
				{
					// Assigning through Device rebinds connection events and raises DeviceChanged
					// before statistics load against the destination.
					Device = listItem.Device;// 有可能是 null
					LoadStatisticsInfo(oppositeDevice, false);
					this.CurrentPage = ConnectionPageType.Info;
			
					// Playlist entries are not RestoreListItem, so backupFileInfo keeps its
					// previous value when one of them is selected.
					if (allRestoreListItems[index] is RestoreListItem)
					{
						backupFileInfo = (allRestoreListItems[index] as RestoreListItem).BackupFileInfo;
					}
					
					// For BlackBerry and iTunes backups, an encrypted file shows a modal alert,
					// then clears Device and resets statistics, so the load started above does not
					// leave that backup usable. The encryption outcome is recorded either way.
					if(fileType == BackupFileType.BlackBerry || fileType == BackupFileType.iTunesBackup)
					{
						if(backupFileInfo.IsEncryption)
						{
							if(fileType == BackupFileType.BlackBerry)
							{
								NSAlert alert = transUI.CommonAlert(TransferAlertID.BlackberryAlert);
								alert.RunModal();
							}
							if(fileType == BackupFileType.iTunesBackup)
							{
								NSAlert alert = transUI.CommonAlert(TransferAlertID.iTunesAlert);
								alert.RunModal();
							}
							Device = null;
			                ResetStatisticsInfo();
			                this.CollectResotreFileEncryption(true);
						}
						else
						{
							this.CollectResotreFileEncryption(false);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Sends only for BlackBerry and iTunes backups, and a count of 0 selects the
		/// "ButNotBackup" value.
		/// </summary>
		private void CollectHasBackupFile(int count)
		{
			string content = string.Empty;
			string title = string.Empty;
			switch(fileType)
			{
				case BackupFileType.BlackBerry:
					title = "RestoreBlackberryBackup";
					if(count>0)
					{
						content = "RestoreBlackberryAndBackup";
					}
					else
					{
						content = "RestoreBlackberryButNotBackup";
					}
					break;
				case BackupFileType.iTunesBackup:
					title = "RestoreiTunesBackup";
					if(count>0)
					{
						content = "RestoreiTunesAndBackup";
					}
					else
					{
						content = "RestoreiTunesButNotBackup";
					}
					break;
				default:
					break;
			}
			
			if(!string.IsNullOrEmpty(title)  && !string.IsNullOrEmpty(content))
			{
				Syromex.CBS.ProductClient.CommIncreaseDataCollect(title, content);
			}
		}
		
		/// <summary>
		/// Clears backupFiles, then starts the fetch for the current file type. Types not listed
		/// here, such as MobileGo, leave the list as it is.
		/// </summary>
		private void GetBackupFiles()
		{
			backupFiles = null;
			try
			{
				switch(fileType)
				{
				case BackupFileType.SyroMex:
				case BackupFileType.BlackBerry:
				case BackupFileType.iTunesBackup:
				{
						AsyncGetFiles();
				}
					break;
					
				case BackupFileType.iTunesMusic:
				{
					// The selection map is emptied here and refilled by ConstructPlayList once the
					// playlists arrive.
					itunesMusics.Clear();
					// While iTunes is running, the playlist fetch is not attempted: the user gets
					// a modal alert and the list is emptied.
					if(IsiTunesOpen())
					{
						NSAlert alert = transUI.CommonAlert(TransferAlertID.iTunesOpenAlert);
						alert.RunModal();
						
						this.BeginInvokeOnMainThread(delegate{
							
							transUI.SetRestoreData(new NSArray());
						});
					}
					else
					{
						// The music device is read on a thread-pool thread through delegate
						// BeginInvoke, and GetiTunesPlayListCallBack builds the playlist list once
						// that read finishes.
						WaitCallback callback = new WaitCallback(GetiTunesPlayList);
						callback.BeginInvoke(null, new AsyncCallback(GetiTunesPlayListCallBack), null);
					}
				}
					break;
				}	
			}
			finally
			{
			}
		}
		
		

		private void AsyncGetFiles()
		{
			int parameter = 0;
			// The lambda runs on a thread-pool thread and stores its result in the backupFiles
			// field, which GetFilesCallBack reads after completion.
			Action<int> task = (p) =>
			{
				switch(fileType)
				{
					case  BackupFileType.SyroMex:
						backupFiles = BackupFileManager.GetFiles();
						break;
					case BackupFileType.BlackBerry:
						backupFiles = BBBakcupManager.GetFiles();
						CollectHasBackupFile(backupFiles.Length);
						break;
					case BackupFileType.iTunesBackup:
						backupFiles = BackupDiretoryManager.GetAllBackupDiretoryInfo();
						CollectHasBackupFile(backupFiles.Length);
						break;
				}
			};
			task.BeginInvoke(parameter, new AsyncCallback(GetFilesCallBack), backupFiles);
		}
		
		private void GetFilesCallBack(IAsyncResult ar)
		{
			// Runs as the async completion, so it rebuilds allRestoreListItems from scratch off
			// the main thread and posts only the UI update to it.
			allRestoreListItems.RemoveRange(0, allRestoreListItems.Count);
			List<RestoreListItem> array = new List<RestoreListItem>();
			if(backupFiles != null)
			{
				foreach (IBackupFileInfo info in backupFiles)
				{
					//去掉itunes下icloud的平板和手机的备份文件
                    if (fileType == BackupFileType.iTunesBackup
                        && (info.Name == null || info.Name == string.Empty))
					{
						continue;
					}
					
					RestoreListItem item = new RestoreListItem(info, fileType);
					array.Add(item);
				}
				
				// Sorted by DateTimeComparer before IDs are assigned, so ID 0 is whichever item
				// that comparer puts first.
				array.Sort(new DateTimeComparer());
				
				NSMutableArray mutArray = new NSMutableArray();
				int ItemID = 0;
				foreach (RestoreListItem item in array)
				{
					allRestoreListItems.Add(item);
					// Values and keys are parallel arrays holding title, backup time, ID as a
					// string and file path, in that order.
					object[] objects = new object[]{item.backupName,item.backupTime,ItemID.ToString(),item.BackupFileInfo.FilePath};
					object[] keys = new object[]{"kRestoreDataItemTitle","kRestoreDataItemBackupTime",
						"kRestoreDataItemID","kRestoreDataItemBackupPath"};
					mutArray.Add(NSDictionary.FromObjectsAndKeys(objects, keys));
					ItemID++;
				}
				this.BeginInvokeOnMainThread(delegate{
					transUI.SetRestoreData(mutArray);
				});
				// Cleared so the next fetch starts from null.
				backupFiles = null;
			}else{
				this.BeginInvokeOnMainThread(delegate{
					NSMutableArray mutArray = new NSMutableArray();
					transUI.SetRestoreData(mutArray);
				});
			}
		}
		
		private void SetUIState()
		{
			
		}
		
		private void UpdateUI(int ItemCount)
		{

		}
		
		private void ConstructPlayList()
		{
			
			// Sets the field directly and bypasses the Device setter, so no connection events are
			// hooked and DeviceChanged is not raised. device_Connected is called by hand to raise
			// DeviceLoaded instead.
			device = musicDevice.Device;
			currentPage = ConnectionPageType.Info;
			device_Connected(null, EventArgs.Empty);
			
			itunesMusics.Clear();
			allRestoreListItems.RemoveRange(0, allRestoreListItems.Count);
			
			NSMutableArray array = new NSMutableArray();
			if(musicDevice.PlayLists != null && musicDevice.PlayLists.Length > 0)
			{
				for(int item = 0;item < musicDevice.PlayLists.Length;item++)
				{
					// Only the first playlist is flagged IsAll, and ResetMusicState relies on
					// index 0 being that list.
					IOSPlayListItem playListItem = new IOSPlayListItem(musicDevice.Device,musicDevice.PlayLists[item],item == 0);
					allRestoreListItems.Add(playListItem);
					string cnt = playListItem.PlaylistInfo.MusicCount.ToString();
					// For the all-songs list, the second column shows its allSize string instead
					// of a song count.
					if(playListItem.IsAll)
					{
						cnt = playListItem.allSize;
					}
					
					
					{
					object[] objects = new object[]{playListItem.playListName,cnt,item.ToString()};
					object[] keys = new object[]{"kRestoreDataItemTitle","kRestoreDataItemBackupTime","kRestoreDataItemID"};
					array.Add(NSDictionary.FromObjectsAndKeys(objects, keys));
					Console.WriteLine(playListItem.playListName);
					}
				}
				this.BeginInvokeOnMainThread(delegate {transUI.SetRestoreData(array);});
				
				// Every song of the first playlist starts selected, and the map is then passed to
				// BackupDiretoryManager.
				foreach (MusicDetail music in musicDevice.PlayLists[0].Musics)
				{
					itunesMusics.Add(music,true);
				}
				ZALRELIN.Device.iTunesBackupDevice.BackupDiretoryManager.SetTransferMusics(itunesMusics);
			}
			else
			{
				this.BeginInvokeOnMainThread(delegate {
					// With no playlists, an empty "All" placeholder with ID "0" is added so the
					// list still has one entry.
					IOSPlayListItem playListItem = new IOSPlayListItem(musicDevice.Device, new PlayListInfo(-1, "All", new MusicDetail[]{}),true);
					allRestoreListItems.Add(playListItem);
					object[] objects = new object[]{"All","0","0"};
					object[] keys = new object[]{"kRestoreDataItemTitle","kRestoreDataItemBackupTime","kRestoreDataItemID"};
					array.Add(NSDictionary.FromObjectsAndKeys(objects, keys));
					transUI.SetRestoreData(array);
				});
			}
			// Selects the first entry, which assigns Device through the setter and loads
			// statistics against the destination.
			clvRestoreList_SelectItem(0);
		}
		
		private void GetiTunesPlayListCallBack(IAsyncResult ar)
		{
			ConstructPlayList();
		}
		
		private void GetiTunesPlayList(object obj)
		{
			musicDevice = BackupDiretoryManager.GetMusicDevice();
		}
		
		/// <summary>
		/// Builds the music selection again from scratch. It clears every playlist check and song
		/// flag, checks each selected playlist again, then counts and totals the selected songs.
		/// </summary>
		public void PlayListItemCheckEvent(NSArray selects)
		{
			int count = 0;
			long size = 0;
			stMusic.SourceState = UpdateState.None;
			//重置所有歌曲的状态
	        foreach (IOSPlayListItem list in allRestoreListItems)
			{
				list.ResetCheck(false);
				foreach (MusicDetail music in list.PlaylistInfo.Musics)
				{
					itunesMusics[music] = false;
				}
			}
			
			//更改选择的歌曲的状态
			for(int select = 0; select < selects.Count; select++)
			{
				NSString key = new NSString("kRestoreDataItemID");
				NSDictionary dic = new NSDictionary(selects.ValueAt((uint)select));
				// The ID in each selected dictionary is the playlist's index in
				// allRestoreListItems, as assigned in ConstructPlayList.
				int index = int.Parse(dic.ObjectForKey(key).ToString());
				IOSPlayListItem item = allRestoreListItems[index] as IOSPlayListItem;
				
				item.ResetCheck(true);
				stMusic.SourceState = UpdateState.None;
				if (item != null)
				{
					ResetMusicState(item, true);
				}
			}

			//计算选择的歌曲的个数和总大小
			foreach (KeyValuePair<MusicDetail,bool> music in  itunesMusics)
			{
				if(music.Value)
				{
					count++;
					size += music.Key.Size;
				}
			}
			// For example, two selected songs of 3,000,000 and 2,000,000 bytes give TotalCount 2
			// and a size of 5,000,000, formatted with base 1000.
			stMusic.TotalCount = count;
			transUI.SetiTunesMusicSelectSize(TransferUtils.GetFileSizeStr(size, 1000));
			// Passed again because ResetMusicState may have replaced itunesMusics with a new
			// dictionary.
			ZALRELIN.Device.iTunesBackupDevice.BackupDiretoryManager.SetTransferMusics(itunesMusics);
			// Reloads only the music statistic, using the new selection.
			this.LoadPlistInfo(OppositeDevice, false);		
		}
		
		
		private void ResetMusicState(IOSPlayListItem playlist, bool isSelected)
		{
			//check all song
			if(playlist.IsAll)
			{
				// Selecting the all-songs list sets every key in the map to isSelected. Building a
				// new dictionary avoids changing itunesMusics while enumerating it, which
				// Dictionary does not allow.
				Dictionary<MusicDetail, bool> dic = new Dictionary<MusicDetail, bool>();
	            foreach (var temp in itunesMusics)
	            {
	                dic.Add(temp.Key, isSelected);
	            }
	            itunesMusics.Clear();
	            itunesMusics = dic;
			}
			else
			{
				// For an ordinary playlist, each song is set to isSelected unless another checked
				// playlist, other than the first, holds a song with the same ID. For example,
				// unchecking list A leaves a song selected if checked list B also contains it.
				foreach (MusicDetail music in playlist.PlaylistInfo.Musics)
				{
					bool remainSelected = false;
	                foreach (IOSPlayListItem item in allRestoreListItems)
	                {
	                    if (item != playlist && item != allRestoreListItems[0] && item.IsPlayListChecked)
	                    {
	                        foreach (MusicDetail m in item.PlaylistInfo.Musics)
	                        {
	                            if (m.ID == music.ID)
	                            {
	                                remainSelected = true;
	                                break;
	                            }
	                        }
	                    }
	                    if (remainSelected)
	                    {
	                        break;
	                    }
	                }
		
	                if (!remainSelected)
	                {
	                    itunesMusics[music] = isSelected;
	                }
	            }
			}
			
		}
		
		
		/// <summary>
		/// Selects the entry first, so Device, statistics and backupFileInfo follow it. It then
		/// deletes the backup through BackupFileInfo.Delete and removes the entry from the list.
		/// </summary>
		public void tsMenuDelete_Click(NSDictionary deleteFile)
		{
			Console.WriteLine("tsMenuDelete_Click");
			if(deleteFile == null)
			{
				return;
			}
			NSString key = new NSString("kRestoreDataItemID");
			int index = int.Parse(deleteFile.ObjectForKey(key).ToString());
			clvRestoreList_SelectItem(index);
			   
			RestoreListItem item = allRestoreListItems[index] as RestoreListItem;
			if (item != null)
			{
				item.BackupFileInfo.Delete();
				allRestoreListItems.RemoveAt(index);
				Syromex.CBS.ProductClient.CommIncreaseDataCollect("RightMouseButton", "DeleteRestoreFile");
				NSMutableArray mutArray = new NSMutableArray();
				int ItemID = 0;
				// IDs are numbered again to match the new positions: deleting ID 1 of three
				// entries makes the former ID 2 become "1".
				foreach (var item2 in allRestoreListItems)
				{
					RestoreListItem item3 = item2 as RestoreListItem;
					object[] objects = new object[]{item3.backupName,item3.backupTime,ItemID.ToString(),item3.BackupFileInfo.FilePath};
					object[] keys = new object[]{"kRestoreDataItemTitle","kRestoreDataItemBackupTime",
							"kRestoreDataItemID","kRestoreDataItemBackupPath"};
					mutArray.Add(NSDictionary.FromObjectsAndKeys(objects, keys));
					ItemID++;
				}
				this.BeginInvokeOnMainThread(delegate {
					transUI.SetRestoreData(mutArray);
				});
			}
		}
		
		/// <summary>
		/// Stores the chosen folder as the BlackBerry backup path in app config, then fetches the
		/// list again for the current file type.
		/// </summary>
		public void btnAddFilePath_Click(string path)
		{
			ZalrelinConfig.AppConfig.Backup.BlackBerryBackupPath = path;
			GetBackupFiles();
		}
		
		/// <summary>
		/// A null or empty path counts as accessible; otherwise TransferUtils.CheckDiretoryCanWrite
		/// decides.
		/// </summary>
		public bool CheckDiretoryAccess(string path)
		{
			bool IsCanAccess = true;
			if(!string.IsNullOrEmpty(path))
			{
				if(!TransferUtils.CheckDiretoryCanWrite(path))
				{
					IsCanAccess = false;
				}
			}
			return IsCanAccess;
		}
		
		/// <summary>
		/// The event name depends on the file type and on whether restore was chosen from home or
		/// within restore. MobileGo and unlisted types produce no title, so nothing is sent.
		/// </summary>
		public void CollectResotreType(bool IsFromHome)
		{
			string title = string.Empty;
			switch(fileType)
			{
					case BackupFileType.BlackBerry:
					if(IsFromHome)
					{
						title = "Click_BlackberryRestore";
					}
					else
					{
						title = "Use_BlackberryRestore";
					}
					break;
				case BackupFileType.iTunesBackup:
					if(IsFromHome)
					{
						title = "Click_iTunesFileRestore";
					}
					else
					{
						title = "Use_iTunesFileRestore";
					}
					break;
				case BackupFileType.iTunesMusic:
					if(IsFromHome)
					{
						title = "Click_iTunesMusic";
					}
					else
					{
						title = "Use_iTunesMusic";
					}
					break;
				case BackupFileType.MobileGo:
					break;
				case BackupFileType.SyroMex:
					if(IsFromHome)
					{
						title = "Click_MobileTransRestore";
					}
					else
					{
						title = "Use_MobileTransRestore";
					}
					break;
				default:
					break;
			}
			
			string content = string.Empty;;
			if(!string.IsNullOrEmpty(title))
			{
				if(IsFromHome)
				{
					content = "HomeSelect";
				}
				else
				{
					content = "RestoreUse";
				}
				// Sent with HomeSelect or RestoreUse as the category and the title as the value.
				Syromex.CBS.ProductClient.CommIncreaseDataCollect(content, title);
			}
		}
		
		/// <summary>
		/// Only entering restore mode does anything: it starts the list fetch, creates the
		/// statistics items again and records a home-screen restore choice.
		/// </summary>
		public void ActionWorkModeChange(TransMode mode)
		{
			if(mode != TransMode.Restore)
			{
				return;
			}
			{
				GetBackupFiles();
				InitStatControls();
				CollectResotreType(true);
			}
		}
		
		private void btnChangeFileType_Click(object sender, EventArgs e)
		{
			ctmBackupType_Opening(null, null);
		}
		
		private void ctmBackupType_Opening(object sender, CancelEventArgs e)
		{
			
		}
		
		private void InitialBackupTypeMenu()
		{
		}
		
		/// <summary>
		/// Choosing a different type disconnects and clears the current source, forgets the
		/// selected backup, resets statistics and then stores the new type. Choosing the current
		/// type does nothing.
		/// </summary>
		public void restoreModeChanged(BackupFileType newType)
		{
			if(newType != fileType)
			{
				if(device != null)
				{
					device.DisConnect();
				}
				Device =null;
				backupFileInfo =null;
				ResetStatisticsInfo();
				
				FileType = newType;
				// In iTunes music mode with iTunes running, this shows the alert, empties the list
				// and returns before the fetch and before the usage event.
				if(newType == BackupFileType.iTunesMusic)
				{	if(IsiTunesOpen())
					{
						NSAlert alert = transUI.CommonAlert(TransferAlertID.iTunesOpenAlert);
						alert.RunModal();
						SetUIState();
						
						this.BeginInvokeOnMainThread(delegate{
							
							transUI.SetRestoreData(new NSArray());
						});
				        return;
					}
				}
				GetBackupFiles();
				CollectResotreType(false);
			}
		}
		
		/// <summary>
		/// True when any process named iTunes exists.
		/// </summary>
		private bool IsiTunesOpen()
		{
			bool IsOpen = false;
			Process[] ProcessList = Process.GetProcessesByName("iTunes");
			if( ProcessList!=null && ProcessList.Length > 0)
			{
				IsOpen = true;
			}
			return IsOpen;
		}
	}
}
