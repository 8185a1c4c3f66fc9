/*
 * Drives a full erase of a connected iPhone or Android device by chaining asynchronous wipe tasks,
 * one per category, and mirroring each category's progress onto rows of the erase window. A caller
 * first supplies the device, UI and level through SEControl_setPara, then runs prepareWipeData to
 * check preconditions and open the confirm window, then triggers SEControl_WipeData. Each
 * completion handler marks its row done or failed and starts the next category, sharing the fields
 * currentWorkItem, currentWipeStep and wipeTask. On iPhone the device restarts after personal data
 * and the last step runs on reconnect; on Android a settings reset and restore window end the run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using MonoMac.Foundation;
using MonoMac.AppKit;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS;
using Syromex.CBS;
using MobileTrans;
using MobileTrans.UI;

namespace ZALRELIN.Control.SE
{
    /// <summary>
    /// Derives from NSObject to get InvokeOnMainThread, which runs a delegate on the main thread
    /// and waits for it, and BeginInvokeOnMainThread, which queues the delegate and returns at
    /// once; alerts and most row updates go through one of these.
    /// </summary>
    public class SEControl : NSObject
    {
        /// <summary>
        /// The same controller as sourceConnectController, seen through its IConnectControl
        /// interface; btnHome_Click uses it to clear the device and return to the welcome page.
        /// </summary>
        private IConnectControl sourceConnectCtrl;
        private ConnectController sourceConnectController;
        public Transface transUI;
        /// <summary>
        /// Passed to every FullWipe call in this class; stays Normal until SEControl_setPara
        /// replaces it.
        /// </summary>
        private WipeLevel wipeLevel = WipeLevel.Normal;
        /// <summary>
        /// The device handed to SEControl_setPara; its DisConnected event drives
        /// source_DisConnected, and its platform picks the branch in prepareWipeData and
        /// deviceDisConnectWhenWipe.
        /// </summary>
        private IMobileDevice device;
        /// <summary>
        /// The device the wipe tasks run on: the same object as device on Android, but on iPhone a
        /// new IOSDevice built from device's info, once in prepareWipeData and again after the
        /// restart in SEControl_WipingDeviceConnect.
        /// </summary>
        private IMobileDevice currentDevice;
        /// <summary>
        /// Set when a run ends, by success or failure, while isWorking was true; once set,
        /// source_DisConnected no longer calls ForceClose.
        /// </summary>
        private bool isComplete = false;
        private bool isCancel = false;
        /// <summary>
        /// Becomes true once the app step finishes; with a Completed step it makes
        /// getDeviceisWipeState report an iPhone that is restarting mid-erase.
        /// </summary>
        private bool isWiping;
        private bool isWorking;
        /// <summary>
        /// True only while AndroidResetComplete loops over the restore window, so
        /// deviceDisConnectWhenWipe does not report the disconnect that the reset causes as a
        /// failure.
        /// </summary>
        private bool isResetWinodow;
        /// <summary>
        /// Last step reported through WipeStepChanged; WipeItemCompleted switches on it to choose
        /// the next category, and Completed marks the iPhone personal-data phase as finished.
        /// </summary>
        private WipeStep currentWipeStep = WipeStep.Start;
        /// <summary>
        /// The one running task; each handler replaces it with the next FullWipe result, and the
        /// cancel paths cancel it and set it to null.
        /// </summary>
        private IAsyncTask wipeTask;
        /// <summary>
        /// WipeNote means no row is being worked on; progress updates and the disconnect alerts are
        /// skipped while it holds that value.
        /// </summary>
        private WipeListItem currentWorkItem = WipeListItem.WipeNote; 
        /// <summary>
        /// Passed unchanged to transUI with every row update.
        /// </summary>
        public int eraseTaskID = 0;

        /// <summary>
        /// Keeps the controller twice, as the concrete type and as IConnectControl; nothing else is
        /// set up until SEControl_setPara runs.
        /// </summary>
        public SEControl(ConnectController sourceController) : base()
        {
            sourceConnectController = sourceController;
            sourceConnectCtrl = this.sourceConnectController;
        }

        /// <summary>
        /// Reports an unexpected disconnect during an erase: marks the unfinished rows failed,
        /// shows the reset tip and returns to the idle WipeNote item. On iPhone it stays silent
        /// once the step is Completed, because the device restarts after personal data and
        /// SEControl_WipingDeviceConnect carries on from there.
        /// </summary>
        public void deviceDisConnectWhenWipe()
        {
            if((currentWorkItem != WipeListItem.WipeNote) && (device.DeviceInfo.OSPlatform == MobilePlatformID.Android) && (!isResetWinodow))
            {
                // The delegate runs on the main thread because it touches the UI and shows a modal
                // alert; its return only leaves the delegate.
                base.InvokeOnMainThread(
                    delegate
                        {
                            updateUIFailState();

					        NSAlert alert = transUI.CommonAlert(TransferAlertID.ResetDeviceTip);
                            alert.RunModal();
                            currentWorkItem = WipeListItem.WipeNote;
                                return;
                        }
                        );
                
            }
            else if(((currentWipeStep != WipeStep.Completed) && (currentWorkItem != WipeListItem.WipeNote)) && device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
            {
                 // Same steps as the Android branch, but gated on the step not being Completed
                 // rather than on the reset window.
                 base.InvokeOnMainThread
                        (
                            delegate
                            {
                                updateUIFailState();

					            NSAlert alert = transUI.CommonAlert(TransferAlertID.ResetDeviceTip);
                                alert.RunModal();
                                currentWorkItem = WipeListItem.WipeNote;
                                return;
                            }
                        );
            }
        }

        /// <summary>
        /// Marks every listed row whose enum value is not below currentWorkItem's value as failed,
        /// so the row in progress and those compared as later are closed at 100. WipeApp is not in
        /// the list and is never marked here.
        /// </summary>
        private void updateUIFailState()
        {
            int[] items = new int[] { (int)WipeListItem.WipePhoto, (int)WipeListItem.WipeMedia, (int)WipeListItem.WipeBackup,
                                      (int)WipeListItem.WipePersonalData, (int)WipeListItem.WipeFillBlankData };
            foreach (int item in items)
            {
                if (item >= (int)currentWorkItem)
                {
                    UpdateUIState(item, WipeStatus.WipeFailed, 100);
                }
            }
            // Android runs fill-blank-data before the personal-data reset, so a failure during
            // either one also closes the personal-data row, whatever the enum comparison above
            // gave.
            if (device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
            {
                if (currentWorkItem == WipeListItem.WipeFillBlankData)
                {
                    UpdateUIState((int)WipeListItem.WipeFillBlankData, WipeStatus.WipeFailed, 100);
                    UpdateUIState((int)WipeListItem.WipePersonalData, WipeStatus.WipeFailed, 100);
                }
                else if (currentWorkItem == WipeListItem.WipePersonalData)
                {
                    UpdateUIState((int)WipeListItem.WipePersonalData, WipeStatus.WipeFailed, 100);
                }
            }
        }

        /// <summary>
        /// True only when the step is Completed and isWiping is set, meaning the iPhone finished
        /// personal data and is expected to restart and reconnect.
        /// </summary>
        public bool getDeviceisWipeState()
        {
            if (currentWipeStep == WipeStep.Completed && isWiping)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Wired in SEControl_setPara; once a run has ended, a disconnect is ignored.
        /// </summary>
        private void source_DisConnected(object sender, EventArgs e)
        {
            if (!isComplete)
            {
                ForceClose();
            }
        }
        /// <summary>
        /// Stops the current task on Android in every case, but on iPhone only before the Completed
        /// step, since after it the disconnect is the expected restart. Reads currentDevice, so
        /// SEControl_setPara must have run first.
        /// </summary>
        public void ForceClose()
        {
            if (currentDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
            {
                if (this.currentWipeStep != WipeStep.Completed)
                {
                    StopWork();
                }
            }
            else if (currentDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
            {
                StopWork();
            }
        }

        /// <summary>
        /// Resets the step to Start and cancels the task, but unlike StopWork leaves isCancel,
        /// isWorking and isWiping as they are.
        /// </summary>
        public void OnClosed(EventArgs e)
        {
            this.currentWipeStep = WipeStep.Start;
            if (this.wipeTask != null)
            {
                this.wipeTask.Cancel();
                this.wipeTask = null;
            }
        }
        
        /// <summary>
        /// Checks preconditions for the device's platform, prepares currentDevice and then opens
        /// the confirm window; the wipe itself starts later through SEControl_WipeData.
        /// </summary>
        public void prepareWipeData()
        {
            try
            {
                if (device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
                {
                    // An iPhone erase needs CanActionByiTunesVersion to pass; otherwise the tip is
                    // shown and the method returns before the confirm window.
                    var iTunesSupportWipe = CanActionByiTunesVersion();
                    if(!iTunesSupportWipe)
                    {
	                    base.InvokeOnMainThread(
	                    	delegate 
                         {
                             NSAlert alert = transUI.CommonAlert(TransferAlertID.ResetDevicetooLowTip);
	                         alert.RunModal();
                	     	 // Leaves only the delegate; the return after the call is what stops
                	     	 // the method.
                	     	 return;
                        }
                		);
                        return;
                    }
                    // Counts the start click for the iOS platform in the usage collector before
                    // the device is prepared.
                    Syromex.CBS.ProductClient.CommIncreaseDataCollect("ClickStartEraseAllData","iOSClickStartEraseAllData");
                    IDeviceInfo deviceInfo = device.DeviceInfo;
                    // The iPhone wipe runs on a fresh IOSDevice built from the connected device's
                    // info and connected here, not on the device object itself.
                    DeviceBaseInfo deviceBase = new DeviceBaseInfo(deviceInfo.DeviceNode, deviceInfo.Alias,
                        deviceInfo.Manufacturer, deviceInfo.Model, deviceInfo.OSPlatform, deviceInfo.SmallIcon,
                        deviceInfo.LargeIcon, deviceInfo.IsUnknown);
                    currentDevice = new ZALRELIN.Device.IOS.IOSDevice(deviceBase);
                    currentDevice.Connect();
                }
                else if(device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                {
                    // Same usage counter as the iPhone branch, with the Android label.
                    Syromex.CBS.ProductClient.CommIncreaseDataCollect("ClickStartEraseAllData","AndroidClickStartEraseAllData");
                    // An empty version skips the 4.4 check below entirely.
                    bool bVersionDisable = string.IsNullOrEmpty(device.DeviceInfo.OSVersion);
                    bool bVersionUnOk =false;
                    try
                    {
                        string osVersion = device.DeviceInfo.OSVersion;
                        // System.Version needs at least major and minor parts, so "4" becomes
                        // "4.0" and "5" becomes "5.0" before parsing.
                        if (osVersion.IndexOf('.') < 0)
                        {
                            osVersion += ".0";
                        }
                    	 System.Version comPareVersion = new System.Version(osVersion);

                        // For example "4.4.2" and "5.0" give true, "4.3" gives false; any parse
                        // error leaves false through the empty catch.
                        bVersionUnOk = (comPareVersion>= (new System.Version("4.4")) );
                    }
                    catch(Exception)
                    {
                    }
                    // An empty external card root path counts as no SD card.
                    bool bSDCardDisable= string.IsNullOrEmpty(device.StorageInfos.ExternalCard.RootPath);
                    if(!bVersionDisable)
                    {
                        
                        // On 4.4 or later with an SD card a tip is shown, but it is only a
                        // warning: the method still goes on to the confirm window.
                        if(bVersionUnOk && (!bSDCardDisable))
                        {
                        	
		                    base.InvokeOnMainThread(
		                   		delegate 
                         {
		                                NSAlert alert = transUI.CommonAlert(TransferAlertID.Android444Tip);
		                                alert.RunModal();
				                	    return;
                        });
                        }
                    }

                    // Android wipes run on the connected device object itself.
                    currentDevice = device;
                }
       
                // Reached by both platforms once their checks pass.
                base.InvokeOnMainThread(
                	delegate
                         {
                         transUI.openConfirmWipeWindow();
                         return;
                        }
                        );
            }
            catch (System.Exception ex)
            {
                // Any failure clears isWiping and is only logged; the confirm window is not
                // opened.
                isWiping = false;
                Common.Loger.WriteLine("prepare erase exception :"+ex.ToString(), LogLevel.Error);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Event-handler signature for the confirm action; sender and arguments are not used.
        /// </summary>
        public void SEControl_WipeData(object sender, EventArgs e)
        {
            StartWork_WipeData();
        }

        /// <summary>
        /// Starts the first wipe task for the platform; nothing happens if prepareWipeData has not
        /// set currentDevice. isCancel is cleared here, which re-enables the handlers that StopWork
        /// silenced.
        /// </summary>
        private void StartWork_WipeData()
        {
            if (currentDevice != null)
            {
                isWorking = true; 
                isCancel = false;
              
                if (currentDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
                {
                    // Starts as cancel, so a missing, offline or non-iPhone device leaves it true
                    // and the method returns.
                    bool cancel = true;
                    bool userCanceled = false;
                    
                    if (device == null || device.IsOnline == false || device.DeviceInfo.OSPlatform != MobilePlatformID.iPhone)
                    {
                       
                        cancel = true;
                    }
                    else
                    {
                        // Returns true while the backup-encryption check still reports a nonzero
                        // code, which also blocks the wipe.
                        cancel = this.CheckBackupiSEnryption(out userCanceled);
                    }
                     
                    if (!userCanceled && !cancel)
                    {
                        IWipeManager wipeManager = currentDevice.WipeManager;
                        if (wipeManager == null)
                        {
                            return;
                        }
                        // The iPhone chain starts with the iCloud account step;
                        // FindiPhoneCompleted opens the erase window and starts apps only after
                        // that step succeeds.
                        wipeTask = wipeManager.FullWipe(wipeLevel, WipeCategory.iCloudAccount, new SyncCompletedHandler(FindiPhoneCompleted),
                                                            new WipeStepChangedEventHandler(WipeStepChanged), null);
                    }
                    else
                    {
                        return;
                    }

                }
                else if (currentDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                {
                    // Android skips the iCloud step and begins with apps, so the erase window
                    // opens right away.
                    currentWorkItem = WipeListItem.WipeApp;
                    isWorking = true;
				    IWipeManager wipeManager = currentDevice.WipeManager;
                    if (wipeManager == null)
                    {
                        return;
                    }

                    // InvokeOnMainThread waits, so the window and the first active row exist
                    // before the task starts.
                    InvokeOnMainThread(
                                    delegate
                                         {
                       transUI.openWipeWindowforSE();
                        UpdateUIState((int)currentWorkItem, WipeStatus.WipeActive, 1);
                    	     	 return;
                        }
                        );
                    
                    wipeTask = wipeManager.FullWipe(wipeLevel, WipeCategory.Apps, new SyncCompletedHandler(WipeItemCompleted), 
                                                            new WipeStepChangedEventHandler(WipeStepChanged), null);
                    // Only the apps task is hooked to progress here; WipeItemCompleted hooks each
                    // task it starts.
                    wipeTask.ProgressChanged += wipeTask_ProgressChanged;
                }
     	}
            
        }
        
         /// <summary>
         /// Returns true when the wipe must not start: the backup check still reports a nonzero
         /// code after the user either retried until it cleared or declined. userCanceled is true
         /// only if the user declined a prompt.
         /// </summary>
         bool CheckBackupiSEnryption(out bool userCanceled)
        {
            bool bres = false;
            int nEncry = -1;
            bool isCanceled = false;
            // Without iOS device info nEncry stays -1, so the method returns true with
            // userCanceled false and the wipe does not start.
            IIOSDeviceInfo devInfoEncry = device.DeviceInfo as IIOSDeviceInfo;
            nEncry = -1;
            if(devInfoEncry !=null)
            {
                nEncry = GetiTunesBackupiSEncry(device);
                if (nEncry != 0)
                {
                    bool retry = false;
                    // Repeats the prompt and the check until the code becomes 0 or the user
                    // declines.
                    while (nEncry != 0)
                    {
                   	// InvokeOnMainThread waits for the modal alert, so retry and isCanceled are
                   	// set when the call returns.
                   	base.InvokeOnMainThread(
                        delegate
                        {
                          NSAlert alert = null;
		                  // Code -35 shows the cloud turn-on tip; any other nonzero code shows the
		                  // backing-up tip.
		                  if(nEncry == -35)
		                  {
		                    alert = transUI.CommonAlert(TransferAlertID.ShowCloudTurnOnTip);
		                  }else
		                  {
		                     alert = transUI.CommonAlert(TransferAlertID.ShowItunesBackingupTip);
		                  }
                          	// A modal result of 1 means retry; any other result ends the loop as a
                          	// cancel.
                          	retry = alert.RunModal() == 1;
					        isCanceled = !retry;
			            }
		           );
                        if (retry)
                        {
                            nEncry = GetiTunesBackupiSEncry(device);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            userCanceled = isCanceled;
            // For example a check that keeps returning -35 and a declined prompt give true with
            // userCanceled true; a retry that returns 0 gives false.
            if (nEncry == 0)
            {
            	bres = false;
            }else
            {
            	bres = true;
            }
            return bres;
        }
        
        /// <summary>
        /// Returns 0 when the device info's cached flag is 0, otherwise asks the iOS manager again
        /// and stores the fresh answer in the flag, so a later call with 0 stored skips the query.
        /// </summary>
        private int GetiTunesBackupiSEncry(IMobileDevice iOSDevice)
        {
            int iRes = 0;
            try
            {
                IIOSDeviceInfo iDevInfo = iOSDevice.DeviceInfo as IIOSDeviceInfo;
                if(iDevInfo.EncryiTunesBackupFlag == 0)
                {
                	iRes =0;           	
                }
                else
                {
                    // Needs the device to implement IiOSManagers; the result overwrites the cached
                    // flag so the next call sees it.
                    int iEncyerme = ((iOSDevice as IiOSManagers).ITunesManager.IsEncryBeforeBackup());
	                iDevInfo.EncryiTunesBackupFlag =iEncyerme;
	                iRes = iEncyerme;  
                }
            }
            catch
            {
                // Any exception, such as the cast giving null, yields 0, which callers treat as
                // clear to wipe.
                iRes = 0;
            }
           return iRes;
        }
        /// <summary>
        /// Single point for row updates; does nothing until transUI is set, and tags every update
        /// with eraseTaskID.
        /// </summary>
        private void UpdateUIState(int cate, WipeStatus status, int value )
        {

            if (transUI != null)
            {
                transUI.transferTaskForSE(cate, status, value,eraseTaskID);
            }
        }
          
        /// <summary>
        /// Completion for a system-data task: on Failed it shows a tip for codes -35 and -31,
        /// returns silently on -36 and otherwise retries the system-data task with this same
        /// handler; on OK it moves on to the iCloud account step. Runs queued on the main thread.
        /// </summary>
        private void BackUpEncryCompleted(object sender, SyncCompletedEventArgs e)
        {
               base.BeginInvokeOnMainThread(
                   delegate
                       {
                            try
			                {
					            // After StopWork, a late completion only cancels whatever task is
					            // left and stops the chain.
					            if (isCancel)
					            {
					                if (wipeTask != null)
					                {
					                    wipeTask.Cancel();
					                    wipeTask = null;
					                }
					                return;
					            }

					            // The finished task is dropped before any follow-up task is
					            // stored.
					            wipeTask = null;
					            switch (e.Result)
					            {
					                case SyncResult.Failed:
					                    {
					                        int ret = -1;
                                            // The alerts run on the main thread and wait, so the
                                            // retry below starts after the user closes them.
                                            if (e.ErrorCode == -35)
                                            {
                                                InvokeOnMainThread(
                                                    delegate
                                                        {
                                                            NSAlert alert = transUI.CommonAlert(TransferAlertID.ShowCloudTurnOnTip);
                                                            alert.RunModal();
                                                        }
                                                    );
                                                
                                                ret = 0;
                                            }
                                            else if (e.ErrorCode == -31)
                                            {
                                                InvokeOnMainThread(
                                                    delegate
                                                        {
                                                            NSAlert alert = transUI.CommonAlert(TransferAlertID.ShowItunesBackingupTip);
                                                            alert.RunModal();
                                                        }
                                                    );
                                                
                                                ret = 0;
                                            }else if(e.ErrorCode == -36)
                                            {
                                                // Code -36 ends the chain with no alert and no
                                                // retry.
                                                return;
                                            }
                                            else
                                            {
                                                ret = 0;
                                            }
					                        if (ret == -1)
					                        {
					                            isWorking = false;
					                        }
					                        else
					                        {
					                            IWipeManager wipeManager = currentDevice.WipeManager;
					                            if (wipeManager == null)
					                            {
					                                return;
					                            }

					                            // The retry uses the same handler, so this repeats
					                            // for as long as the task fails with a code other
					                            // than -36.
					                            wipeTask = wipeManager.FullWipe(wipeLevel, WipeCategory.SystemData, new SyncCompletedHandler(BackUpEncryCompleted),
					                                                            new WipeStepChangedEventHandler(WipeStepChanged), null);
					                        }
					                        break;
					                    }

					                case SyncResult.OK:
					                    {
					                        IWipeManager wipeManager = currentDevice.WipeManager;
					                        if (wipeManager == null)
					                        {
					                            return;
					                        }
					                        // Success hands the chain to FindiPhoneCompleted, the
					                        // same step the iPhone branch of StartWork_WipeData
					                        // begins with.
					                        wipeTask = wipeManager.FullWipe(wipeLevel, WipeCategory.iCloudAccount, new SyncCompletedHandler(FindiPhoneCompleted),
					                                                        new WipeStepChangedEventHandler(WipeStepChanged), null);
					                        break;
					                    }

					                case SyncResult.Canceled:
                                        {
                                            break;
                                        }
					            }
					        

			                }
			                catch (Exception)
			                {
			                }

                       }
               );
               
        }
        
        /// <summary>
        /// Completion for the iCloud account step: on failure it asks the user and either stops or
        /// retries; on success it opens the erase window and starts the apps task.
        /// </summary>
        private void FindiPhoneCompleted(object sender, SyncCompletedEventArgs e)
        {
         base.BeginInvokeOnMainThread(
                   delegate
                       {
		            try
		            {
		                if (isCancel)
		                {
		                    if (wipeTask != null)
		                    {
		                        wipeTask.Cancel();
		                        wipeTask = null;
		                    }
		                    return;
		                }

		                wipeTask = null;
		                switch (e.Result)
		                {
		                    case SyncResult.Failed:
		                        {
                                    int ret = -1;
                                    // The alert result decides the branch; the call waits, so ret
                                    // holds the user's choice on the next line.
                                    InvokeOnMainThread(
                                                delegate
                                                    {
                                                        NSAlert alert = transUI.CommonAlert(TransferAlertID.ShowFindMyiPhoneTip);
                                                        ret = alert.RunModal();
                                                    }
                                                );
                                    // A modal result of 0 ends the run here; any other result
                                    // retries the iCloud step with this handler, which can repeat.
                                    if (ret == 0)
                                    {
                                        return;
                                    }
		                            IWipeManager wipeManager = currentDevice.WipeManager;
		                            if (wipeManager == null)
		                            {
		                                return;
		                            }
		                            wipeTask = wipeManager.FullWipe(wipeLevel, WipeCategory.iCloudAccount, new SyncCompletedHandler(FindiPhoneCompleted),
		                                                            new WipeStepChangedEventHandler(WipeStepChanged), null);
		                        break;
		                        }

		                    case SyncResult.OK:
		                        {
		                            // From here the iPhone flow matches Android: apps, then
		                            // WipeItemCompleted moves through media and photos.
		                            currentWorkItem = WipeListItem.WipeApp;
		                            IWipeManager wipeManager = currentDevice.WipeManager;
		                            if (wipeManager == null)
		                            {
		                                return;
		                            }
		                            // Already on the main thread inside BeginInvokeOnMainThread,
		                            // so the window opens directly.
		                            transUI.openWipeWindowforSE();
		                            UpdateUIState((int)currentWorkItem, WipeStatus.WipeActive, 1);
		                            wipeTask = wipeManager.FullWipe(wipeLevel, WipeCategory.Apps, new SyncCompletedHandler(WipeItemCompleted),
		                                                            new WipeStepChangedEventHandler(WipeStepChanged), null);
		                            wipeTask.ProgressChanged += wipeTask_ProgressChanged;
		                            break;
		                        }

		                    case SyncResult.Canceled:
		                        {
		                            break;
		                        }
		                }
            		    }
            		    catch (Exception)
                        {
                            
                        }
                       }
             );
        }

        /// <summary>
        /// Cancels the running task and clears the working flags; isCancel makes every handler that
        /// fires later for this run cancel and return.
        /// </summary>
        private void StopWork()
        {
            if (wipeTask != null)
            {
                wipeTask.Cancel();
                wipeTask = null;
            }

            isWorking = false;
            isWiping = false;
            // isCancel is cleared only when a new run starts. Until then, every later completion
            // and progress handler on this instance cancels and returns.
            this.isCancel = true;
        }

        /// <summary>
        /// Must run before prepareWipeData: it sets both device fields, the level and the UI.
        /// Removing the handler before adding it keeps one subscription when this is called again
        /// with the same device.
        /// </summary>
        public void SEControl_setPara(IMobileDevice dev, Transface TransUI, WipeLevel level)
        {
            device = dev;
            currentDevice = dev;
            wipeLevel = level;
            this.transUI = TransUI;
            device.DisConnected -= source_DisConnected;
            device.DisConnected += source_DisConnected;
        }
        
	
        /// <summary>
        /// Resumes an iPhone erase after the restart: when personal data reached Completed, it
        /// closes that row, opens the fill-blank-data row and runs the user-data task on a newly
        /// built and connected device. Any other step leaves the reconnect ignored.
        /// </summary>
        public void SEControl_WipingDeviceConnect(object sender, EventArgs e)
        {
        	if(currentWipeStep == WipeStep.Completed)
        	{
                    // currentWorkItem still names the personal-data row here, so that row is
                    // marked done before moving on.
                    UpdateUIState((int)currentWorkItem, WipeStatus.WipeComplete, 100);
                    currentWorkItem = WipeListItem.WipeFillBlankData;
                    UpdateUIState((int)currentWorkItem, WipeStatus.WipeActive, 1);
                    IDeviceInfo deviceInfo = device.DeviceInfo;
                    DeviceBaseInfo deviceBase = new DeviceBaseInfo(deviceInfo.DeviceNode, deviceInfo.Alias,
                        deviceInfo.Manufacturer, deviceInfo.Model, deviceInfo.OSPlatform, deviceInfo.SmallIcon,
                        deviceInfo.LargeIcon, deviceInfo.IsUnknown);
                    // The old device object belongs to the session before the restart, so a new
                    // IOSDevice is built and connected from the stored info.
                    currentDevice = new ZALRELIN.Device.IOS.IOSDevice(deviceBase);
                    currentDevice.Connect();
                    
                    // WipeFillBlankDataComplete ends the run whatever result the task reports.
                    wipeTask = currentDevice.WipeManager.FullWipe(wipeLevel, WipeCategory.UserData, new SyncCompletedHandler(WipeFillBlankDataComplete),
                                                            new WipeStepChangedEventHandler(WipeStepChanged), null);
                    wipeTask.ProgressChanged += new ProgressChangedEventHandler(wipeTask_ProgressChanged);
                
        }
            
        }
        
        /// <summary>
        /// Leaves the erase flow: clears isWiping and the connected device and shows the welcome
        /// page; errors are swallowed.
        /// </summary>
        private void btnHome_Click(object sender, EventArgs e)
        {
            try
            {
                isWiping = false;
                sourceConnectCtrl.Device = null;
                sourceConnectCtrl.CurrentPage = ConnectionPageType.Welcome;
			}
            catch (System.Exception)
            {
            }
            finally
            {
            }
        }
        
	
        	/// <summary>
        	/// Reads CFBundleVersion from the version.plist under the fixed Applications path and
        	/// returns true when it is 11.4 or higher; a missing file or an unparsable version
        	/// gives false.
        	/// </summary>
        	private bool CanActionByiTunesVersion()
	        {
	            bool bres = false;
	            try
	            {
	                NSDictionary itunesPlistInfo = new NSDictionary("/Applications/iTunes.app/Contents/version.plist");
	                string itunesVersion = (NSString)itunesPlistInfo.ObjectForKey((NSString)"CFBundleVersion");
	                Common.Loger.WriteLine("CanActionByiTunesVersion iTunes Version " + itunesVersion, LogLevel.Error);
			        Version comparedversion = new Version("11.4");//需要判断的版本号
	                Version itunesversion = new Version(itunesVersion);

			         // For example "12.0.1" passes and "11.3" fails.
			         if (itunesversion >= comparedversion)
			            {
			                return true;
			            }
	            }
	            catch (Exception)
	            {
	            }
	            return bres;
	        }
	        
		 /// <summary>
		 /// Lists running processes, keeps those whose lowercased name equals an entry in the list,
		 /// and kills each one found.
		 /// </summary>
		 private void CheckWipeActionCondition()
        {

	          List<string> clearConditionList = new List<string>();
	          clearConditionList.Add("Syromex Dr.Fone for iOS"); 
	          clearConditionList.Add("mobilego");
	          List<string> checklist = clearConditionList;
	         Dictionary<string,Process> foundProcesslist = new Dictionary<string,Process>();
					foreach (Process p in System.Diagnostics.Process.GetProcesses())
						{
		                
				        if(checklist.Contains(p.ProcessName.ToLower()))
				         {
				           foundProcesslist.Add(p.ProcessName,p);
				         }
				      }
					if(foundProcesslist.Count >0)
					{
						foreach(KeyValuePair<string,Process> item in foundProcesslist)
							{
				           item.Value.Kill();
				         }
					}
            

        }

        /// <summary>
        /// Same steps as OnClosed: resets the step to Start and cancels the task without setting
        /// isCancel.
        /// </summary>
        public  void SEControl_WipeDatastop(EventArgs e)
        {
            this.currentWipeStep = WipeStep.Start;
            if (this.wipeTask != null)
            {
                this.wipeTask.Cancel();
                this.wipeTask = null;
            }
        }
	
        /// <summary>
        /// Forwards task progress to the current row on the main thread, holding it below 100 so
        /// that only completion handlers mark a row finished.
        /// </summary>
        void wipeTask_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // After StopWork the progress event cancels the task instead of updating the UI.
            if (isCancel)
            {
                if (wipeTask != null)
                {
                    wipeTask.Cancel();
                    wipeTask = null;
                }
                
                return;
            }
            if (currentWorkItem != WipeListItem.WipeNote)
            {
            	 base.InvokeOnMainThread(
                   delegate
                       {
		            // On Android the personal-data row is the settings reset, which still needs
		            // the restore window, so 100 is shown as 99 until WipeComplete_success closes
		            // the row.
		            if((currentDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
		            	&& (currentWorkItem == WipeListItem.WipePersonalData)
		            	&& (e.ProgressPercentage == 100))
		            	{
		            		UpdateUIState((int)currentWorkItem, WipeStatus.WipeActive, 99);
		            		return;
		            	}
		                // Values of 0 and 1 are skipped because the row was already set active at
		                // 1; for example 50 shows 50, and 100 or more shows 99.
		                if (e.ProgressPercentage > 1 && e.ProgressPercentage < 100)
		                {
		                	
		                    UpdateUIState((int)currentWorkItem, WipeStatus.WipeActive, e.ProgressPercentage);
		                }
		                else if (e.ProgressPercentage >= 100)
		                {
		                    UpdateUIState((int)currentWorkItem, WipeStatus.WipeActive, 99);
		                }
                      }
                );
            }
        }

        /// <summary>
        /// Records the step before checking isCancel, so WipeItemCompleted still sees the latest
        /// step reported.
        /// </summary>
        private void WipeStepChanged(object sender, WipeStepChangedEventArgs e)
        {
            currentWipeStep = e.Step;
            if (isCancel)
            {
                if (wipeTask != null)
                {
                    wipeTask.Cancel();
                    wipeTask = null;
                }
                
                return;
            }
        }

        /// <summary>
        /// Completion for the apps, media and photo tasks: marks the finished row and starts the
        /// next category, chosen by the step the manager last reported. A result that is not OK
        /// marks the row failed but the chain still moves on.
        /// </summary>
        private void WipeItemCompleted(object sender, SyncCompletedEventArgs e)
        {
            try
            {
                // The progress handler is removed from the finished task before it is dropped; the
                // next task gets it again at the end.
                wipeTask.ProgressChanged -= wipeTask_ProgressChanged;
                wipeTask = null;
                if (isCancel)
                {
                    return;
                }
                
                // A step with no matching case starts no task, so wipeTask stays null and the
                // chain stops.
                switch (currentWipeStep)
                {
                    case WipeStep.WipeAppStep:
                        {
                            // isWiping turns on here, which getDeviceisWipeState and the restart
                            // path rely on later.
                            isWiping = true;
                            if (e.Result == SyncResult.OK)
                            {
                                UpdateUIState((int)currentWorkItem, WipeStatus.WipeComplete, 100);
                            }
                            else if (e.Result != SyncResult.OK)
                            {
                                UpdateUIState((int)currentWorkItem, WipeStatus.WipeFailed, 100);
                            }
	                          	 	currentWorkItem = WipeListItem.WipeMedia; 
					                UpdateUIState((int)currentWorkItem, WipeStatus.WipeActive, 1);
			                        wipeTask = currentDevice.WipeManager.FullWipe(wipeLevel, WipeCategory.Media, new SyncCompletedHandler(WipeItemCompleted),
					                                                      new WipeStepChangedEventHandler(WipeStepChanged), null);
                        
                            break;
                        }
                        
                     case WipeStep.WipeMedia:
                     {
                            if (e.Result == SyncResult.OK)
                            {
                                UpdateUIState((int)currentWorkItem, WipeStatus.WipeComplete, 100);
                            }
                            else if (e.Result != SyncResult.OK)
                            {
                                UpdateUIState((int)currentWorkItem, WipeStatus.WipeFailed, 100);
                            }
                        // This line repeats the complete state on the media row only when it succeeded.
                        if (e.Result == SyncResult.OK)
                        UpdateUIState((int)currentWorkItem, WipeStatus.WipeComplete, 100);
					                      	 	// Media is followed by the photo library on both
					                      	 	// platforms.
					                      	 	currentWorkItem = WipeListItem.WipePhoto; 
					                        UpdateUIState((int)currentWorkItem, WipeStatus.WipeActive, 1);
					                      wipeTask = currentDevice.WipeManager.FullWipe(wipeLevel, WipeCategory.PhotoLibrary, new SyncCompletedHandler(WipeItemCompleted),
							                              new WipeStepChangedEventHandler(WipeStepChanged), null);
                        break;
                     }
                        
                    case WipeStep.WipePhotoLibraryStep:
                        {
                            if (e.Result == SyncResult.OK)
                            {
                                UpdateUIState((int)currentWorkItem, WipeStatus.WipeComplete, 100);
                            }
                            else if (e.Result != SyncResult.OK)
                            {
                                UpdateUIState((int)currentWorkItem, WipeStatus.WipeFailed, 100);
                            }
                        // The branch after photos differs: iPhone goes to personal data, whose
                        // success ends with a restart; Android goes to fill blank data, followed
                        // by a settings reset.
                        if (currentDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
                        {
                            currentWorkItem = WipeListItem.WipePersonalData;
                            UpdateUIState((int)currentWorkItem, WipeStatus.WipeActive, 1);
                            wipeTask = currentDevice.WipeManager.FullWipe(wipeLevel, WipeCategory.PersonalData, new SyncCompletedHandler(WipePersonalDataComplete),
                                                                    new WipeStepChangedEventHandler(WipeStepChanged), null);
                        }
                        else if (currentDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                        {
                            currentWorkItem = WipeListItem.WipeFillBlankData;
                            UpdateUIState((int)currentWorkItem, WipeStatus.WipeActive, 1);
                            wipeTask = currentDevice.WipeManager.FullWipe(wipeLevel, WipeCategory.UserData, new SyncCompletedHandler(AndroidFillBlankDataComplete),
                                                            new WipeStepChangedEventHandler(WipeStepChanged), null);
                            
                        }
                        break;
                    }
                }

                // Hooks progress to whichever task was just started, if any.
                if (wipeTask != null)
                {
                	
                    wipeTask.ProgressChanged += wipeTask_ProgressChanged;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// iPhone personal-data completion: success sets the step to Completed and tells the user
        /// the device will restart; failure ends the run as failed.
        /// </summary>
        private void WipePersonalDataComplete(object sender, SyncCompletedEventArgs e)
        {
            // A null task means the run was cancelled or the task already dropped; only a failed
            // result is still reported.
            if (wipeTask == null)
            {
                if (e.Result != SyncResult.OK)
                {
                    UpdateUIState((int)currentWorkItem, WipeStatus.WipeFailed, 100);
                    this.WipeComplete_failed();
                }
                return;
            }
            
            wipeTask.ProgressChanged -= wipeTask_ProgressChanged;
            wipeTask = null;
            
            if (e.Result == SyncResult.OK)
            {
                // Completed is what ForceClose, deviceDisConnectWhenWipe and
                // SEControl_WipingDeviceConnect check to treat the coming disconnect as the
                // expected restart.
                currentWipeStep = WipeStep.Completed;

                if (currentDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
                {               
				        base.InvokeOnMainThread(
				                   delegate
				                       {
				                    		transUI.wipeDeviceWillRestartForSE();
		                        	}
               			);
                }
            }
            else if (e.Result != SyncResult.OK)
            {
                UpdateUIState((int)currentWorkItem, WipeStatus.WipeFailed, 100);
                this.WipeComplete_failed();
            }
        }

        /// <summary>
        /// Closes a successful run: clears the working flags, marks isComplete only if isWorking
        /// was set, then marks the platform's last row complete and counts the completion.
        /// </summary>
        private void WipeComplete_success()
        {
            if (isWorking)
            {
                isWorking = false;
                isComplete = true;
            }
                currentWorkItem = WipeListItem.WipeNote;
	                isWiping = false;
	         	base.InvokeOnMainThread(
                   delegate
                       {
                            // The last row differs by platform: fill blank data on iPhone,
                            // personal data on Android, whose settings reset runs last.
                            if (currentDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
			                {
			                    UpdateUIState((int)WipeListItem.WipeFillBlankData, WipeStatus.WipeComplete, 100);
			                    Syromex.CBS.ProductClient.CommIncreaseDataCollect("EraseAllDataComplete", "iOSEraseAllDataComplete");
			                }
			                else
			                {
			                    UpdateUIState((int)WipeListItem.WipePersonalData, WipeStatus.WipeComplete, 100);
			                    Syromex.CBS.ProductClient.CommIncreaseDataCollect("EraseAllDataComplete", "AndroidEraseAllDataComplete");
			                }
		                            
                      }
                );
            
        }

        /// <summary>
        /// Same clean-up as WipeComplete_success, but marks the platform's last row failed and
        /// sends no completion count.
        /// </summary>
        private void WipeComplete_failed()
        {
            if (isWorking)
            {
                isWorking = false;
                isComplete = true;
            }
	
	          	isWiping = false;
	            	currentWorkItem = WipeListItem.WipeNote;
				    base.InvokeOnMainThread(
                   delegate
                       {
                            if (currentDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
			                {
			                    UpdateUIState((int)WipeListItem.WipeFillBlankData, WipeStatus.WipeFailed, 100);
			                }
			                else
			                {
			                    UpdateUIState((int)WipeListItem.WipePersonalData, WipeStatus.WipeFailed, 100);
			                }
		                            
                      }
                );
                
        }

        /// <summary>
        /// Android fill-blank-data completion: on success it closes that row and starts the
        /// settings reset as the personal-data row; on failure it ends the run.
        /// </summary>
        private void AndroidFillBlankDataComplete(object sender, SyncCompletedEventArgs e)
        {
            if (isCancel)
            {
                if (wipeTask != null)
                {
                    wipeTask.Cancel();
                    wipeTask = null;
                }
                return;
            }
            if (e.Result == SyncResult.OK)
            {
                UpdateUIState((int)currentWorkItem, WipeStatus.WipeComplete, 100);
                
                // No active state is posted for this row here; the progress handler fills it in as
                // the reset runs.
                currentWorkItem = WipeListItem.WipePersonalData;
                wipeTask = currentDevice.WipeManager.FullWipe(wipeLevel, WipeCategory.Settings, new SyncCompletedHandler(AndroidResetComplete),
                                                                new WipeStepChangedEventHandler(WipeStepChanged), null);
                wipeTask.ProgressChanged += wipeTask_ProgressChanged;
            }
            else if (e.Result != SyncResult.OK)
            {
                UpdateUIState((int)currentWorkItem, WipeStatus.WipeFailed, 100);
                this.WipeComplete_failed();
            }
        }

        /// <summary>
        /// Android reset completion: shows the restore window and repeats the settings reset while
        /// the device stays online and the window returns 0, then ends the run as a success.
        /// Nothing happens if the device is missing or offline.
        /// </summary>
        private void AndroidResetComplete(object sender, SyncCompletedEventArgs e)
        {
            base.BeginInvokeOnMainThread(
                    delegate
                        {
                        	if(device !=null && device.IsOnline == true)
                        	{
		                        // The reset disconnects the device, so the handler is detached and
		                        // isResetWinodow raised for the loop, keeping the disconnect from
		                        // ending the run.
		                        device.DisConnected -= source_DisConnected;
				                isResetWinodow = true;
		                        int windowRestarResult = -1;
		                        windowRestarResult = this.transUI.openRestoreWindow();
                                // Each pass reruns the settings reset with no callbacks and asks
                                // again; any result other than 0, or the device going offline,
                                // ends the loop.
                                while (this.currentDevice.IsOnline && windowRestarResult == 0)
                                {
                                    this.currentDevice.WipeManager.FullWipe(wipeLevel, WipeCategory.Settings, null, null, null);
                                    windowRestarResult = this.transUI.openRestoreWindow();
                                }
                                isResetWinodow = false;
   								device.DisConnected += source_DisConnected;
                        		// The handler is attached again before the run is closed as a
                        		// success.
                        		this.WipeComplete_success();
                        	}
                        	}
                );
        }

        /// <summary>
        /// Ends the iPhone run after the post-restart user-data task; it reports success for any
        /// result the task gives, doing the same work as WipeComplete_success.
        /// </summary>
        private void WipeFillBlankDataComplete(object sender, SyncCompletedEventArgs e)
        {
            if (isWorking)
            {
                isWorking = false;
                isComplete = true;
            }
            	currentWorkItem = WipeListItem.WipeNote;
	         	isWiping = false;
                base.InvokeOnMainThread(
                   delegate
                       {
                            if (currentDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
			                {
			                    UpdateUIState((int)WipeListItem.WipeFillBlankData, WipeStatus.WipeComplete, 100);
			                    Syromex.CBS.ProductClient.CommIncreaseDataCollect("EraseAllDataComplete", "iOSEraseAllDataComplete");
			                }
			                else
			                {
			                    UpdateUIState((int)WipeListItem.WipePersonalData, WipeStatus.WipeComplete, 100);
			                    Syromex.CBS.ProductClient.CommIncreaseDataCollect("EraseAllDataComplete", "AndroidEraseAllDataComplete");
			                }
		                            
                      }
                );
        }
    }
}
