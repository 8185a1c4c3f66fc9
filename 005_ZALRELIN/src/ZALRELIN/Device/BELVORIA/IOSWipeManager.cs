/*
 * Starts background tasks that erase data from a connected iOS device, scan it for recoverable
 * data, and clear a backup password. FullWipe and PartWipe build a WipeTask from a flag set
 * (WipeCategory or WipeSomeCategory) and queue it on the thread pool. OnExecute then runs WipeAll
 * or WipeSome step by step, followed by FillData. Each step raises a step-changed event when it
 * begins and reports its outcome through a shared StepsProgress. A bCancel flag is checked before
 * each step, and Cancel also signals whichever sub-operation objects already exist. ScanAll queues
 * a ScanTask that collects per-type results from WipeScan and hands the list to the caller's
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.BELVORIA.COM;
using System.Diagnostics;

namespace ZALRELIN.Device.BELVORIA
{
    /// <summary>
    /// iPhone数据侦测与擦除管理类
    /// </summary>
    class IOSWipeManager : IWipeManager  
    {
        /// <summary>
        /// Device handle passed to every WipeTask; the tasks reach the phone through its
        /// BaseDevice.
        /// </summary>
        private PelmeVia device;
        /// <summary>
        /// Used only for scanning and for removing the backup password; FullWipe and PartWipe never
        /// pass it to a wipe task.
        /// </summary>
        private SmartDevice smartDev;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="device"></param>
        public IOSWipeManager(PelmeVia device, SmartDevice smartDev)
        {
            this.device = device;
            this.smartDev = smartDev;
        }

        /// <summary>
        /// Full wipe: the WipeCategory flags select the steps and the partial-wipe flags are passed
        /// as 0. As a result, only WipeAll and the Restore branch of FillData can act. The task is
        /// already running when it is returned.
        /// </summary>
        public IAsyncTask FullWipe(WipeLevel level, WipeCategory category, SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state)
        {
            WipeTask syncTask = new WipeTask(device, WipeType.WipeAll, level, category, 0, callback, stepChanged, state);
            syncTask.Start();
            return syncTask;
        }

        /// <summary>
        /// Partial wipe: category is passed as 0, so only WipeSome and the RebootEfficient branch
        /// of FillData can act. A somecategory of exactly RebootEfficient skips WipeSome and goes
        /// straight to FillData.
        /// </summary>
        public IAsyncTask PartWipe(WipeLevel level, WipeSomeCategory somecategory, SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state)
        {
            WipeTask syncTask = new WipeTask(device, WipeType.WipeSome, level, 0, somecategory, callback, stepChanged, state);
            syncTask.Start();
            return syncTask;
        }
        /// <summary>
        /// Scanning runs against the SmartDevice given to the constructor, not the PelmeVia used
        /// by the wipe tasks.
        /// </summary>
        public IAsyncTask ScanAll(SyncCompletedHandler callback, ITaskProgresser progress)
        {
            // Start queues the scan on a pool thread, so this returns while the scan is still
            // running.
            ScanTask syncTask = new ScanTask(smartDev, callback, progress);
            syncTask.Start();
            return syncTask;
        }

        /// <summary>
        /// Returns true only when ClearPassword reports 0; any other code becomes false and the
        /// code itself is not passed on.
        /// </summary>
        public bool DeEncryBackup(string backupPassword)
        {
            bool bRet = true;
            BackupAndRestore iBackup = new BackupAndRestore(smartDev);
            bRet = iBackup.ClearPassword(backupPassword) == 0;
            return bRet;
        }
      
        /// <summary>
        /// Runs one wipe request on a pool thread. The chosen flags fix the step count before the
        /// task starts, and each selected step reports to one StepsProgress. Sub-operation objects
        /// are kept in fields so that Cancel can stop the one currently running.
        /// </summary>
        class WipeTask : AsyncExecuteTask
        {
            #region 变量
            private PelmeVia iOSDevice; //iPhone设备管理类
            private WipeLevel level;
            private WipeCategory category;
            private WipeSomeCategory somecategory;
            private WipeType wipetype;
            private SyncCompletedHandler callback;
            private WipeStepChangedEventHandler stepChanged;
            private object state;

            /// <summary>
            /// Number of selected steps from GetSteps; OnExecute raises it to 1 when it is zero.
            /// </summary>
            private int progress_steps;
            /// <summary>
            /// Set by Cancel and read before each step starts; a step that is already running is
            /// stopped through its own object instead.
            /// </summary>
            private bool bCancel;

            /// <summary>
            /// Created only when FillData begins its restore step and null until then, which is why
            /// Cancel checks it before signalling.
            /// </summary>
            private WipeData wipe;

            private string Backuppath;
            /// <summary>
            /// Replaced by a fresh instance at every partial-wipe data step.
            /// </summary>
            private WipeDelData wipeDelData;
            /// <summary>
            /// Created only in the settings-reset step of WipeAll so that Cancel can stop that
            /// reset.
            /// </summary>
            private ResetSettingData reset;
            
            /// <summary>
            /// Last step reported to stepChanged, sent as the previous step in the next event; it
            /// starts at 0.
            /// </summary>
            private WipeStep oldStep;
            /// <summary>
            /// Built in the constructor and used by the RestoreiDevice step; Cancel calls CancelDel
            /// on this instance. It stays null if the constructor's try block fails before reaching
            /// it.
            /// </summary>
            private BackupAndRestore iBackup; //备份控制
            /// <summary>
            /// Created only in the iTunes backup step; Cancel passes true to its SetCancel.
            /// </summary>
            private WipeiTunesBackup wipebackup;


            #endregion

            /// <summary>
            /// FullWipe and PartWipe pass 0 for whichever flag set does not apply. GetSteps counts
            /// bits in both sets, so the total comes from the set in use.
            /// </summary>
            public WipeTask(PelmeVia iOSDevice, WipeType type, WipeLevel level, WipeCategory category,WipeSomeCategory somecategory , SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state)
                : base(false, state, callback)
            {
                this.wipetype = type;  
                this.somecategory = somecategory;
                this.iOSDevice = iOSDevice;
                this.level = level;
                this.category = category;
                this.callback = callback;
                this.stepChanged = stepChanged;
                this.state = state;
                this.wipe = null;
                this.reset = null ;
                this.wipebackup = null;

                // GetSteps reads category and somecategory, so it must run after both fields are
                // assigned. TotalTasks is taken from its result.
                progress_steps = GetSteps();

                TotalTasks = progress_steps;

                // Failures while reading BaseDevice are only traced. The task is still built, with
                // Backuppath, wipeDelData or iBackup possibly left unset, and Start can still be
                // called.
                try
                {
                    // Backup folder for this device: BackupDir joined with the device UDID.
                    this.Backuppath = Path.Combine(iOSDevice.BaseDevice.BackupDir, iOSDevice.BaseDevice.UDID);
                    this.wipeDelData = new WipeDelData(iOSDevice.BaseDevice);
                    this.oldStep = 0;
                    iBackup = new BackupAndRestore(iOSDevice.BaseDevice);
                }
                catch (System.Exception e)
                {
                    Trace.WriteLine("Inital wip error");
                    Trace.WriteLine(e);
                } 
            }
            public override void Cancel()
            {
                // Cancel zeroes TotalTasks and sets bCancel so that no further step starts. It
                // then signals each sub-operation already created; those still null have not
                // started and need no signal.
                TotalTasks = 0;
                this.bCancel = true;
                if (wipe != null)
                {
                    wipe.SetStopWipeData();
                }
                if (reset != null)
                {
                    reset.SetStopReset();
                }
                if (iBackup != null)
                {
                    iBackup.CancelDel();
                }
                if (wipebackup != null)
                {
                    wipebackup.SetCancel(true);
                }               
            }

            protected int GetSteps()
            {
                int nCount = 0;

                //完全擦除
                if (((int)(this.category & WipeCategory.Data) == 2))
                {
                    // Each test masks one flag and compares the result with that flag's bit value.
                    // Example: with Data and Media set, (2)&2 == 2 and (4)&4 == 4, so the count is
                    // 2. BackupEncry, FindMyiPhone, iTunesBackup and bit 4096 are handled by the
                    // wipe paths but are not tested here, so they add no step.
                    nCount++;
                }

                if (((int)(this.category & WipeCategory.Media) == 4))
                {
                    nCount++;
                }

                if (((int)(this.category & WipeCategory.Photo) == 8))
                {
                    nCount++;
                }

                if (((int)(this.category & WipeCategory.Setting) == 16))
                {
                    nCount++;
                }
                if (((int)(this.category & WipeCategory.Restore) == 32))
                {
                    nCount++;
                }
                //部分擦除
                if (((int)(this.somecategory & WipeSomeCategory.Contacts) == 2))
                {
                    // Partial-wipe flags are counted the same way. Both sets are summed, but the
                    // callers leave one of them at 0. Example: Contacts and Notes set gives 2.
                    nCount++;
                }
                if (((int)(this.somecategory & WipeSomeCategory.Messages) == 4))
                {
                    nCount++;
                }
                if (((int)(this.somecategory & WipeSomeCategory.CallHistory) == 8))
                {
                    nCount++;
                }
                if (((int)(this.somecategory & WipeSomeCategory.CalendarandReminder) == 16))
                {
                    nCount++;
                }
                if (((int)(this.somecategory & WipeSomeCategory.Notes) == 32))
                {
                    nCount++;
                }
                if (((int)(this.somecategory & WipeSomeCategory.VoiceMemo) == 64))
                {
                    nCount++;
                }
                if (((int)(this.somecategory & WipeSomeCategory.SafariBookmark) == 128))
                {
                    nCount++;
                }
                if (((int)(this.somecategory & WipeSomeCategory.Photo) == 256))
                {
                    nCount++;
                }
                if (((int)(this.somecategory & WipeSomeCategory.App) == 512))
                {
                    nCount++;
                }
                if (((int)(this.somecategory & WipeSomeCategory.RestoreiDevice) == 1024))
                {
                    nCount++;
                }
                if (((int)(this.somecategory & WipeSomeCategory.RebootEfficient) == 2048))
                {
                    nCount++;
                }

                return nCount;
            }

            #region ISyncTask Members

            public void Start()
            {
                // Reports 0 progress on the calling thread, then queues the work so that Start
                // returns at once.
                this.OnProgress(0);
                ThreadPool.QueueUserWorkItem(OnWork);

            }

            protected void OnWork(object state)
            {
                // Pool-thread entry point; the state argument from QueueUserWorkItem is ignored
                // and the inherited Execute does the work.
                this.Execute();
            }


            #endregion

            protected override void OnExecute()
            {
                // Picks the wipe path from wipetype and always passes the result to FillData.
                // Example: a full wipe with category exactly Restore skips WipeAll and leaves bRet
                // true, so FillData runs the restore. Restore combined with other flags runs
                // WipeAll first, and FillData restores only if WipeAll returned true.
                bool bRet = true;

                if (progress_steps == 0)
                {
                    // A request with no counted flags would give StepsProgress zero steps, so 1 is
                    // used instead.
                    progress_steps = 1;
                }
                StepsProgress progress = new StepsProgress(this, progress_steps);
                // Resets the previous-step value so that the first step event reports 0 as its
                // predecessor.
                oldStep = 0;


                //完全擦除
                if (wipetype == WipeType.WipeAll && (category != WipeCategory.Restore))
                {
                    bRet = WipeAll(progress);
                }
                //部分擦除
                else if (wipetype == WipeType.WipeSome && somecategory != WipeSomeCategory.RebootEfficient)
                {
                    bRet = WipeSome(progress);
                }

                // FillData runs after whichever path was taken, or after none, and also fires the
                // task's Cancelled result when needed.
                FillData(bRet, progress);
            }

            /// <summary>
            /// 部分擦除
            /// </summary>
            private bool WipeSome(IProgress progress)
            {
                // Runs each selected partial-wipe step in a fixed order, and each step checks
                // bCancel before it starts. Every step that runs reassigns bRet, and bRet is not
                // checked before the next step. So a failure does not stop later steps, and the
                // value returned is the result of the last step run (true if none ran).
                bool bRet = true;

                // The Find My iPhone check reports on the task itself, not on the step progress:
                // Failed when the feature is on, Success when it is off. Nothing is reported if
                // Cancel arrived during the read, and later steps run in every case.
                if (((int)(somecategory & WipeSomeCategory.FindMyiPhone) == 16384) && (!this.bCancel))
                {
                    SetWipeStep(WipeStep.FindMyiPhone);
                    bool bState = iOSDevice.BaseDevice.FindMyiPhone;
                    if (!this.bCancel)
                    {
                        if (bState == true)
                        {
                            this.SyncResult = SyncResult.Failed;
                            this.FireComplete();
                            bRet = false;
                        }
                        else
                        {
                            this.SyncResult = SyncResult.Success;
                            this.FireComplete();
                            bRet = true;
                        }
                    }
                }

                //联系人
                if (((int)(somecategory & WipeSomeCategory.Contacts) == 2) && (!this.bCancel))
                {
                    // Each data step follows one pattern: announce the step, erase one
                    // RecoverDataType through a new WipeDelData, set the progress result from the
                    // returned bool, log it, and fire completion on the shared progress.
                    SetWipeStep(WipeStep.WipeSomeContacts);
                    this.wipeDelData = new WipeDelData(iOSDevice.BaseDevice);
                    bRet = this.wipeDelData.StartEraserDelData(RecoverDataType.IDT_CONTACTS, progress);

                    if (bRet)
                    {
                        progress.SyncResult = SyncResult.Success;
                        Loger.WriteLine("WipeSomeCategory.Contacts  Success", LogLevel.DEBUG);
                    }
                    else
                    {
                        progress.SyncResult = SyncResult.Failed;
                        Loger.WriteLine("WipeSomeCategory.Contacts  failed", LogLevel.DEBUG);
                    }
                    // FireComplete on the shared progress closes this step once, after either
                    // success or failure.
                    progress.FireComplete();

                }
                //短信
                if (((int)(somecategory & WipeSomeCategory.Messages) == 4) && (!this.bCancel))
                {
                    SetWipeStep(WipeStep.WipeSomeMessages);
                    this.wipeDelData = new WipeDelData(iOSDevice.BaseDevice);
                    bRet = this.wipeDelData.StartEraserDelData(RecoverDataType.IDT_MESSAGE, progress);

                    if (bRet)
                    {
                        progress.SyncResult = SyncResult.Success;
                        Loger.WriteLine("WipeSomeCategory.Messages  Success", LogLevel.DEBUG);
                    }
                    else
                    {
                        progress.SyncResult = SyncResult.Failed;
                        Loger.WriteLine("WipeSomeCategory.Messages  Failed", LogLevel.DEBUG);
                    }
                    progress.FireComplete();
                }
                //通话记录
                if (((int)(somecategory & WipeSomeCategory.CallHistory) == 8) && (!this.bCancel))
                {
                    SetWipeStep(WipeStep.WipeSomeCallHistory);
                    this.wipeDelData = new WipeDelData(iOSDevice.BaseDevice);
                    bRet = this.wipeDelData.StartEraserDelData(RecoverDataType.IDT_RECENTCALL, progress);

                    if (bRet)
                    {
                        progress.SyncResult = SyncResult.Success;
                        Loger.WriteLine("WipeSomeCategory.CallHistory  Success", LogLevel.DEBUG);
                    }
                    else
                    {
                        progress.SyncResult = SyncResult.Failed;
                        Loger.WriteLine("WipeSomeCategory.CallHistory  Failed", LogLevel.DEBUG);
                    }
                    progress.FireComplete();
                }
                //日历和提醒事项
                if (((int)(somecategory & WipeSomeCategory.CalendarandReminder) == 16) && (!this.bCancel))
                {
                    // Calendar entries and reminders share one step and the single IDT_CALENDAR
                    // data type.
                    SetWipeStep(WipeStep.WipeSomeCalendarandReminder);
                    this.wipeDelData = new WipeDelData(this.iOSDevice.BaseDevice);
                    bRet = this.wipeDelData.StartEraserDelData(RecoverDataType.IDT_CALENDAR, progress);

                    if (bRet)
                    {
                        progress.SyncResult = SyncResult.Success;
                        Loger.WriteLine("WipeSomeCategory.CalendarAndReminder  Success", LogLevel.DEBUG);
                    }
                    else
                    {
                        progress.SyncResult = SyncResult.Failed;
                        Loger.WriteLine("WipeSomeCategory.CalendarAndReminder  Failed", LogLevel.DEBUG);
                    }
                    progress.FireComplete();
                }
                //备忘录
                if (((int)(somecategory & WipeSomeCategory.Notes) == 32) && (!this.bCancel))
                {
                    SetWipeStep(WipeStep.WipeSomeNotes);
                    this.wipeDelData = new WipeDelData(iOSDevice.BaseDevice);
                    bRet = this.wipeDelData.StartEraserDelData(RecoverDataType.IDT_NOTES, progress);

                    if (bRet)
                    {
                        progress.SyncResult = SyncResult.Success;
                        Loger.WriteLine("WipeSomeCategory.Notes  Success", LogLevel.DEBUG);
                    }
                    else
                    {
                        progress.SyncResult = SyncResult.Failed;
                        Loger.WriteLine("WipeSomeCategory.Notes  Failed", LogLevel.DEBUG);
                    }
                    progress.FireComplete();
                }
                //语音备忘录
                if (((int)(somecategory & WipeSomeCategory.VoiceMemo) == 64) && (!this.bCancel))
                {
                    SetWipeStep(WipeStep.WipeSomeVoiceMemo);
                    this.wipeDelData = new WipeDelData(iOSDevice.BaseDevice);
                    bRet = this.wipeDelData.StartEraserDelData(RecoverDataType.IDT_VOICEMEMO, progress);

                    if (bRet)
                    {
                        progress.SyncResult = SyncResult.Success;
                        Loger.WriteLine("WipeSomeCategory.VoiceMemo  Success", LogLevel.DEBUG);
                    }
                    else
                    {
                        progress.SyncResult = SyncResult.Failed;
                        Loger.WriteLine("WipeSomeCategory.VoiceMemo  Failed", LogLevel.DEBUG);
                    }

                    progress.FireComplete();
                }
                //Safari书签历史
                if (((int)(somecategory & WipeSomeCategory.SafariBookmark) == 128) && (!this.bCancel))
                {
                    // Announced to stepChanged as WipeAppSafariBookmarkHistory; the data type
                    // erased is IDT_WEBBOOKMARK.
                    SetWipeStep(WipeStep.WipeAppSafariBookmarkHistory);
                    this.wipeDelData = new WipeDelData(iOSDevice.BaseDevice);
                    bRet = this.wipeDelData.StartEraserDelData(RecoverDataType.IDT_WEBBOOKMARK, progress);

                    if (bRet)
                    {
                        progress.SyncResult = SyncResult.Success;
                        Loger.WriteLine("WipeSomeCategory.SafariBookmark  Success", LogLevel.DEBUG);
                    }
                    else
                    {
                        progress.SyncResult = SyncResult.Failed;
                        Loger.WriteLine("WipeSomeCategory.SafariBookmark  Failed", LogLevel.DEBUG);
                    }

                    progress.FireComplete();
                }
                //照片
                if (((int)(somecategory & WipeSomeCategory.Photo) == 256) && (!this.bCancel))
                {
                    // Photos are erased here through WipeDelData with IDT_Photo, not through the
                    // directory removal that WipePhoto performs in the full wipe.
                    SetWipeStep(WipeStep.WipeSomePhoto);
                    string PhotoLibPath = Path.Combine(iOSDevice.BaseDevice.PhotoLibraryPath, iOSDevice.BaseDevice.UDID);
                    this.wipeDelData = new WipeDelData(iOSDevice.BaseDevice);
                    bRet = this.wipeDelData.StartEraserDelData(RecoverDataType.IDT_Photo, progress);
                    if (bRet)
                    {
                        Loger.WriteLine("WipeSomeCategory.Photo  success", LogLevel.DEBUG);                        
                        progress.SyncResult = SyncResult.Success;
                    }
                    else
                    {
                        Loger.WriteLine("WipeSomeCategory.Photo  failed", LogLevel.DEBUG);
                        progress.SyncResult = SyncResult.Failed;
                    }

                    progress.FireComplete();
                }

                //App数据
                if (((int)(somecategory & WipeSomeCategory.App) == 512) && (!this.bCancel))
                {
                    // App data is erased by AppManger.EraserScanApp and announced as
                    // WipeStep.WipeData, the same step value the full wipe uses when deleting
                    // apps.
                    SetWipeStep(WipeStep.WipeData);
                    AppManger appManger = new AppManger(iOSDevice.BaseDevice);
                    bRet = appManger.EraserScanApp(progress);

                    if (bRet)
                    {
                        progress.SyncResult = SyncResult.Success;
                        Loger.WriteLine("WipeSomeCategory.App  Success", LogLevel.DEBUG);
                    }
                    else
                    {
                        progress.SyncResult = SyncResult.Failed;
                        Loger.WriteLine("WipeSomeCategory.App  Failed", LogLevel.DEBUG);
                    }
                    progress.FireComplete();
                }

                //iTunes备份擦除
                if (((int)(somecategory & WipeSomeCategory.iTunesBackup) == 8192) && (!this.bCancel))
                {
                    SetWipeStep(WipeStep.WipeItunesbackup);
                    // The WipeiTunesBackup instance is stored in a field before it starts so that
                    // Cancel can call SetCancel on it mid-erase.
                    this.wipebackup = new WipeiTunesBackup(iOSDevice.BaseDevice);
                    int nRet = wipebackup.StartEraseriTunesBackup(progress);
                    // This step gets an int code rather than a bool, so unlike the other partial
                    // steps it can report Cancelled through the progress. The codes are 0 success,
                    // -3 cancelled, -1 partial failure and -2 total failure. Any other value is
                    // reported as Failed with ErrorCode and ErrorText left as they were.
                    if (nRet == 0)
                    {
                        progress.SyncResult = SyncResult.Success;
                        progress.ErrorCode = 0;
                        Loger.WriteLine("WipeSomeCategory.iTunesBackup  Success", LogLevel.DEBUG);
                    }
                    else if (nRet == -3)
                    {
                        progress.ErrorCode = -3;
                        progress.ErrorText = "Cancelled";
                        progress.SyncResult = SyncResult.Cancelled;
                        Loger.WriteLine("WipeSomeCategory.iTunesBackup  Cancelled", LogLevel.DEBUG);
                    }
                    else 
                    {
                        if (nRet == -1)
                        {
                            progress.ErrorCode = -1;
                            progress.ErrorText = "Some Failed";
                        }
                        else if (nRet == -2)
                        {
                            progress.ErrorCode = -2;
                            progress.ErrorText = "All Failed";
                        }
                        progress.SyncResult = SyncResult.Failed;
                        Loger.WriteLine("WipeSomeCategory.iTunesBackup  Failed", LogLevel.DEBUG);
                    }
                                       


                    progress.FireComplete();

                }

                //恢复设备
                if (((int)(somecategory & WipeSomeCategory.RestoreiDevice) == 1024) && (!this.bCancel))
                {
                    SetWipeStep(WipeStep.WipeSomeRestoreiDevice);
                    // Uses the iBackup built in the constructor, so Cancel's CancelDel reaches it.
                    // The backup source is the device's BackupDir, and the third argument is
                    // empty.
                    bRet = this.iBackup.Restore(wipetype, iOSDevice.BaseDevice.BackupDir, string.Empty, progress);

                    if (bRet)
                    {
                        progress.SyncResult = SyncResult.Success;
                        Loger.WriteLine("WipeSomeCategory.RestoreiDevice  Success", LogLevel.DEBUG);
                    }
                    else
                    {
                        progress.SyncResult = SyncResult.Failed;
                        Loger.WriteLine("WipeSomeCategory.RestoreiDevice  Failed", LogLevel.DEBUG);
                    }


                    progress.FireComplete();
                }
                //照片库备份
                if ((((int)somecategory & 4096) == 4096) && (!this.bCancel))
                {
                    // Bit 4096 has no named flag in this test. It restores the photo library from
                    // PhotoLibrarydir joined with the device UDID and is announced as
                    // WipeRebootEfficient.
                    Loger.WriteLine("Start RebootEfficient", LogLevel.DEBUG);
                    SetWipeStep(WipeStep.WipeRebootEfficient);
                    // This local instance hides the iBackup field, so Cancel's CancelDel signals
                    // the field's instance, not this one.
                    BackupAndRestore iBackup = new BackupAndRestore(iOSDevice.BaseDevice);

                    string PhotoLibPath = Path.Combine(iBackup.PhotoLibrarydir, iOSDevice.BaseDevice.UDID);
                    bRet = iBackup.RestorePhotoLibrary(PhotoLibPath, progress);

                    if (bRet)
                    {
                        progress.SyncResult = SyncResult.Success;
                        Loger.WriteLine("RebootEfficient Success", LogLevel.DEBUG);
                    }
                    else
                    {
                        progress.SyncResult = SyncResult.Failed;
                        // On failure the error text is the Sync folder path, stored on both the
                        // step progress and the task. Example: a PhotoLibPath of C:\lib\abc gives
                        // C:\lib\abc\PhotoData\Sync.
                        string path = PhotoLibPath + @"\PhotoData\Sync";
                        progress.ErrorText = path;
                        this.errorText = path;
                        Loger.WriteLine("PhotoLibrary copy failed!", LogLevel.DEBUG);
                        Loger.WriteLine("PhotoLibrary path: " + progress.ErrorText, LogLevel.DEBUG);
                    }

                    progress.FireComplete();
                }

                return bRet;
            }

            /// <summary>
            /// 完全擦除
            /// </summary>
            private bool WipeAll(IProgress progress)
            {
                // Runs the selected full-wipe steps in a fixed order. Unlike WipeSome, every step
                // needs bRet still true and no cancel, so the first failure skips all later steps
                // and is returned. Example: with Find My iPhone on, bRet becomes false, and the
                // data, media, photo and settings steps are skipped, as is FillData's Restore
                // branch.
                bool bRet = true;

                //备份加密
                if (((int)(category & WipeCategory.BackupEncry) == 1))
                {
                    if (bRet && (!this.bCancel))
                    {
                        // The BackupEncry value is read from the device and reported on the task:
                        // 0 is Success, and any other value is Failed with that value as
                        // ErrorCode. A cancel during the read leaves bRet true and reports
                        // nothing.
                        this.SetWipeStep(WipeStep.WipeStart);
                        int nRet = iOSDevice.BaseDevice.BackupEncry;
                        if (!this.bCancel)
                        {
                            if (nRet == 0)
                            {
                                this.SyncResult = SyncResult.Success;
                                this.FireComplete();
                                bRet = true;
                            }
                            else
                            {
                                this.SyncResult = SyncResult.Failed;
                                this.ErrorCode = nRet;
                                this.FireComplete();
                                bRet = false;
                            }
                        }
                    }
                }

                if (((int)(category & WipeCategory.FindMyiPhone) == 64))
                {
                    if (bRet && (!this.bCancel))
                    {
                        SetWipeStep(WipeStep.FindMyiPhone);
                        // Same check as in the partial wipe, but here an enabled Find My iPhone
                        // sets bRet false and so blocks every later step.
                        bool bState = iOSDevice.BaseDevice.FindMyiPhone;
                        if (!this.bCancel)
                        {
                            if (bState == true)
                            {
                                this.SyncResult = SyncResult.Failed;
                                this.FireComplete();
                                bRet = false;
                            }
                            else
                            {
                                this.SyncResult = SyncResult.Success;
                                this.FireComplete();
                                bRet = true;
                            }
                        }
                    }
                }


                //擦除数据
                if (((int)(this.category & WipeCategory.Data) == 2))
                {
                    if (bRet && (!this.bCancel))
                    {
                        SetWipeStep(WipeStep.WipeData);
                        AppManger appManger = new AppManger(this.iOSDevice.BaseDevice);
                        // The app list is fetched on this AppManger instance before DelAllApps
                        // runs on it.
                        appManger.GetAppList();
                        bRet = appManger.DelAllApps(progress);

                        if (bRet)
                        {
                            progress.SyncResult = SyncResult.Success;
                        }
                        else
                        {
                            progress.SyncResult = SyncResult.Failed;
                        }

                        progress.FireComplete();
                    }
                }

                //擦除媒体资料库
                if (((int)(this.category & WipeCategory.Media) == 4))
                {
                    if (bRet && (!this.bCancel))
                    {
                        this.SetWipeStep(WipeStep.WipeMeida);
                        WipeMedia media = new WipeMedia(this.iOSDevice.BaseDevice);
                        bRet = media.DelAllMedia(progress);

                        if (!bRet)
                        {
                            progress.SyncResult = SyncResult.Failed;
                        }
                        else
                        {
                            progress.SyncResult = SyncResult.Success;
                        }

                        // Progress is forced to 100 before completion because DelAllMedia returns
                        // early on failure, before it reaches 100.
                        progress.OnProgress(100);
                        progress.FireComplete();
                    }
                }

                //擦除照片资料库
                if (((int)(this.category & WipeCategory.Photo) == 8))
                {
                    if (bRet && (!this.bCancel))
                    {
                        this.SetWipeStep(WipeStep.WipePhoto);
                        WipePhoto photo = new WipePhoto(this.iOSDevice.BaseDevice);
                        bRet = photo.DelAllPhoto(progress);

                        if (bRet)
                        {
                            progress.SyncResult = SyncResult.Success;
                        }
                        else
                        {
                            progress.SyncResult = SyncResult.Failed;
                        }

                        // Forced to 100 for the same reason as in the media step, since
                        // DelAllPhoto can return before reaching 100.
                        progress.OnProgress(100);
                        progress.FireComplete();
                    }

                }

                //恢复出厂设置
                if (((int)(this.category & WipeCategory.Setting) == 16))
                {
                    if (bRet && (!this.bCancel))
                    {
                        this.SetWipeStep(WipeStep.WipeResetAllSettings);
                        WipeUpdateSoft delupdatesoft = new WipeUpdateSoft(iOSDevice.BaseDevice);
                        // The WipeUpdateSoft result is only logged and does not change bRet or the
                        // step result.
                        bool bUpdateSoft = delupdatesoft.StartDelUpdateSoft();
                        if (bUpdateSoft)
                        {
                            Loger.WriteLine("Delete update sys success", LogLevel.DEBUG);
                        }
                        else
                        {
                            Loger.WriteLine("Delete update sys failed", LogLevel.DEBUG);
                        }

                        // reset is stored in the field before ResetiPhoneData runs, so Cancel can
                        // call SetStopReset during the reset.
                        this.reset = new ResetSettingData(this.iOSDevice.BaseDevice);
                        bRet = this.reset.ResetiPhoneData(progress);

                        if (bRet)
                        {
                            progress.SyncResult = SyncResult.Success;
                        }
                        else if (bCancel)
                        {
                            // A failed reset after Cancel is reported as Cancelled rather than
                            // Failed.
                            progress.SyncResult = SyncResult.Cancelled;
                        }
                        else
                        {
                            progress.SyncResult = SyncResult.Failed;
                        }

                        progress.FireComplete();
                    }
                }

                return bRet;

            }

            /// <summary>
            /// 还原恢复模式
            /// </summary>
            /// <param name="bRet"></param>
            /// <param name="progress"></param>
            /// <returns></returns>
            private bool FillData(bool bRet, StepsProgress progress)
            {
                //恢复出厂设置或者完全擦除－恢复模式
                if (((int)(this.somecategory & WipeSomeCategory.RebootEfficient) == 2048) 
                    || (((int)(this.category & WipeCategory.Restore) == 32) && bRet != false))
                {
                    // The restore step runs in two cases: when the RebootEfficient bit is set,
                    // whatever bRet is, or when the Restore bit is set and the chosen wipe path
                    // returned true. A cancel before this point skips the restore.
                    if (!this.bCancel)
                    {
                        Loger.WriteLine("Start FillData", LogLevel.DEBUG);

                        //还原设备数据
                        SetWipeStep(WipeStep.WipeRestore);
                        // The WipeData instance is stored before it starts so Cancel can call
                        // SetStopWipeData during the restore.
                        this.wipe = new WipeData(iOSDevice.BaseDevice);
                        // StartWipeData's result replaces bRet; progress is forced to 100 before
                        // the step's completion fires.
                        bRet = this.wipe.StartWipeData(this.level, progress,this.wipetype);
                        progress.OnProgress(100);
                        progress.FireComplete();

                        Loger.WriteLine("Fill Data complete", LogLevel.DEBUG);
                    }
                }
                // After a cancel, the task reports Cancelled only when bRet is true; a cancel with
                // bRet false fires nothing here. OnExecute does not use the returned value.
                if (this.bCancel)
                {
                    if (bRet)
                    {
                        this.SyncResult = SyncResult.Cancelled;
                        this.FireComplete();
                    }
                }
                return bRet;
            }

            #region Private Method

            private void SetWipeStep(WipeStep curstep)
            {
                #region MyRegion

                // The event carries the previous and current step. oldStep advances only when a
                // handler is attached, so with no handler it stays 0. Example: Contacts followed
                // by Notes produces a second event of (WipeSomeContacts, WipeSomeNotes).
                if (this.stepChanged != null)
                {
                    WipeStepChangedEventArgs e = new WipeStepChangedEventArgs(oldStep, curstep);
                    this.stepChanged(this, e);
                    oldStep = curstep;
                }
                #endregion
            }
            #endregion
        }
        #region 侦测
      
        /// <summary>
        /// Scan task: WipeScan calls ScanCallBack for each result, and each call appends a ScanMode
        /// to scanDatas. When StartScanAll returns, the collected list goes to the caller's
        /// callback marked Success or Failed.
        /// </summary>
        class ScanTask : AsyncExecuteTask
        {
            #region 变量

            SmartDevice device;
            SyncCompletedHandler scanCallBack;
            ITaskProgresser progress;
            /// <summary>
            /// Folder passed to StartScanAll: BackupDir, a backslash, then the device UUID.
            /// </summary>
            string backupDir = "";

            /// <summary>
            /// Filled by ScanCallBack during the scan and handed to the completion event when the
            /// scan ends.
            /// </summary>
            List<ScanMode> scanDatas = new List<ScanMode>();
            #endregion
            public ScanTask(SmartDevice dev, SyncCompletedHandler callback,ITaskProgresser progress)
                : base(null)
            {
                device = dev;
                scanCallBack = callback;
                this.progress = progress;
                backupDir = dev.BackupDir+"\\"+dev.UUID;
            }

            public void Start()
            {
                // Same start pattern as WipeTask: report progress 0, then run the scan on a pool
                // thread.
                this.OnProgress(0);
                ThreadPool.QueueUserWorkItem(OnWork);
            }

            /// <summary>
            /// 扫描线程
            /// </summary>
            /// <param name="state"></param>
            protected void OnWork(object state)
            {
                this.Execute();
            }
            #region AsyncExecuteTask Members
            /// <summary>
            /// 执行扫描
            /// </summary>
            protected override void OnExecute()
            {
                // The progresser is passed through an as-cast, so one that does not implement
                // IProgress reaches StartScanAll as null. The completion callback is invoked
                // directly, with error code 0 and empty text in both outcomes. With no callback,
                // the results are dropped.
                WipeScan scan = new WipeScan(device);
                bool bRet = scan.StartScanAll(backupDir, new ScanCountAndProgress(this.ScanCallBack), this.progress as IProgress);
                if (bRet)
                {
                    if (scanCallBack != null)
                    {
                        scanCallBack(this, new SyncCompletedEventArgs(this.scanDatas, SyncResult.Success, 0, string.Empty));
                    }
                }
                else
                {
                    if (scanCallBack != null)
                    {
                        scanCallBack(this, new SyncCompletedEventArgs(this.scanDatas, SyncResult.Failed, 0, string.Empty));
                    }
                }
            }
            #endregion

            private int ScanCallBack(RecoverDataType datatype, int counts, int nProgress, int nSize, string scaninfoone, string scaninfotwo)
            {
                // Delegate target for WipeScan: stores the values of each call as one entry, and
                // the method always returns 0.
                this.scanDatas.Add(new ScanMode
                {
                    DataType = datatype,
                    Counts = counts,
                    Progress = nProgress,
                    ScanInfoOne = scaninfoone,
                    ScanInfoTwo = scaninfotwo,
                    Size = nSize
                });
                return 0;
            }
        }
        #endregion
    }
}
