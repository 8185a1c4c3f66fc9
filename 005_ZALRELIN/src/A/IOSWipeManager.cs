/*
 * Creates wipe and scan tasks for one device and starts each on the thread pool, handing the
 * running task back to the caller. FullWipe and PartWipe both build a WipeTask, one choosing steps
 * by a category mask and the other by a finer some-category mask. The task runs its selected steps
 * in a fixed order, announces each through the step handler, records each result on a shared SMJ
 * progress, and ends with an optional app step. AB can stop a wipe at any time through a stopped
 * flag that is checked before every step. ScanTask feeds WipeScan reports into a list and passes
 * that list to the completed handler.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace A
{
	/// <summary>
	/// Keeps the device and its connection; each task built here receives one of them.
	/// </summary>
	class IOSWipeManager : IWipeManager
	{
		private PelmeVia device;


		private NLJ connection;

		public IOSWipeManager(PelmeVia owner, NLJ info)
		{
			device = owner;
			connection = info;
		}

		/// <summary>
		/// Builds a WipeAll task from the category mask, leaving the some-category mask at its
		/// default of zero, and starts it before returning it.
		/// </summary>
		public IDeviceTask FullWipe(ZALRELIN.Device.WipeLevel level, ZALRELIN.Device.WipeCategory category, ZALRELIN.Device.SyncCompletedHandler completed, WipeStepChangedEventHandler stepChanged, object state)
		{
			WipeTask wipe = new WipeTask(device, ZALRELIN.Device.BELVORIA.WipeType.WipeAll, level, category, default(ZALRELIN.Device.WipeSomeCategory), completed, stepChanged, state);
			wipe.IB();
			return wipe;
		}

		/// <summary>
		/// Builds a WipeSome task from the some-category mask, leaving the category at its default
		/// of zero, and starts it before returning it.
		/// </summary>
		public IDeviceTask PartWipe(ZALRELIN.Device.WipeLevel level, ZALRELIN.Device.WipeSomeCategory categories, ZALRELIN.Device.SyncCompletedHandler completed, WipeStepChangedEventHandler stepChanged, object state)
		{
			WipeTask wipe = new WipeTask(device, ZALRELIN.Device.BELVORIA.WipeType.WipeSome, level, default(ZALRELIN.Device.WipeCategory), categories, completed, stepChanged, state);
			wipe.IB();
			return wipe;
		}

		/// <summary>
		/// Starts a scan over the connection. Its results reach the caller only through the
		/// completed handler.
		/// </summary>
		public IDeviceTask BB(ZALRELIN.Device.SyncCompletedHandler completed, KMJ options)
		{
			ScanTask scan = new ScanTask(connection, completed, options);
			scan.IB();
			return scan;
		}

		/// <summary>
		/// Returns true only when la returns 0 for the path; every other code counts as failure.
		/// </summary>
		public bool DeEncryBackup(string path)
		{
			bool flag = true;
			FKJ fileWiper = new FKJ(connection);
			flag = fileWiper.la(path) == 0;
			return flag;
		}
		/// <summary>
		/// One wipe run. It keeps the request, the helper used by the running step so that AB can
		/// reach it, and a stopped flag that is checked before each step.
		/// </summary>
		private class WipeTask : PMJ
		{
			private PelmeVia owner;


			private ZALRELIN.Device.WipeLevel level;


			private ZALRELIN.Device.WipeCategory category;


			private ZALRELIN.Device.WipeSomeCategory someCategory;


			private ZALRELIN.Device.BELVORIA.WipeType wipeType;


			private ZALRELIN.Device.SyncCompletedHandler completedHandler;


			private WipeStepChangedEventHandler stepHandler;


			private object userState;


			/// <summary>
			/// Number of counted steps. It is given to the base as VF and to SMJ, and WC raises it
			/// to 1 when it is zero.
			/// </summary>
			private int stepCount;


			/// <summary>
			/// Set only by AB. Steps test it before they start and again after the data read, so a
			/// stop ends the run once the current step returns.
			/// </summary>
			private bool stopped;


			/// <summary>
			/// Replaced by RunInstallStep, so AB stops the app helper that is actually in use.
			/// </summary>
			private FLJ appWiper;


			private string dataPath;


			private UKJ dataWiper;


			/// <summary>
			/// Replaced in the notes step, so AB reaches the helper that is running.
			/// </summary>
			private TKJ notesWiper;


			private ZALRELIN.Device.WipeStep currentStep;


			/// <summary>
			/// Built once in the constructor; the reminders step uses this instance.
			/// </summary>
			private FKJ fileWiper;


			/// <summary>
			/// Replaced in the calendar step; AB calls I(true) on whichever instance was assigned
			/// last.
			/// </summary>
			private VKJ calendarWiper;


			/// <summary>
			/// If building the data path or the helpers throws, the error is traced and swallowed,
			/// and the fields after the failing line keep their defaults.
			/// </summary>
			public WipeTask(PelmeVia device, ZALRELIN.Device.BELVORIA.WipeType type, ZALRELIN.Device.WipeLevel wipeLevel, ZALRELIN.Device.WipeCategory wipeCategory, ZALRELIN.Device.WipeSomeCategory wipeSomeCategory, ZALRELIN.Device.SyncCompletedHandler completed, WipeStepChangedEventHandler stepChanged, object state) : base(false, state, completed)
			{
				wipeType = type;
				someCategory = wipeSomeCategory;
				owner = device;
				level = wipeLevel;
				category = wipeCategory;
				completedHandler = completed;
				stepHandler = stepChanged;
				userState = state;
				appWiper = GQJ.I;
				notesWiper = HQJ.I;
				calendarWiper = IQJ.I;
				// Must run after category and someCategory are assigned, because the count is read
				// from both of them.
				stepCount = CountSteps();
				base.VF = stepCount;
				try
				{
					dataPath = System.IO.Path.Combine(device.c_.Z, device.c_.HB);
					dataWiper = new UKJ(device.c_);
					currentStep = ZALRELIN.Device.WipeStep.WipeStepFirst;
					fileWiper = new FKJ(device.c_);
				}
				catch (Exception ex)
				{
					System.Diagnostics.Trace.WriteLine(WOJ.I(20591));
					System.Diagnostics.Trace.WriteLine(ex);
				}
			}

			/// <summary>
			/// Zeroes VF, raises stopped so that no later step starts, and asks each helper that
			/// exists to stop the work it is doing.
			/// </summary>
			public override void AB()
			{
				base.VF = 0;
				stopped = true;
				if (appWiper != null)
				{
					appWiper.Z();
				}
				if (notesWiper != null)
				{
					notesWiper.I();
				}
				if (fileWiper != null)
				{
					fileWiper.Z();
				}
				if (calendarWiper != null)
				{
					calendarWiper.I(true);
				}
			}


			/// <summary>
			/// Adds one for each set bit among 2 to 0x20 of category and 2 to 0x800 of
			/// someCategory. Example: category 2|4|0x20 with someCategory 0 gives 3.
			/// </summary>
			protected int CountSteps()
			{
				int result = 0;
				if (((int)category & 2) == 2)
				{
					result++;
				}
				if (((int)category & 4) == 4)
				{
					result++;
				}
				if (((int)category & 8) == 8)
				{
					result++;
				}
				if (((int)category & 0x10) == 16)
				{
					result++;
				}
				if (((int)category & 0x20) == 32)
				{
					result++;
				}
				if (((int)someCategory & 2) == 2)
				{
					result++;
				}
				if (((int)someCategory & 4) == 4)
				{
					result++;
				}
				if (((int)someCategory & 8) == 8)
				{
					result++;
				}
				if (((int)someCategory & 0x10) == 16)
				{
					result++;
				}
				if (((int)someCategory & 0x20) == 32)
				{
					result++;
				}
				if (((int)someCategory & 0x40) == 64)
				{
					result++;
				}
				if (((int)someCategory & 0x80) == 128)
				{
					result++;
				}
				if (((int)someCategory & 0x100) == 256)
				{
					result++;
				}
				if (((int)someCategory & 0x200) == 512)
				{
					result++;
				}
				if (((int)someCategory & 0x400) == 1024)
				{
					result++;
				}
				if (((int)someCategory & 0x800) == 2048)
				{
					result++;
				}
				return result;
			}

			/// <summary>
			/// Calls JC(0), then queues the inherited GD on the thread pool, so the caller does not
			/// wait for the wipe.
			/// </summary>
			public void IB()
			{
				base.JC(0);
				System.Threading.ThreadPool.QueueUserWorkItem((object state) => this.GD());
			}

			protected void Run(object state)
			{
				GD();
			}

			/// <summary>
			/// Runs the steps chosen in someCategory in this order: data (0x4000), SMS, calls,
			/// photos, videos, notepad, memos, email, voicemail, contacts, calendar (0x2000),
			/// reminders (0x400), bookmarks (0x1000). A failure does not skip later steps. The
			/// value returned comes from the last step that set flag; the calendar step never sets
			/// it.
			/// </summary>
			private bool WipeSelected(LMJ progress)
			{
				bool flag = true;
				if (((int)someCategory & 16384) == 16384)
				{
					if (flag && !stopped)
					{
						ReportStep(ZALRELIN.Device.WipeStep.WipeStepData);
						// A true EB counts as failure. This result is reported on the task itself
						// through base SC and OC, not on progress, and nothing is reported if a
						// stop came during the read.
						bool dataFailed = owner.c_.EB;
						if (!stopped)
						{
							if (dataFailed)
							{
								base.SC = IHK.WipeFailed;
								OC();
								flag = false;
							}
							else
							{
								base.SC = IHK.WipeSucceeded;
								OC();
								flag = true;
							}
						}
					}
				}
				if ((((int)someCategory & 2) == 2) && !stopped)
				{
					ReportStep(ZALRELIN.Device.WipeStep.WipeStepSMS);
					// Each data-type step builds a fresh UKJ and passes it the shared progress
					// object.
					dataWiper = new UKJ(owner.c_);
					flag = dataWiper.I(RecoverDataType.DT_TYPE_SMS, progress);
					if (flag)
					{
						progress.SC = IHK.WipeSucceeded;
						VPK.I(WOJ.I(18494), UPK.Debug);
					}
					else
					{
						progress.SC = IHK.WipeFailed;
						VPK.I(WOJ.I(18563), UPK.Debug);
					}
					progress.OC();
				}
				if ((((int)someCategory & 4) == 4) && !stopped)
				{
					ReportStep(ZALRELIN.Device.WipeStep.WipeStepCall);
					dataWiper = new UKJ(owner.c_);
					flag = dataWiper.I(RecoverDataType.DT_TYPE_CALL, progress);
					if (flag)
					{
						progress.SC = IHK.WipeSucceeded;
						VPK.I(WOJ.I(18630), UPK.Debug);
					}
					else
					{
						progress.SC = IHK.WipeFailed;
						VPK.I(WOJ.I(18699), UPK.Debug);
					}
					progress.OC();
				}
				if ((((int)someCategory & 8) == 8) && !stopped)
				{
					ReportStep(ZALRELIN.Device.WipeStep.WipeStepPhotos);
					dataWiper = new UKJ(owner.c_);
					flag = dataWiper.I(RecoverDataType.DT_TYPE_PHOTO, progress);
					if (flag)
					{
						progress.SC = IHK.WipeSucceeded;
						VPK.I(WOJ.I(18766), UPK.Debug);
					}
					else
					{
						progress.SC = IHK.WipeFailed;
						VPK.I(WOJ.I(18841), UPK.Debug);
					}
					progress.OC();
				}
				if ((((int)someCategory & 0x10) == 16) && !stopped)
				{
					ReportStep(ZALRELIN.Device.WipeStep.WipeStepVideos);
					dataWiper = new UKJ(owner.c_);
					flag = dataWiper.I(RecoverDataType.DT_TYPE_VIDEO, progress);
					if (flag)
					{
						progress.SC = IHK.WipeSucceeded;
						VPK.I(WOJ.I(18914), UPK.Debug);
					}
					else
					{
						progress.SC = IHK.WipeFailed;
						VPK.I(WOJ.I(19005), UPK.Debug);
					}
					progress.OC();
				}
				if ((((int)someCategory & 0x20) == 32) && !stopped)
				{
					ReportStep(ZALRELIN.Device.WipeStep.WipeStepNotepad);
					dataWiper = new UKJ(owner.c_);
					flag = dataWiper.I(RecoverDataType.DT_TYPE_NOTEPAD, progress);
					if (flag)
					{
						progress.SC = IHK.WipeSucceeded;
						VPK.I(WOJ.I(19094), UPK.Debug);
					}
					else
					{
						progress.SC = IHK.WipeFailed;
						VPK.I(WOJ.I(19157), UPK.Debug);
					}
					progress.OC();
				}
				if ((((int)someCategory & 0x40) == 64) && !stopped)
				{
					ReportStep(ZALRELIN.Device.WipeStep.WipeStepMemos);
					dataWiper = new UKJ(owner.c_);
					flag = dataWiper.I(RecoverDataType.DT_TYPE_MEMO, progress);
					if (flag)
					{
						progress.SC = IHK.WipeSucceeded;
						VPK.I(WOJ.I(19218), UPK.Debug);
					}
					else
					{
						progress.SC = IHK.WipeFailed;
						VPK.I(WOJ.I(19289), UPK.Debug);
					}
					progress.OC();
				}
				if ((((int)someCategory & 0x80) == 128) && !stopped)
				{
					ReportStep(ZALRELIN.Device.WipeStep.WipeStepEmail);
					dataWiper = new UKJ(owner.c_);
					flag = dataWiper.I(RecoverDataType.DT_TYPE_EMAIL, progress);
					if (flag)
					{
						progress.SC = IHK.WipeSucceeded;
						VPK.I(WOJ.I(19358), UPK.Debug);
					}
					else
					{
						progress.SC = IHK.WipeFailed;
						VPK.I(WOJ.I(19439), UPK.Debug);
					}
					progress.OC();
				}
				if ((((int)someCategory & 0x100) == 256) && !stopped)
				{
					ReportStep(ZALRELIN.Device.WipeStep.WipeStepVoiceMail);
					string path = System.IO.Path.Combine(owner.c_.AB, owner.c_.HB);
					dataWiper = new UKJ(owner.c_);
					flag = dataWiper.I(RecoverDataType.DT_TYPE_VOICEMAIL, progress);
					if (flag)
					{
						VPK.I(WOJ.I(19518), UPK.Debug);
						progress.SC = IHK.WipeSucceeded;
					}
					else
					{
						VPK.I(WOJ.I(19581), UPK.Debug);
						progress.SC = IHK.WipeFailed;
					}
					progress.OC();
				}
				if ((((int)someCategory & 0x200) == 512) && !stopped)
				{
					ReportStep(ZALRELIN.Device.WipeStep.WipeStepContact);
					CKJ contacts = new CKJ(owner.c_);
					flag = contacts.Z(progress);
					if (flag)
					{
						progress.SC = IHK.WipeSucceeded;
						VPK.I(WOJ.I(19642), UPK.Debug);
					}
					else
					{
						progress.SC = IHK.WipeFailed;
						VPK.I(WOJ.I(19701), UPK.Debug);
					}
					progress.OC();
				}
				if ((((int)someCategory & 0x2000) == 8192) && !stopped)
				{
					ReportStep(ZALRELIN.Device.WipeStep.WipeStepCalendar);
					calendarWiper = new VKJ(owner.c_);
					// Maps the return code: 0 succeeds with RC 0, -3 marks the step stopped, -1
					// and -2 fail with their own RC and message, and any other non-zero code fails
					// and leaves RC and CB as they were.
					int code = calendarWiper.I(progress);
					if (code == 0)
					{
						progress.SC = IHK.WipeSucceeded;
						progress.RC = 0;
						VPK.I(WOJ.I(19758), UPK.Debug);
					}
					else if (code == -3)
					{
						progress.RC = -3;
						progress.CB = WOJ.I(19835);
						progress.SC = IHK.WipeStopped;
						VPK.I(WOJ.I(19854), UPK.Debug);
					}
					else
					{
						if (code == -1)
						{
							progress.RC = -1;
							progress.CB = WOJ.I(19935);
						}
						else if (code == -2)
						{
							progress.RC = -2;
							progress.CB = WOJ.I(19958);
						}
						progress.SC = IHK.WipeFailed;
						VPK.I(WOJ.I(19979), UPK.Debug);
					}
					progress.OC();
				}
				if ((((int)someCategory & 0x400) == 1024) && !stopped)
				{
					ReportStep(ZALRELIN.Device.WipeStep.WipeStepReminders);
					// Passes the wipe type and owner.c_.Z with an empty second string to the
					// fileWiper built in the constructor.
					flag = fileWiper.I(wipeType, owner.c_.Z, string.Empty, progress);
					if (flag)
					{
						progress.SC = IHK.WipeSucceeded;
						VPK.I(WOJ.I(20054), UPK.Debug);
					}
					else
					{
						progress.SC = IHK.WipeFailed;
						VPK.I(WOJ.I(20135), UPK.Debug);
					}
					progress.OC();
				}
				if ((((int)someCategory & 0x1000) == 4096) && !stopped)
				{
					VPK.I(WOJ.I(20214), UPK.Debug);
					ReportStep(ZALRELIN.Device.WipeStep.WipeStepBookMark);
					FKJ bookmarks = new FKJ(owner.c_);
					string text = System.IO.Path.Combine(bookmarks.BB, owner.c_.HB);
					flag = bookmarks.I(text, progress);
					if (flag)
					{
						progress.SC = IHK.WipeSucceeded;
						VPK.I(WOJ.I(20257), UPK.Debug);
					}
					else
					{
						progress.SC = IHK.WipeFailed;
						// On failure the message built from the file path is put on both progress
						// and the task's own CB.
						string text2 = XOJ.I(text, WOJ.I(20304));
						progress.CB = text2;
						base.CB = text2;
						VPK.I(WOJ.I(20335), UPK.Debug);
						VPK.I(XOJ.I(WOJ.I(20386), progress.CB), UPK.Debug);
					}
					progress.OC();
				}
				return flag;
			}

			/// <summary>
			/// Runs the WipeAll steps in this order: pre-check (1), data (0x40), contacts (2),
			/// photo library (4), video library (8), notes (0x10). Each step also needs flag to
			/// still be true, so the first failure skips every later step. Example: category 1|2
			/// with a pre-check code of 5 sets RC to 5, fails, and contacts never runs.
			/// </summary>
			private bool WipeEverything(LMJ progress)
			{
				bool flag = true;
				if (((int)category & 1) == 1)
				{
					if (flag && !stopped)
					{
						ReportStep(ZALRELIN.Device.WipeStep.WipeStepPreCheck);
						// A non-zero Z is a failure code, and it is copied into RC.
						int precheckCode = owner.c_.Z;
						if (!stopped)
						{
							if (precheckCode != 0)
							{
								base.SC = IHK.WipeFailed;
								base.RC = precheckCode;
								OC();
								flag = false;
							}
							else
							{
								base.SC = IHK.WipeSucceeded;
								OC();
								flag = true;
							}
						}
					}
				}
				if (((int)category & 0x40) == 64)
				{
					if (flag && !stopped)
					{
						ReportStep(ZALRELIN.Device.WipeStep.WipeStepData);
						bool dataFailed = owner.c_.EB;
						if (!stopped)
						{
							if (dataFailed)
							{
								base.SC = IHK.WipeFailed;
								OC();
								flag = false;
							}
							else
							{
								base.SC = IHK.WipeSucceeded;
								OC();
								flag = true;
							}
						}
					}
				}
				if (((int)category & 2) == 2)
				{
					if (flag && !stopped)
					{
						ReportStep(ZALRELIN.Device.WipeStep.WipeStepContact);
						CKJ contacts = new CKJ(owner.c_);
						bool prepared = contacts.I();
						flag = contacts.I(progress);
						if (flag)
						{
							progress.SC = IHK.WipeSucceeded;
						}
						else
						{
							progress.SC = IHK.WipeFailed;
						}
						progress.OC();
					}
				}
				if (((int)category & 4) == 4)
				{
					if (flag && !stopped)
					{
						ReportStep(ZALRELIN.Device.WipeStep.WipeStepPhotoLib);
						WipeMedia media = new WipeMedia(owner.c_);
						flag = media.DelAllMedia(progress);
						if (!flag)
						{
							progress.SC = IHK.WipeFailed;
						}
						else
						{
							progress.SC = IHK.WipeSucceeded;
						}
						// Progress is forced to 100 after either outcome.
						progress.JC(100);
						progress.OC();
					}
				}
				if (((int)category & 8) == 8)
				{
					if (flag && !stopped)
					{
						ReportStep(ZALRELIN.Device.WipeStep.WipeStepVideoLib);
						WipePhoto photo = new WipePhoto(owner.c_);
						flag = photo.DelAllPhoto(progress);
						if (flag)
						{
							progress.SC = IHK.WipeSucceeded;
						}
						else
						{
							progress.SC = IHK.WipeFailed;
						}
						progress.JC(100);
						progress.OC();
					}
				}
				if (((int)category & 0x10) == 16)
				{
					if (flag && !stopped)
					{
						ReportStep(ZALRELIN.Device.WipeStep.WipeStepNotesLib);
						DLJ notes = new DLJ(owner.c_);
						// The result of the DLJ pass is only logged; flag is taken from the TKJ
						// helper that runs next.
						bool cleared = notes.I();
						if (cleared)
						{
							VPK.I(WOJ.I(20425), UPK.Debug);
						}
						else
						{
							VPK.I(WOJ.I(20476), UPK.Debug);
						}
						notesWiper = new TKJ(owner.c_);
						flag = notesWiper.I(progress);
						if (flag)
						{
							progress.SC = IHK.WipeSucceeded;
						}
						else if (stopped)
						{
							progress.SC = IHK.WipeStopped;
						}
						else
						{
							progress.SC = IHK.WipeFailed;
						}
						progress.OC();
					}
				}
				return flag;
			}

			/// <summary>
			/// Runs the app step when someCategory has 0x800, or when category has 0x20 and the
			/// earlier steps succeeded. Afterwards, if the run was stopped while succeeded is still
			/// true, the task reports WipeStopped. Example: category 0x20|2 with a failed contacts
			/// step passes false here, so no app step runs.
			/// </summary>
			private bool RunInstallStep(bool succeeded, SMJ steps)
			{
				if ((((int)someCategory & 0x800) == 2048) || (((int)category & 0x20) == 32 && succeeded))
				{
					if (!stopped)
					{
						VPK.I(WOJ.I(20525), UPK.Debug);
						ReportStep(ZALRELIN.Device.WipeStep.WipeStepInstallApp);
						appWiper = new FLJ(owner.c_);
						succeeded = appWiper.I(level, steps, wipeType);
						steps.JC(100);
						steps.OC();
						VPK.I(WOJ.I(20554), UPK.Debug);
					}
				}
				if (stopped && succeeded)
				{
					base.SC = IHK.WipeStopped;
					OC();
				}
				return succeeded;
			}

			/// <summary>
			/// Raises the step-changed event with the old and new step. currentStep moves forward
			/// only while a handler is attached.
			/// </summary>
			private void ReportStep(ZALRELIN.Device.WipeStep step)
			{
				if (stepHandler != null)
				{
					WipeStepChangedEventArgs args = new WipeStepChangedEventArgs(currentStep, step);
					stepHandler(this, args);
					currentStep = step;
				}
			}

			/// <summary>
			/// Chooses the step method from the wipe type and then always calls RunInstallStep.
			/// Example: WipeSome 0x800 runs only the app step; 0x802 runs SMS and then the app
			/// step, whatever the SMS result.
			/// </summary>
			protected override void WC()
			{
				bool flag = true;
				if (stepCount == 0)
				{
					// Prevents SMJ from ever being built with zero steps.
					stepCount = 1;
				}
				SMJ steps = new SMJ(this, stepCount);
				currentStep = ZALRELIN.Device.WipeStep.WipeStepFirst;
				// Category 32 is the 0x20 bit on its own, and someCategory 2048 is 0x800 on its
				// own. Both are left entirely to RunInstallStep, with flag still true.
				if (wipeType == ZALRELIN.Device.BELVORIA.WipeType.WipeAll && category != (ZALRELIN.Device.WipeCategory)32)
				{
					flag = WipeEverything(steps);
				}
				else if (wipeType == ZALRELIN.Device.BELVORIA.WipeType.WipeSome && (int)someCategory != 2048)
				{
					flag = WipeSelected(steps);
				}
				bool installed = RunInstallStep(flag, steps);
			}
		}
		/// <summary>
		/// Scans a path derived from the connection and collects every reported item into results.
		/// </summary>
		private class ScanTask : PMJ
		{
			private NLJ connection;


			private ZALRELIN.Device.SyncCompletedHandler completedHandler;


			private KMJ options;


			private string scanPath;


			private List<ScanMode> results;

			public ScanTask(NLJ info, ZALRELIN.Device.SyncCompletedHandler completed, KMJ scanOptions) : base(RPJ.I)
			{
				connection = info;
				completedHandler = completed;
				options = scanOptions;
				// The path is built once, here, from info.Z and info.KB.
				scanPath = NPJ.I(info.Z, WOJ.I(8490), info.KB);
				results = new List<ScanMode>();
			}

			public void IB()
			{
				base.JC(0);
				bool queued = System.Threading.ThreadPool.QueueUserWorkItem(delegate
				{
					this.GD();
				});
			}

			protected void Run(object state)
			{
				GD();
			}

			/// <summary>
			/// Uses AddItem as the scan callback. The completed handler receives the list, success
			/// and code 0 only when the scan returns true, so a failed scan raises no completion
			/// here.
			/// </summary>
			protected override void WC()
			{
				WipeScan scanner = new WipeScan(connection);
				if (scanner.I(scanPath, new QJJ(AddItem), JQJ.I(options)) && completedHandler != null)
				{
					completedHandler(this, new ZALRELIN.Device.SyncCompletedEventArgs(results, IHK.WipeSucceeded, 0, string.Empty));
				}
			}

			/// <summary>
			/// Appends one ScanMode for each report and returns 0 every time.
			/// </summary>
			private int AddItem(RecoverDataType dataType, int count, int progress, int size, string infoOne, string infoTwo)
			{
				List<ScanMode> list = results;
				ScanMode item = new ScanMode();
				item.DataType = dataType;
				item.Counts = count;
				item.Progress = progress;
				item.ScanInfoOne = infoOne;
				item.ScanInfoTwo = infoTwo;
				item.Size = size;
				list.Add(item);
				return 0;
			}
		}
	}
}
