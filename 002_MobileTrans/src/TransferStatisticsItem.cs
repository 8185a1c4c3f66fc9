/*
 * Tracks, for one kind of phone data, whether a source and a destination device can transfer it,
 * how many items the source holds, and when both sides have finished loading. A caller runs
 * LoadStat with the two devices. The base version resets a side whose device changed and marks the
 * item unsupported if either device lacks the item's capability bits; each subclass then asks its
 * data manager to load asynchronously, or reads counts that are already loaded. Load callbacks set
 * SourceState and DestState to Loaded, and OnFinishedLoad raises itemLoaded once the source is
 * loaded and the destination is loaded or absent. Music and video items also report media database
 * error codes through dbErrored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using MonoMac.AppKit;
using MonoMac.Foundation;

using ZALRELIN.Device;
using SyncSupports = ZALRELIN.Device.MobileSyncSupports;

namespace MobileTrans
{
    /// <summary>
    /// Carries the destination device, the error code taken from a load result and whether a form
    /// should be shown, for the dbErrored event.
    /// </summary>
    public class iTunesDBErrorEventArgs : EventArgs 
    {
        private ZALRELIN.Device.IMobileDevice destDevice;
        private int errorCode;
        private bool showErrorForm;

        public iTunesDBErrorEventArgs(ZALRELIN.Device.IMobileDevice dstDevice, int error, bool showForm) 
        {
            destDevice = dstDevice;
            errorCode = error;
            showErrorForm = showForm;
        }

        public ZALRELIN.Device.IMobileDevice DestDevice {
            get{ return destDevice;}
        }

        public int ErrorCode {
            get{ return errorCode;}
        }

        public bool ShowErrorForm {
            get{return showErrorForm;}	
        }
    }

	/// <summary>
	/// Subclasses set itemCapacitab and Title in their constructors and override LoadStat and
	/// OnStatLoad to read their own data manager.
	/// </summary>
	public class TransferStatisticsItem
	{
		private EventHandler evItemLoaded;
		private iTunesDBErrorHandler evDBErrored;
		private string title;
		private int totalCount;
		private UpdateState sourceState;
		private UpdateState destState;

        /// <summary>
        /// Reset assigns through the properties. Because both states end as None, the
        /// OnFinishedLoad checks reached from those setters raise nothing here.
        /// </summary>
        public TransferStatisticsItem()
        {
            evItemLoaded = null;
            evDBErrored = null;
			Reset();
		}

		/// <summary>
		/// 获取或设置签定绑定的标题
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),Browsable(false)]
		public string Title
		{
			get { return title; }
			set 
			{ 
				if (value != title)
				{
					title = value;
					UpdateTitle();
				}
			}
		}

		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public UpdateState SourceState
		{
			get { return sourceState; } 
			set
			{
				// Only an actual change runs the hooks and OnStatusChanged, which calls
				// OnFinishedLoad. Setting Loaded can therefore raise itemLoaded at once when the
				// destination is already Loaded or absent.
				if (value != sourceState)
				{
					sourceState = value;
					UpdateStatState();
					UpdateTitle();
					OnStatusChanged(EventArgs.Empty);
				}
			}
		}

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public UpdateState DestState
		{
			get{ return destState;}
			set
			{
				if (value != destState)
				{
					destState = value;
					UpdateStatState();
					UpdateTitle();
					OnStatusChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// 总数项
		/// </summary>
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int TotalCount
		{
			get{return totalCount;}
			// Unlike the other setters, this one does not compare with the current value and
			// raises no status change.
			set 
			{
				totalCount = value;
				UpdateTitle();
				UpdateStatState();
			}
		}
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool NotSupport
		{
			get{ return notSupport;}
			set
			{
				// Turning support off forces each state to Loaded unless that side is still
				// Loading. It writes the fields directly, so the state setters' own notifications
				// are skipped. A single OnStatusChanged follows, so an unsupported item with no
				// pending load reports itself finished. Turning support back on leaves the states
				// as they are.
				if(value != notSupport)
				{
					notSupport = value;
					if (value)
					{
						if (destState != UpdateState.Loading)
                            destState = UpdateState.Loaded;
                        if (sourceState != UpdateState.Loading)
                            sourceState = UpdateState.Loaded;
					}
					UpdateStatState();
					OnStatusChanged(System.EventArgs.Empty);
				}
			}
		}

		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ErrorText
		{
			get{return errorText;}
			set
			{
				if(value != errorText)
				{
					errorText = value;
					UpdateStatState();
				}
			}
		}
		
		/// <summary>
		/// 当项已被加载时，设置或获取TRUE
		/// </summary>
		[Browsable(false)]
        public bool IsLoaded
        {
            // An unsupported item counts as loaded whatever the states hold.
            get { return notSupport || (sourceState == UpdateState.Loaded && destState == UpdateState.Loaded); }
        }
		[Browsable(false)]
        public bool CanCopy
        {
            // CanCopy and Checked both simply mirror Enabled.
            get { return Enabled; }
        }
        [Browsable(false)]
        public bool Checked
        {
            get { return Enabled; }
        }
		public bool Enabled
		{
			get;set;
		}
		
		public bool SaveChecked
		{
			get;set;
		}
		public void CancelTask()
		{
			IAsyncTask task = loadTask;
            if (task != null)
            {
                loadTask = null;
            }
		}

        #region private and protected methods
	
		// 初始化或重置项
        public void Reset()
        {
			this.device = null;
			this.NotSupport = false;
            this.TotalCount = 0;
			this.SourceState = UpdateState.None;
			this.DestState = UpdateState.None;
			this.Enabled = false;
			this.SaveChecked = true;
		}

		/// <summary>
		/// 加载统计项
		/// </summary>
		public virtual void LoadStat(IMobileDevice sourceDevice,IMobileDevice destDevice, bool forceReload) 
		{
			bool notSupport = this.NotSupport;
			if (forceReload) notSupport = false;
			
			if (destDevice != this.destDevice)
			{
				this.errorText = null;
				notSupport = false;
				this.destDevice = destDevice;
				this.DestState = UpdateState.None;
			}
			if (sourceDevice != this.device)
			{
				this.TotalCount = 0;
				this.errorText = null;
				notSupport = false;
				this.device = sourceDevice;
				this.SourceState = UpdateState.None;
			}
			
			if (sourceDevice != null)
				notSupport |= ((sourceDevice.Capacitabilities & itemCapacitab) != itemCapacitab);
			if (destDevice != null)
				notSupport |= ((destDevice.Capacitabilities & itemCapacitab) != itemCapacitab);
			// When the verdict flips to unsupported, the setter has already forced both states to
			// Loaded unless a side was Loading. Assigning SourceState again also covers a source
			// that was Loading.
			if (notSupport != NotSupport)
			{
				NotSupport = notSupport;
				if (notSupport)
				{
					SourceState = UpdateState.Loaded;
				}
			}
        }

        /// <summary>
        /// Returns true when the source device has the capability and the manager supports loading.
        /// If the manager has finished and no reload is forced, counts are read at once through
        /// OnStatLoad. Otherwise a load starts, unless this item is already Loading or the manager
        /// is mid-sync; its task goes into loadTask, and the manager is passed as user state for
        /// the callback. Any other outcome, or an exception, marks the item unsupported.
        /// </summary>
        protected virtual bool LoadSourceStat(IMobileReadSync sourceManager, bool forceReload)
        {
            bool isSupport = false;
            try
            {

                if (sourceManager != null && device != null && (device.Capacitabilities & itemCapacitab) == itemCapacitab &&  (sourceManager.SyncSupports & SyncSupports.Load) == SyncSupports.Load )
                {
                    isSupport = true;
                    if (!forceReload && sourceManager.SyncState == SyncState.Done)
                    {
                        OnStatLoad(sourceManager);
                    }
                    else if (this.SourceState != UpdateState.Loading && sourceManager.SyncState != SyncState.Doing)
                    {
                        Console.WriteLine("LoadSourceStat [{0}] sourceManager.SyncState:[{1}]+++++", sourceManager.GetType().Name, sourceManager.SyncState);
                        SourceState = UpdateState.Loading;
                        loadTask = sourceManager.Load(OnLoadStatInner, sourceManager);
                    }
                }
                else
                {
                    NotSupport = true;
                    Console.WriteLine("Load Failed.LoadSourceStat:{0},device:{1}", sourceManager, device);
                }
            }
            catch
            {
                NotSupport = true;
            }
            return isSupport;
        }

        /// <summary>
        /// Without forceReload, a destination that is already Loaded, or one passed with needLoad
        /// false, is finalised straight away from the manager's current state. Subclasses pass
        /// false for contacts, messages, call logs and apps, and true for photos, music and video.
        /// Otherwise the method makes the same finished-or-start-load choice as LoadSourceStat.
        /// </summary>
        protected virtual bool LoadDestStat(IMobileReadSync destManager, bool needLoad,  bool forceReload)
        {
			bool isSupport = false;

			if (destDevice != null && (destDevice.Capacitabilities & itemCapacitab) == itemCapacitab && destManager != null)
            {
                isSupport = true;
                if (!forceReload)
                {
                    if (this.DestState == UpdateState.Loaded || !needLoad)
                    {
						OnDestStatLoad(destManager); return isSupport;
					}
                }
                // Without forceReload, this is reached only when needLoad is true and the
                // destination is not yet Loaded.
                if (!forceReload && (destManager.SyncState == SyncState.Done))
                {
                    OnDestStatLoad(destManager);
                }
                else if (this.DestState != UpdateState.Loading && destManager.SyncState != SyncState.Doing)
                {
                    Console.WriteLine("LoadDestStat [{0}] destManager.SyncState:[{1}]+++++", destManager.GetType().Name, destManager.SyncState);
                    this.DestState = UpdateState.Loading;
                    destManager.Load(OnDestStatLoadInner, destManager);
                }
            }
			else
			{
				NotSupport = true;
			}
            return isSupport;
        }
        /// <summary>
        /// Completion callback for the source load, wrapped in an autorelease pool for Cocoa
        /// objects created during the callback. A cancelled load rolls a Loading source back to
        /// None, so a later LoadSourceStat can start again.
        /// </summary>
        private void OnLoadStatInner(object sender, SyncCompletedEventArgs e)
        {
            using (var pool = new NSAutoreleasePool())
            {
                if (!e.Cancelled)
                {
                    OnLoadStat(sender, e);
                }
                else if (this.SourceState == UpdateState.Loading)
                {
                    this.SourceState = UpdateState.None;
                }
            }
        }
        /// <summary>
        /// Ignores the result if the source device was cleared in the meantime, for example by
        /// Reset. The manager comes back through UserState, as passed to Load.
        /// </summary>
        private void OnLoadStat(object sender, SyncCompletedEventArgs e)
        {
            if (device != null)
            {
                IMobileReadSync manager = (IMobileReadSync)e.UserState;
                if (manager != null)
                {
                    this.OnStatLoad(manager);
                }
            }
        }

        /// <summary>
        /// Unlike the source callback, this one does not check for cancellation, so a cancelled
        /// destination load still marks the destination Loaded.
        /// </summary>
        private void OnDestStatLoadInner(object sender, SyncCompletedEventArgs e)
        {
            using (var pool = new NSAutoreleasePool())
            {
                OnDestStatLoad(sender, e);
            }
        }
        /// <summary>
        /// Virtual so that photo, music and video items can read e.ErrorCode after the base
        /// handling.
        /// </summary>
        protected virtual void OnDestStatLoad(object sender, SyncCompletedEventArgs e)
        {
            if (this.destDevice != null)
            {
                IMobileReadSync destManager = (IMobileReadSync)e.UserState;
                if (destManager != null)
                {
                    this.OnDestStatLoad(destManager);
                }
            }
        }

        /// <summary>
        /// Subclasses set TotalCount before calling this, so the count is in place when SourceState
        /// turns Loaded and itemLoaded may fire.
        /// </summary>
        protected virtual void OnStatLoad(IMobileReadSync sourceManager)
        {
            this.SourceState = UpdateState.Loaded;
		}

		/// <summary>
        /// 当项被加载完成时，执行该函数
		/// </summary>
        protected void OnFinishedLoad()
        {
            if (destState == UpdateState.Loaded || destDevice == null)
            {
                if (sourceState == UpdateState.Loaded)
                {
                    EventHandler evt = evItemLoaded;
                    if (evt != null)
                    {
						evt(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// A destination manager that cannot save makes the item unsupported only after DestState
        /// is Loaded, so the item still counts as loaded.
        /// </summary>
        protected virtual void OnDestStatLoad(IMobileReadSync destManager)
        {
            this.DestState = UpdateState.Loaded;
            if ((destManager.SyncSupports & SyncSupports.Save) != SyncSupports.Save)
            {
                NotSupport = true;
            }
            OnFinishedLoad();
		}

        protected void OnStatusChanged(EventArgs e)
        {
            OnFinishedLoad();
        }

        #endregion

        #region private methods
        private void UpdateStatState()
        {
        }

        private void UpdateTitle()
        {
        }

        private void StartITunesApp()
        {
        }
        #endregion

        /// <summary>
        /// Adds and removes swap the delegate in a compare-and-exchange loop. The loop retries when
        /// another thread changed the field between the read and the swap, so concurrent
        /// subscriptions are not lost.
        /// </summary>
        public event EventHandler itemLoaded
        {
            add
            {
                EventHandler evt;
                do
                {
                    evt = this.evItemLoaded;
                } while (System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.evItemLoaded, (EventHandler)Delegate.Combine(evt, value), evt) != evt);
            }
            remove
            {
                EventHandler evt;
                do
                {
                    evt = this.evItemLoaded;
                } while (System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.evItemLoaded, (EventHandler)Delegate.Remove(evt, value), evt) != evt);
            }
        }

        /// <summary>
        /// Uses the same lock-free add and remove pattern as itemLoaded.
        /// </summary>
        public event iTunesDBErrorHandler dbErrored
        {
            add
            {
                iTunesDBErrorHandler evt;
                do
                {
                    evt = this.evDBErrored;
                } while (System.Threading.Interlocked.CompareExchange<iTunesDBErrorHandler>(ref this.evDBErrored, (iTunesDBErrorHandler)Delegate.Combine(evt, value), evt) != evt);
            }
            remove
            {
                iTunesDBErrorHandler evt;
                do
                {
                    evt = this.evDBErrored;
                } while (System.Threading.Interlocked.CompareExchange<iTunesDBErrorHandler>(ref this.evDBErrored, (iTunesDBErrorHandler)Delegate.Remove(evt, value), evt) != evt);
            }
        }

		/// <summary>
		/// Returns whether a nonzero media database error is recorded, and raises dbErrored only
		/// the first time. Nothing in these classes clears iOSMediaDBErrorShowed, so later errors
		/// on the same item are not reported again.
		/// </summary>
		protected bool CheckMediaDBDrror(IMobileDevice destDevice, bool showErrorForm)
		{
			bool hasError = iOSMediaDBError != 0;
            if (hasError && !this.iOSMediaDBErrorShowed)
            {
                this.iOSMediaDBErrorShowed = true;
                iTunesDBErrorHandler evt = evDBErrored;
                if (evt != null)
                {
                    evt(this, new iTunesDBErrorEventArgs(destDevice, iOSMediaDBError, showErrorForm));
                }
            }
            return hasError;
		}
        private void imgConvert_VisibleChanged(object sender, System.EventArgs e)
        {
        }
        /// <summary>
        /// These fields are shared with subclasses: device is the source, destDevice is the target,
        /// and itemCapacitab is the capability mask each subclass sets in its constructor.
        /// </summary>
        protected bool notSupport;
        protected IMobileDevice device;
        protected IAsyncTask loadTask;
        protected IMobileDevice destDevice;
        protected DeviceCapacitabilities itemCapacitab;
        protected string errorText;
        protected bool iOSMediaDBErrorShowed;
        protected int iOSMediaDBError;
    }

	public class ContactStatisticsItem : TransferStatisticsItem
    {
        public ContactStatisticsItem() : base()
        {
            this.itemCapacitab = DeviceCapacitabilities.Contact;
            this.Title = "Contacts";
		}

        public override void LoadStat(IMobileDevice sourceDevice,IMobileDevice destDevice, bool forceReload)
        {
            base.LoadStat(sourceDevice,destDevice,forceReload);
            // Each subclass lets the base decide support first. If the item is unsupported, both
            // sides are marked Loaded and completion is signalled immediately.
            if (NotSupport)
            {
				DestState = UpdateState.Loaded;
				SourceState = UpdateState.Loaded;
                OnFinishedLoad();
				return;
			}

            // The destination is queried only if the source side is supported and the destination
            // is online. With needLoad false, an unloaded destination is still finalised at once.
            if (LoadSourceStat(sourceDevice.ContactManager, forceReload) && destDevice!= null && destDevice.IsOnline)
				LoadDestStat(destDevice.ContactManager, false, forceReload);
        }

        protected override void OnStatLoad(IMobileReadSync sourceManager)
        {
            try
            {
                // Prefers the current source device's contact list; an exception while counting
                // leaves the count at zero.
                if (device != null)
                    this.TotalCount = device.ContactManager.Contacts.Count;
                else if (sourceManager != null)
                    this.TotalCount = ((IContactManager)sourceManager).Contacts.Count;
            }
            catch
            {
                this.TotalCount = 0;
            }
			base.OnStatLoad(sourceManager);
            Console.WriteLine("OnStatLoad Contact count {0} +++++", this.TotalCount);
            OnFinishedLoad();
        }
	}

	public class SmsStatisticsItem : TransferStatisticsItem
	{
		public SmsStatisticsItem() : base()
		{
			this.itemCapacitab = DeviceCapacitabilities.Sms;
			this.Title = "Text messages";
		}

		public override void LoadStat(IMobileDevice sourceDevice,IMobileDevice destDevice, bool forceReload)
		{
			base.LoadStat(sourceDevice,destDevice,forceReload);
			if (NotSupport)
			{
				DestState = UpdateState.Loaded;
				SourceState = UpdateState.Loaded;
                OnFinishedLoad();
				return;
			}

			// A missing SMS manager on either side marks the item unsupported instead of being
			// used.
			if (sourceDevice.SmsManager != null)
			{
                if (LoadSourceStat(sourceDevice.SmsManager.Threads, forceReload) && destDevice!= null && destDevice.IsOnline)
                {
					if(destDevice.SmsManager != null)
						LoadDestStat(destDevice.SmsManager.Threads, false, forceReload);
					else
					{
						NotSupport = true;
					}
				}
			}
			else
			{
				NotSupport = true;
			}
		}

        /// <summary>
        /// Loads the messages of every thread that is not yet loaded or was cancelled, one thread
        /// at a time, blocking on each, over a snapshot copy of the thread list. loadTask holds the
        /// running task during each wait. If the source is cleared during a wait, the method
        /// returns without setting a count.
        /// </summary>
        protected override void OnStatLoad(IMobileReadSync sourceManager)
        {
			if( this.device == null) return;

            ISmsThread[] array = new ISmsThread[device.SmsManager.Threads.Count];
            device.SmsManager.Threads.CopyTo(array, 0);
            foreach (ISmsThread thread in array)
            {
                if (thread.Items.SyncState == SyncState.NoDone || thread.Items.SyncState == SyncState.Cancel)
                {
                    IAsyncTask task = thread.Items.Load(null, null);
                    if (task != null)
                    {
                        loadTask = (IAsyncTask)task;
                        task.WaitDone();
                        loadTask = null;

						if(this.device == null) return;
                        
                    }
                }
            }
            // The total comes from the manager's message count, not from the thread list.
            this.TotalCount = this.device.SmsManager.SMSCount;
            base.OnStatLoad(sourceManager);
            Console.WriteLine("OnStatLoad Sms count {0} +++++", this.TotalCount);
            OnFinishedLoad();
        }
	}

	public class CalllogStatisticsItem : TransferStatisticsItem
	{
		public CalllogStatisticsItem() : base()
		{
			this.itemCapacitab = DeviceCapacitabilities.CallLog;
			this.Title = "Call logs";
		}

		public override void LoadStat(IMobileDevice sourceDevice,IMobileDevice destDevice, bool forceReload)
		{
			base.LoadStat(sourceDevice,destDevice,forceReload);
			if (NotSupport)
			{
				DestState = UpdateState.Loaded;
				SourceState = UpdateState.Loaded;
                OnFinishedLoad();
				return;
			}

			if (sourceDevice.CallManager != null)
			{
                if (LoadSourceStat(sourceDevice.CallManager.CallLog, forceReload) && destDevice!= null && destDevice.IsOnline)
                {
					if(destDevice.CallManager != null)
						LoadDestStat(destDevice.CallManager.CallLog, false, forceReload);
					else
					{
						NotSupport = true;
					}
				}
			}
			else
			{
				NotSupport = true;
			}
		}

        protected override void OnStatLoad(IMobileReadSync sourceManager)
        {
			// Without a call manager, the previous count is kept.
			if (device != null && device.CallManager != null)
				TotalCount = device.CallManager.CallLog.Count;
            base.OnStatLoad(sourceManager);
            Console.WriteLine("OnStatLoad Call count {0} +++++", TotalCount);
            OnFinishedLoad();
        }
	}

    public class AppStatisticsItem : TransferStatisticsItem
    {
        public AppStatisticsItem() : base()
        {
            this.itemCapacitab = DeviceCapacitabilities.Application;
            this.Title = "Apps";
        }
        /// <summary>
        /// Counts non-system apps, excluding the one whose package name matches the daemon's,
        /// compared case-insensitively. For example, 8 non-system apps that include the daemon
        /// package give 7. With no daemon manager the name is empty, so only apps with an empty
        /// package name are excluded.
        /// </summary>
        private void GetUserAppsCount()
        {
            int userAppCount = 0;

            string packageName = string.Empty;
            if (device.DaemonManager != null)
            {
                packageName = device.DaemonManager.PackageName;
            }
            foreach (IDeviceAppItem app in device.AppManager.Applications)
            {
                if (!app.IsSystem && 0 != string.Compare(app.PackageName, packageName, StringComparison.CurrentCultureIgnoreCase))
                {
                    userAppCount++;
                }
            }

            TotalCount = userAppCount;
        }

        public override void LoadStat(IMobileDevice sourceDevice,IMobileDevice destDevice, bool forceReload)
        {
            base.LoadStat(sourceDevice, destDevice, forceReload);
            if (NotSupport)
            {
				DestState = UpdateState.Loaded;
				SourceState = UpdateState.Loaded;
                OnFinishedLoad();
				return;
			}

            if (sourceDevice.AppManager != null && destDevice != null)
            {
                if (destDevice.IsOnline )
                {
                    // Devices on different platforms are unsupported unless either one is WP, in
                    // which case loading goes ahead.
                    if (destDevice.DeviceInfo.OSPlatform != sourceDevice.DeviceInfo.OSPlatform && (destDevice.DeviceInfo.OSPlatform != MobilePlatformID.WP && sourceDevice.DeviceInfo.OSPlatform != MobilePlatformID.WP))
                    {
                        NotSupport = true;
                    }
                    else if(LoadSourceStat(sourceDevice.AppManager.Applications, forceReload) && destDevice!= null && destDevice.IsOnline && destDevice.AppManager != null)
                    {
                        LoadDestStat(destDevice.AppManager.Applications, false, forceReload);
                    }
                }
            }
            else
            {
				// With no app manager or no destination, only an iOS source stays supported. The
				// field is set to true so that the following setter sees a change and runs
				// OnStatusChanged, leaving the item supported with its source Loaded. Any other
				// source becomes unsupported.
				bool not_support = true;
				if (sourceDevice.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
				{
					not_support = false;
					notSupport = true;
					SourceState = UpdateState.Loaded;
				}
                NotSupport = not_support;
            }
        }

        protected override void OnStatLoad(IMobileReadSync sourceManager)
        {
            if (device != null && device.AppManager != null)
                GetUserAppsCount();

            base.OnStatLoad(sourceManager);
            Console.WriteLine("OnStatLoad Apps count {0} +++++", TotalCount);
            OnFinishedLoad();
        }
	}

	public class PhotoStatisticsItem : TransferStatisticsItem
    {
        private int iOSPhotoDBError;
        public PhotoStatisticsItem()
            : base()
        {
			this.itemCapacitab = DeviceCapacitabilities.Photo;
            this.Title = "Photos";
        }
        public override void LoadStat(IMobileDevice sourceDevice,IMobileDevice destDevice, bool forceReload)
        {
            base.LoadStat(sourceDevice,destDevice,forceReload);
            if (NotSupport)
            {
				DestState = UpdateState.Loaded;
				SourceState = UpdateState.Loaded;
                OnFinishedLoad();
				return;
			}

            // With needLoad true, a destination that is not yet Loaded is loaded, rather than
            // finalised from its current state.
            if (LoadSourceStat(sourceDevice.PhotoManager, forceReload) && destDevice!= null && destDevice.IsOnline)
				LoadDestStat(destDevice.PhotoManager, true, forceReload);
        }

        protected override void OnStatLoad(IMobileReadSync sourceManager)
        {
            this.TotalCount = this.device.PhotoManager.PhotoCount;
            base.OnStatLoad(sourceManager);
            Console.WriteLine("OnStatLoad Photo count {0} +++++", TotalCount);
            OnFinishedLoad();
        }

        /// <summary>
        /// Stores the destination load's error code in a field of its own; unlike music and video,
        /// it does not go through CheckMediaDBDrror.
        /// </summary>
        protected override void OnDestStatLoad(object sender, SyncCompletedEventArgs e)
        {
            base.OnDestStatLoad(sender, e);
            this.iOSPhotoDBError = e.ErrorCode;
        }
    }

	public class MusicStatisticsItem : TransferStatisticsItem
    {
        public MusicStatisticsItem()
        {
            this.itemCapacitab = DeviceCapacitabilities.Music;
            this.Title = "Musics";
        }
        public override void LoadStat(IMobileDevice sourceDevice,IMobileDevice destDevice, bool forceReload)
        {
            base.LoadStat(sourceDevice,destDevice,forceReload);
            if (NotSupport)
            {
				DestState = UpdateState.Loaded;
				SourceState = UpdateState.Loaded;
                OnFinishedLoad();
				return;
			}

            if (LoadSourceStat(sourceDevice.MusicManager, forceReload) && destDevice!= null && destDevice.IsOnline)
				LoadDestStat(destDevice.MusicManager, true, forceReload);
        }
        protected override void OnStatLoad(IMobileReadSync sourceManager)
        {
            if (device != null)
                this.TotalCount = device.MusicManager.Musics.Count;
            base.OnStatLoad(sourceManager);
            Console.WriteLine("OnStatLoad Music count {0} +++++", TotalCount);
            OnFinishedLoad();
        }
        /// <summary>
        /// Records the destination's error code and reports it through dbErrored with an error form
        /// requested.
        /// </summary>
        protected override void OnDestStatLoad(object sender, SyncCompletedEventArgs e)
        {
            base.OnDestStatLoad(sender, e);
			this.iOSMediaDBError = e.ErrorCode;
            this.CheckMediaDBDrror(destDevice, true);
        }
	}

	public class VideoStatisticsItem : TransferStatisticsItem
	{
		public VideoStatisticsItem()
		{
			this.itemCapacitab = DeviceCapacitabilities.Video;
			this.Title = "Videos";
		}
		public override void LoadStat(IMobileDevice sourceDevice,IMobileDevice destDevice, bool forceReload)
		{
			base.LoadStat(sourceDevice,destDevice,forceReload);
			if (NotSupport)
			{
				DestState = UpdateState.Loaded;
				SourceState = UpdateState.Loaded;
                OnFinishedLoad();
				return;
			}

			if (LoadSourceStat(sourceDevice.VideoManager, forceReload) && destDevice!= null && destDevice.IsOnline)
				LoadDestStat(destDevice.VideoManager, true, forceReload);
		}
        protected override void OnStatLoad(IMobileReadSync sourceManager)
        {
			this.TotalCount = this.device.VideoManager.VideoCount;
            base.OnStatLoad(sourceManager);
            Console.WriteLine("OnStatLoad Video count {0} +++++", TotalCount);
            OnFinishedLoad();
        }				
		/// <summary>
		/// Reports the error the same way as music, but asks for no error form.
		/// </summary>
		protected override void OnDestStatLoad(object sender, SyncCompletedEventArgs e)
		{
			base.OnDestStatLoad(sender, e);
			this.iOSMediaDBError = e.ErrorCode;
			this.CheckMediaDBDrror(destDevice, false);
		}
	}
}
