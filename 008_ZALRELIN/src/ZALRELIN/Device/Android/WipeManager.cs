/*
 * Erases user data on an Android device by category, running the selected steps one after another
 * on an AsyncTask. FullWipe starts a WipeTask that handles apps, music and video, photos, the
 * storage card, messages with contacts, calls and calendar, and factory reset, in that fixed
 * order. A step runs only while the earlier steps succeeded and no cancel was asked. Each step
 * tells the caller its WipeStep and reports its own progress. The storage-card step listens for
 * storageinfo packets, which set flags in WipeStatus that end its wait loops.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using ZALRELIN.Common.ThreadEx;
using ZALRELIN.Data;
using ZALRELIN.Device.Android.Protocols;

namespace ZALRELIN.Device.Android
{
	class WipeManager : IWipeManager
	{
		AndroidDevice device;

		public WipeManager(AndroidDevice device)
		{
			this.device = device;
		}

		#region IWipeManager Members

		/// <summary>
		/// The task is started before it is returned, so the callbacks may fire before the caller
		/// holds the handle. level is not passed on.
		/// </summary>
		public IAsyncTask FullWipe(WipeLevel level, WipeCategory category,SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state)
		{
			WipeTask wipeTask = new WipeTask(device, category,callback,stepChanged,state);
			wipeTask.Start(false);
			return wipeTask;
		}


		public IAsyncTask PartWipe(WipeLevel level, WipeSomeCategory somecategory, SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state)
		{
			// 现在没有抹除建议
            throw new NotSupportedException();
		}

        public bool DeEncryBackup(string backupPassword)
        {
            throw new NotSupportedException();
        }

		#endregion

		/// <summary>
		/// Runs WipeAll once on the task's worker, then completes with its result.
		/// </summary>
		private class WipeTask : AsyncTask
		{
			AndroidDevice device;
			WipeCategory category;
			WipeStepChangedEventHandler stepChanged;
			object state;
            SyncCompletedHandler callback;
			bool bCancel;
			WipeStep oldStep;

			public WipeTask(AndroidDevice device, WipeCategory category, SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state)
				: base(callback, state)
			{
				this.device = device;
				this.category = category;
				this.callback = callback;
				this.stepChanged = stepChanged;
				this.state = state;
			}
			/// <summary>
			/// Only sets a flag. Work already in progress keeps running, and the flag is checked
			/// between steps and inside the storage-card loops.
			/// </summary>
			public override void Cancel()
			{
				bCancel = true;
			}
			/// <summary>
			/// bRet carries through the steps. A failed load, clear or reset sets it false, and no
			/// later step runs.
			/// </summary>
			private bool WipeAll()
			{
				bool bRet = true;
				if ((category & WipeCategory.App) == WipeCategory.App)
				{
					if (bRet)
					{
						if (!bCancel)
						{
							SetWipeStep(WipeStep.Apps);

							// 抹除第三方程序，保留系统自带App
							// 首先加载App到内存
							IAsyncTask Appstask = this.device.AppManager.Applications.Load(null, null);
							bRet = Appstask.WaitDone();
							if (bRet)
							{
								List<IDeviceAppItem> lsapp = new List<IDeviceAppItem>();
								// System apps are skipped, so only installed apps are cleared and
								// removed.
								for (int i = 0; i < this.device.AppManager.Applications.Count; i++)
								{
									if (this.device.AppManager.Applications[i].IsSystem)
										continue;
									lsapp.Add(this.device.AppManager.Applications[i]);
								}
								string strouput = string.Empty;
								for (int icnt = 0; icnt < lsapp.Count; icnt++)
								{
									// Each app is handled separately: its data is cleared with pm
									// clear, it is deleted and saved. Any exception is swallowed
									// so the remaining apps still run. With 4 apps, progress goes
									// 25, 50, 75, 100; with none, the loop and its division are
									// skipped.
									try
									{
										AdbHelper.ClearAppData(this.device, lsapp[icnt].PackageName, this.device.DeviceInfo.PSN, out strouput);
										lsapp[icnt].Delete();
										lsapp[icnt].Save(null, null).WaitDone();
										OnProgress((icnt + 1) * 100 / lsapp.Count);
									}
									catch
									{
									}
								}
							}
						}
						OnProgress(100);
					}
				}
				if ((category & WipeCategory.Music) == WipeCategory.Music)
				{
					if (bRet)
					{
						if (!bCancel)
						{
							SetWipeStep(WipeStep.Music);
							// 抹除音乐
							IAsyncTask musictask = this.device.MusicManager.ClearAll(null, null);
							// Video is cleared only after music succeeds, and 50% marks the
							// halfway point between them.
							bRet = musictask.WaitDone();
							if (bRet)
							{
								// 抹除视频
								this.OnProgress(50);
								IAsyncTask videotask = this.device.VideoManager.ClearAll(null, null);
								bRet = videotask.WaitDone();
							}
						}
						OnProgress(100);
					}
				}
				if ((category & WipeCategory.Photo) == WipeCategory.Photo)
				{
					if (bRet)
					{
						if (!bCancel)
						{
							SetWipeStep(WipeStep.Photo);
							// 抹除图片
							IAsyncTask phototask = this.device.PhotoManager.ClearAll(null, null);
							bRet = phototask.WaitDone();
						}
						OnProgress(100);
					}
				}
				// 抹除SDCard
				if ((category & WipeCategory.OTG) == WipeCategory.OTG)
				{
					if (bRet)
					{
						if (!bCancel)
						{
							SetWipeStep(WipeStep.OTG);
							if (bRet)
							{
								WipeStatus objr = new WipeStatus();
								int iinterval = 0;
								int isince = 1;
								float ipercent = 5f;
								objr.isWipefinished = false;
								objr.isClearfinished = false;
								objr.isfailed = false;
								string rootname = "/msg/body[@ns='storageinfo']";
								// The handler is registered before the wipe starts, so a packet
								// that arrives right away is not missed.
								this.device.Session.PacketDispatcher.AddHandler(rootname, new ReceivePacketHandler(objr.OnStorageInfoPacket));
								IAsyncTask asyntask = this.device.StorageInfos.WipeSdcard(null, null);
								bRet = asyntask.WaitDone();
								if (!bRet)
									objr.isfailed = true;
								bool IsCancel = false;
								int ilap = 0;
								IAsyncTask loadtask = null;
								// Waits for the "clearfinish" packet in 1-second sleeps. isince
								// reaches a multiple of 10 every 10 seconds, which raises
								// iinterval by 1, and progress is shown only while it stays below
								// 5, so this phase reports 1 to 4%.
								while (!objr.isClearfinished && this.device.IsOnline && !objr.isfailed)
								{
									// 取消
									if (bCancel)
									{
										// 取消抹除
										IAsyncTask canceltask = this.device.StorageInfos.CancelWipeSdcard(null, null);
										bRet = canceltask.WaitDone();
										IsCancel = true;
										break;
									}
									if (objr.isClearfinished)
										break;
									// 设置进度：抹除sdcard前，进度最大为5%
									Thread.Sleep(1000);
									isince++;
									if (isince % 10 == 0)
									{
										iinterval++;
										if (iinterval < ipercent)
											OnProgress(iinterval);
									}
								}
								// The first phase always ends at 5%, and the second phase scales
								// into the remaining 95%.
								OnProgress((int)ipercent);
								// 取消没有完成时继续轮询
								while (ilap < 5 && this.device.IsOnline && !objr.isWipefinished && !IsCancel && !objr.isfailed)
								{
									try
									{
										// 取消
										if (bCancel)
										{
											// 取消抹除
											IAsyncTask canceltask = this.device.StorageInfos.CancelWipeSdcard(null, null);
											bRet = canceltask.WaitDone();
											IsCancel = true;
											break;
										}
										loadtask = this.device.StorageInfos.Load(null, null);
										loadtask.WaitDone();
										if (this.device.StorageInfos.SyncState != SyncState.Failed)
											ilap = 0;
										else
											ilap++;
										this.device.StorageInfos.Reset();
										long total = this.device.StorageInfos.ExternalCard.Total
												   + this.device.StorageInfos.Card.Total
												   + this.device.StorageInfos.Memory.Total;
										long used = this.device.StorageInfos.ExternalCard.Available
												   + this.device.StorageInfos.Card.Available
												   + this.device.StorageInfos.Memory.Available;
										// Although named used, that sum holds the Available
										// values, so the percent is the occupied share scaled by
										// 0.95. For 100 total and 60 available: ceil(40) * 0.95 =
										// 38, reported as 43.
										int percent = (int)(Math.Ceiling((total - used) * 100f / (total)) * ((100f - ipercent) / 100f));
										OnProgress(percent + (int)ipercent);
									}
									catch
									{
										// 失败后休眠5s，继续
										ilap++;
										continue;
									}
									finally
									{
										// Runs on the exception path too, so a failed pass still
										// waits 5 seconds before the next one.
										Thread.Sleep(5000);
									}
								}
								// A failure from WipeSdcard or a "failed" packet overrides
								// whatever the cancel call returned.
								bRet = objr.isfailed ? false : bRet;
							}
						}
						OnProgress(100);
					}
				}
				if ((category & WipeCategory.Event) == WipeCategory.Event)
				{
					if (bRet)
					{
						if (!bCancel)
						{
							SetWipeStep(WipeStep.Event);
							// 抹除短信
							this.device.SmsManager.ClearAll(null, null).WaitDone();
							this.OnProgress(20);
							// 抹除联系人
							this.device.ContactManager.ClearAll(null, null).WaitDone();
							this.OnProgress(40);
                            // 抹除通话
                            this.device.CallManager.ClearAll(null, null).WaitDone();
							this.OnProgress(60);
							// 抹除日程
							bool eventb = this.device.CalendarManager.ClearAll(null, null).WaitDone();
							OnProgress(80);
							string strouput;
							try
							{
								// 为抹除更彻底，调用 adb shell pm clear com.android.providers.telephony
								strouput = string.Empty;
								// Clearing the provider apps' data removes what the per-item
								// clears leave behind. Exceptions are swallowed so the factory
								// reset still follows.
								AdbHelper.ClearAppData(this.device,"com.android.providers.telephony", this.device.DeviceInfo.PSN, out strouput);
								// adb shell pm clear com.android.providers.contacts
								AdbHelper.ClearAppData(this.device,"com.android.providers.contacts", this.device.DeviceInfo.PSN, out strouput);
								// adb shell pm clear com.android.providers.calendar
								bool bclear = AdbHelper.ClearAppData(this.device,"com.android.providers.calendar", this.device.DeviceInfo.PSN, out strouput);
							}
							catch
							{
							}

							
							// 恢复出厂设置
							IAsyncTask sendResetFatoryTask = device.ResetFactory(null, null);
							// The step's success comes only from the factory reset. A FactoryReset
							// category given as well sends a second reset in the step below.
							bRet = sendResetFatoryTask.WaitDone();
						}
						OnProgress(99);
					}
				}

				// 高级抹除
				if ((category & WipeCategory.FactoryReset) == WipeCategory.FactoryReset)
				{
					if (bRet && !bCancel)
					{
						// 恢复出厂设置
						IAsyncTask sendResetFatoryTask = device.ResetFactory(null, null);
						bRet = sendResetFatoryTask.WaitDone();
					}
				}
				return bRet;
			}


			/// <summary>
			/// oldStep is updated only when a handler is set, so each event carries the step
			/// reported before it.
			/// </summary>
			private void SetWipeStep(WipeStep curstep)
			{
				if (this.stepChanged != null)
				{
					WipeStepChangedEventArgs e = new WipeStepChangedEventArgs(oldStep, curstep);
					stepChanged(this, e);
					oldStep = curstep;
				}
			}

			/// <summary>
			/// If WipeAll throws, the method returns false without calling DoComplete.
			/// </summary>
			protected override bool OnWork(object workUserState)
			{
				try
				{
					bool bRet = WipeAll();
					DoComplete(bRet);
					return bRet;
				}
				catch
				{
					return false;
				}
			}

			/// <summary>
			/// 存储卡抹除状态
			/// </summary>
			internal sealed class WipeStatus
			{
				internal bool isClearfinished;
				internal bool isWipefinished;
				internal bool isfailed;

				/// <summary>
				/// Only the first phrase found in the packet text sets a flag. The flags only ever
				/// turn true, so a finished or failed wipe stays that way.
				/// </summary>
				internal void OnStorageInfoPacket(object send, XmlElement e)
				{
					if (e.InnerText.Contains("clearfinish"))
					{
						isClearfinished = true;
					}
					else if (e.InnerText.Contains("wipefinish"))
					{
						isWipefinished = true;
					}
					else if (e.InnerText.Contains("failed"))
					{
						isfailed = true;
					}
				}
			}
		}
	}
}
