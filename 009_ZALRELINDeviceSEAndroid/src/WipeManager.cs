/*
 * Implements full-device wiping for Android: FullWipe builds a WipeTask, starts it and hands it
 * back to the caller as an IAsyncTask. The task's OnWork runs WipeAll, which walks the selected
 * WipeCategory flags in a fixed order: apps, music and video, photos, SD card, privacy data, then
 * factory reset. Each stage raises a step-changed event and reports progress. A stage runs only
 * while every earlier stage has succeeded and Cancel has not been called, so the first failure
 * skips all later stages. PartWipe and DeEncryBackup throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.Threading;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Android.Protocols;

namespace ZALRELIN.Device.SEAndroid {
    public class WipeManager : IWipeManager {
        private AndroidDevice device;

        internal WipeManager(AndroidDevice device) {
            this.device = device;
        }

        #region IWipeManager Members

        /// <summary>
        /// level is not passed on; only category decides which stages run.
        /// </summary>
        public IAsyncTask FullWipe(WipeLevel level, WipeCategory category, SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state) {
            WipeTask task = new WipeTask(device, category, callback, stepChanged, state);
            task.Start(false);
            return task;
        }

        public IAsyncTask PartWipe(WipeLevel level, WipeSomeCategory somecategory, SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state) {
            throw new NotSupportedException();
        }

        public bool DeEncryBackup(string backupPassword) {
            throw new NotSupportedException();
        }

        #endregion

        #region WipeTask
        class WipeTask : AsyncTask {
            private AndroidDevice device;
            private WipeCategory category;
            private SyncCompletedHandler callback;
            private WipeStepChangedEventHandler stepChanged;
            private object state;
            /// <summary>
            /// Set by Cancel and read by WipeAll before each stage and inside each SD card polling
            /// loop; once a stage is running, it otherwise continues to its end.
            /// </summary>
            private bool bCancel = false;
            /// <summary>
            /// Holds the previous step passed to stepChanged; for the first event it has WipeStep's
            /// default value.
            /// </summary>
            private WipeStep oldStep;
            public WipeTask(AndroidDevice device, WipeCategory category, SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state) : base(callback, state) {
                this.device = device;
                this.category = category;
                this.callback = callback;
                this.stepChanged = stepChanged;
                this.state = state;
            }

            public override void Cancel() {
                bCancel = true;
            }

            /// <summary>
            /// Returns false as soon as a stage fails, and every later stage is then skipped
            /// because each one checks result first. After Cancel, each selected stage still
            /// reports progress 100 (Privacy reports 99), and result stays true unless a cancel
            /// request itself failed.
            /// </summary>
            private bool WipeAll() {

                bool result = true;
                //indicate "other apps should be clear"
                if((category & WipeCategory.App) == WipeCategory.App) {
                    if(result) {
                        if(bCancel == false) {
                            SetWipeStep(WipeStep.WipeAppData);
                            IAsyncTask task_apps = ((IMobileReadSync)device.AppManager.Applications).Load(null, null);
                            result = task_apps.WaitDone();
                            if(result) {
                                List<IDeviceAppItem> items = new List<IDeviceAppItem>();
                                // System apps are filtered out first, so the progress below is
                                // computed over the removable apps only.
                                for(int i = 0; i < device.AppManager.Applications.Count; i++) {
                                    if(device.AppManager.Applications[i].IsSystem) {
                                        //system app can't be deleted
                                        continue;
                                    }
                                    items.Add((IDeviceAppItem)device.AppManager.Applications[i]);
                                }
                                string ret = String.Empty;
                                for(int i = 0; i < items.Count; i++) {
                                    try {
                                        // Each app's data is cleared over adb, then the app is
                                        // deleted and saved. The ClearAppData and Save results do
                                        // not feed into result. An exception for one app,
                                        // including the device exceptions that ClearAppData
                                        // throws, skips the rest of that app's steps but not the
                                        // remaining apps.
                                        ClearAdbHelper.ClearAppData(this, items[i].PackageName, this.device.DeviceInfo.PSN, out ret);
                                        ((IDataItem)items[i]).Delete();
                                        bool saveResult = ((IMobileItemSync)items[i]).Save(null, null).WaitDone();
                                        // Integer percentage: with 3 apps the values are 33, 66
                                        // and 100. An app whose steps threw reports nothing.
                                        OnProgress(((i + 1) * 100) / items.Count);
                                    } catch {
                                    }
                                }
                            }
                        }
                        // Also reached when the app list failed to load or after a cancel, so this
                        // stage always ends at 100.
                        OnProgress(100);
                    }
                }
                //indicate "music"
                if((category & WipeCategory.Music) == WipeCategory.Music) {
                    if(result) {
                        if(bCancel == false) {
                            SetWipeStep(WipeStep.FormatMusic);
                            // The cast through object lets the manager be viewed as
                            // IMobilePrepareSaveSync. This stage clears music, reports 50, and
                            // then clears video only if the music clear succeeded.
                            IAsyncTask task = ((IMobilePrepareSaveSync)(object)(device.MusicManager)).ClearAll(null, null);
                            result = task.WaitDone();
                            if(result) {
                                OnProgress(50);
                                IAsyncTask task2 = ((IMobilePrepareSaveSync)(object)(device.VideoManager)).ClearAll(null, null);
                                result = task2.WaitDone();
                            }

                        }
                        OnProgress(100);
                    }
                }

                if((category & WipeCategory.Photo) == WipeCategory.Photo) {
                    if(result) {
                        if(bCancel == false) {
                            SetWipeStep(WipeStep.WipePhoto);
                            IAsyncTask task = ((IMobilePrepareSaveSync)(object)(device.PhotoManager)).ClearAll(null, null);
                            result = task.WaitDone();
                        }
                        OnProgress(100);
                    }
                }
                if((category & WipeCategory.SdCard) == WipeCategory.SdCard) {
                    if(result) {
                        if(bCancel == false) {
                            SetWipeStep(WipeStep.FormatStorageCard);
                            if(result) {
                                // Progress for the SD card stage is split into two phases. It goes
                                // up to maxProgress (5) while waiting for the device's clear
                                // notification, then from 5 to 100 based on measured storage use.
                                int nTime = 0;
                                int TickCount = 1;
                                float maxProgress = 5;
                                bool isWipefinished = false;
                                bool isClearfinished = false;
                                bool isfailed = false;
                                bool isCancel = false;
                                int repeatTime = 0;
                                IAsyncTask storagetask = null;
                                string xpath = "/msg/body[@ns='storageinfo']";
                                // Device notifications under the storageinfo body set the phase
                                // flags from their text. The checks are ordered, so a message
                                // containing both clearfinish and failed only sets
                                // isClearfinished.
                                this.device.Session.PacketDispatcher.AddHandler(xpath, delegate(object send, XmlElement e) {

                                    if(e.InnerText.Contains("clearfinish")) {
                                        isClearfinished = true;
                                    } else if(e.InnerText.Contains("wipefinish")) {
                                        isWipefinished = true;
                                    } else if(e.InnerText.Contains("failed")) {
                                        isfailed = true;
                                    }

                                });
                                IAsyncTask task = device.StorageInfos.WipeSdcard(null, null);
                                result = task.WaitDone();
                                // First phase: polls once a second until the clear notification
                                // arrives, a failure notification arrives, the device disconnects,
                                // or Cancel is called. On cancel it sends CancelWipeSdcard and
                                // sets isCancel, so the second phase is skipped.
                                while(result && isClearfinished == false && device.Connection.IsOnline && isfailed == false) {
                                    if(bCancel) {
                                        IAsyncTask cancelTask = device.StorageInfos.CancelWipeSdcard(null, null);
                                        result = cancelTask.WaitDone();
                                        isCancel = true;
                                        break;
                                    }
                                    if(isClearfinished) {
                                        break;
                                    }
                                    Thread.Sleep(1000);
                                    TickCount++;
                                    // TickCount starts at 1, so the first report comes after 9
                                    // sleeps (about 9 s) with value 1, then one step every 10 s.
                                    // Values 1 to 4 are reported here, and 5 is left to the line
                                    // after the loop.
                                    if(TickCount % 10 == 0) {
                                        nTime++;
                                        if(nTime < maxProgress) {
                                            OnProgress(nTime);
                                        }
                                    }

                                }
                                OnProgress((int)maxProgress);
                                // Second phase: reloads storage info every 5 s until wipefinish,
                                // failure, cancel or disconnect, or until five loads in a row end
                                // in SyncState.Loaded. A load that ends in another state resets
                                // that count, while an exception adds to it.
                                while(result && repeatTime < 5 && device.Connection.IsOnline && isWipefinished == false && isCancel == false && isfailed == false) {
                                    try {
                                        if(bCancel) {
                                            IAsyncTask cancelTask = device.StorageInfos.CancelWipeSdcard(null, null);
                                            result = cancelTask.WaitDone();
                                            isCancel = true;
                                            break;
                                        }
                                        storagetask = this.device.StorageInfos.Load(null, null);
                                        storagetask.WaitDone();
                                        repeatTime = (device.StorageInfos.SyncState == SyncState.Loaded ? (++repeatTime) : 0);
                                        device.StorageInfos.Reset();
                                        long totalSize = device.StorageInfos.ExternalCard.Total + device.StorageInfos.Card.Total + device.StorageInfos.Memory.Total;
                                        long usedSize = device.StorageInfos.ExternalCard.Available + device.StorageInfos.Card.Available + device.StorageInfos.Memory.Available;
                                        // usedSize sums the Available values, so totalSize -
                                        // usedSize is the space in use. For example, total 100 and
                                        // available 40 give 60%, which is scaled by 0.95 to 57 and
                                        // reported as 62.
                                        int _value = (int)(Math.Ceiling((double)((totalSize - usedSize) * 100f / totalSize)) * ((100 - maxProgress) / 100));
                                        OnProgress(_value + (int)maxProgress);
                                    } catch {
                                        repeatTime++;
                                    } finally {
                                        // The sleep also runs when the loop breaks on cancel,
                                        // which delays the return by 5 s.
                                        Thread.Sleep(5000);
                                    }
                                }
                                // A "failed" notification sets result to false, so later categories
                                // are skipped.
                                result = (isfailed ? false : result);
                            }
                        }
                        OnProgress(100);
                    }
                }

                // Clears SMS, contacts, call log and calendar through the managers, reporting 20,
                // 40, 60 and 80. It then clears the three provider packages over adb and resets
                // the device to factory settings. Only the reset's result is stored in result.
                if((category & WipeCategory.Privacy) == WipeCategory.Privacy) {
                    if(result) {
                        if(bCancel == false) {
                            try {
                                SetWipeStep(WipeStep.WipeContact);
                                string ret;

                                IAsyncTask task1 = ((IMobilePrepareSaveSync)(object)(device.SmsManager)).ClearAll(null, null);
                                task1.WaitDone();
                                OnProgress(20);
                                device.ContactManager.ClearAll(null, null).WaitDone();
                                OnProgress(40);
                                IAsyncTask task2 = ((IMobilePrepareSaveSync)(object)(device.CallManager)).ClearAll(null, null);
                                task2.WaitDone();
                                OnProgress(60);

                                ((IMobilePrepareSaveSync)(object)(device.CalendarManager)).ClearAll(null, null).WaitDone();
                                OnProgress(80);

                                //clear provider data with adb command "pm clear [pkg_name]"
                                try {
                                    ret = string.Empty;
                                    // Failures here, including device exceptions thrown by
                                    // ClearAppData, are logged and do not stop the factory reset
                                    // below.
                                    ClearAdbHelper.ClearAppData(this, "com.android.providers.telephony", this.device.DeviceInfo.PSN, out ret);
                                    ClearAdbHelper.ClearAppData(this, "com.android.providers.contacts", this.device.DeviceInfo.PSN, out ret);
                                    ClearAdbHelper.ClearAppData(this, "com.android.providers.calendar", this.device.DeviceInfo.PSN, out ret);
                                } catch(Exception e) {
                                    Trace.WriteLine("Wipe privacy faile");
                                    Trace.WriteLine(e);
                                }
                                IAsyncTask task4 = device.ResetFactory(null, null);
                                result = task4.WaitDone();
                            } catch(Exception e) {
                                // Reached when a manager call or the reset throws. result keeps
                                // its earlier value, so the next stage can still run.
                                Trace.WriteLine("Wipe Setting faile");
                                Trace.WriteLine(e);
                            }
                        }
                        OnProgress(99);
                    }
                }

                //indicate "Restore to factory settings"
                if((category & WipeCategory.ResetFactorySettings) == WipeCategory.ResetFactorySettings) {
                    // If Privacy was also selected and reached its reset, ResetFactory has already
                    // run once in that stage and runs again here.
                    if(result && bCancel == false) {
                        IAsyncTask task = device.ResetFactory(null, null);
                        result = task.WaitDone();
                    }
                }
                return result;
            }
            /// <summary>
            /// With no handler attached, the step change is dropped and oldStep is not updated.
            /// </summary>
            private void SetWipeStep(WipeStep curstep) {
                if(stepChanged != null) {
                    WipeStepChangedEventArgs arg = new WipeStepChangedEventArgs(oldStep, curstep);
                    stepChanged(this, arg);
                    oldStep = curstep;
                }
            }
            /// <summary>
            /// DoComplete reports WipeAll's result. If WipeAll throws, DoComplete is not called and
            /// false is returned; an exception from DoComplete is also swallowed, and false is
            /// returned.
            /// </summary>
            protected override bool OnWork(object workUserState) {
                try {
                    bool bRet = WipeAll();
                    DoComplete(bRet);
                    return bRet;
                } catch {
                    return false;
                }
            }
        }

        #endregion
    }
}
