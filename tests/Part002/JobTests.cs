using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using IPhone;
using Xunit;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Backup.Archive;
using ZALRELIN.Serialization;

namespace Tests.Part002
{
	/// <summary>
	/// The jobs a user reaches without a phone, done through the launcher as the window does them.
	/// Each test runs the program in a folder of its own: HOME (the backups, the iTunes folders)
	/// and the program's folder (Config.ini beside the program: links to the launcher's files).
	/// </summary>
	public partial class JobTests : IDisposable
	{
		readonly string home = Path.Combine (Path.GetTempPath (), "part002-" + Guid.NewGuid ().ToString ("N"));
		readonly StringBuilder output = new StringBuilder ();
		Process p;

		public JobTests ()
		{
			string tests = Path.GetDirectoryName (typeof (JobTests).Assembly.Location);
			string bin = Path.GetFullPath (Path.Combine (tests, "../../../stubs/Host/bin/Debug"));
			Directory.CreateDirectory (home);
			using (Process cp = Process.Start ("cp", "-rs \"" + bin + "/.\" \"" + App + "\""))
				cp.WaitForExit ();
		}

		string App {
			get { return Path.Combine (home, "app"); }
		}

		public void Dispose ()
		{
			if (p != null && !p.HasExited)
				p.Kill ();
			Directory.Delete (home, true);
		}

		void Start ()
		{
			ProcessStartInfo info = new ProcessStartInfo ("mono", "\"" + Path.Combine (App, "Host.exe") + "\"") {
				UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = App,
			};
			info.EnvironmentVariables ["HOME"] = home;
			info.EnvironmentVariables.Remove ("XDG_CONFIG_HOME");
			p = Process.Start (info);
			p.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine (e.Data); Monitor.PulseAll (output); } };
			p.BeginOutputReadLine ();
		}

		/// <summary>Sends one user action and waits until the window has been sent each given text since.</summary>
		string Act (string line, params string [] waitFor)
		{
			lock (output) {
				int from = output.Length;
				p.StandardInput.WriteLine (line);
				DateTime end = DateTime.Now.AddSeconds (30);
				foreach (string text in waitFor)
					while (output.ToString ().IndexOf (text, from, StringComparison.Ordinal) < 0) {
						Assert.True (DateTime.Now < end, output.ToString ());
						Monitor.Wait (output, TimeSpan.FromSeconds (1));
					}
				return output.ToString ().Substring (from);
			}
		}

		string Backup (string name)
		{
			string dir = Path.Combine (home, ".config/ZALRELIN/Backup");
			Directory.CreateDirectory (dir);
			string path = Path.Combine (dir, name);
			BackupDevice device = (BackupDevice) BackupFileManager.CreateDevice (path, string.Empty, BackupRestoreMode.Backup);
			Assert.True (device.Connect ());
			device.DeviceInfo.DisplayName = name;
			Assert.True (((ZALRELIN.Device.IMobileWriteSync) device.DeviceInfo).Save (null, null).WaitDone ());
			device.DisConnect ();
			device.Dispose ();
			return path;
		}

		/// <summary>
		/// Job 4: the restore page lists the program's backups of its backup folder, the latest
		/// first, each with the ID the window hands back to choose or delete it; a deleted backup
		/// leaves the disk and the list.
		/// </summary>
		[Fact]
		public void TheProgramsBackupsAreListedLatestFirstAndOneIsDeleted ()
		{
			string older = Backup ("Ann_20240101_093000.bak");
			File.SetLastWriteTime (older, new DateTime (2024, 1, 1));
			string newer = Backup ("Bob_20240202_093000.bak");
			Start ();
			string list = Act ("enterTransModePage:restore: kTransMode_Restore kRestoreMode_FromMobileTrans", "[Transface setRestoreData:");
			Assert.Contains ("{\"kRestoreDataItemTitle\":\"Bob\",\"kRestoreDataItemBackupTime\":", list);
			Assert.Contains ("\"kRestoreDataItemID\":\"0\",\"kRestoreDataItemBackupPath\":\"" + newer + "\"}", list);
			Assert.Contains ("{\"kRestoreDataItemTitle\":\"Ann\",\"kRestoreDataItemBackupTime\":", list);
			Assert.Contains ("\"kRestoreDataItemID\":\"1\",\"kRestoreDataItemBackupPath\":\"" + older + "\"}", list);
			list = Act ("deleteBackupFile: {\"kRestoreDataItemID\":\"1\"}", "[Transface setRestoreData:");
			Assert.False (File.Exists (older), list);
			Assert.True (File.Exists (newer));
			Assert.DoesNotContain ("Ann", list.Substring (list.IndexOf ("[Transface setRestoreData:")));
		}

		/// <summary>
		/// Job 4: a backup the user renamed, its last underscore near the start of its name, is
		/// listed under its file name.
		/// </summary>
		[Fact]
		public void ARenamedBackupIsListedUnderItsFileName ()
		{
			string renamed = Backup ("my_phone.bak");
			Start ();
			string list = Act ("enterTransModePage:restore: kTransMode_Restore kRestoreMode_FromMobileTrans", "[Transface setRestoreData:");
			Assert.Contains ("{\"kRestoreDataItemTitle\":\"my_phone\",\"kRestoreDataItemBackupTime\":", list);
			Assert.Contains ("\"kRestoreDataItemBackupPath\":\"" + renamed + "\"}", list);
		}

		/// <summary>
		/// Job 5: the restore page's sources other than the program's own: an iTunes backup of the
		/// user's backup folder, then a BlackBerry 7 backup of a folder the user adds.
		/// </summary>
		[Fact]
		public void TheRestorePageListsTheiTunesBackupsAndTheBlackBerryBackupsOfAnAddedFolder ()
		{
			string itunes = Path.Combine (home, "Library/Application Support/MobileSync/Backup/udid");
			Directory.CreateDirectory (itunes);
			new NSDictionary { { "Display Name", "Ann's iPhone" } }.Save (Path.Combine (itunes, "Info.plist"), NSPropertyListFormat.Binary);
			new NSDictionary { { "Date", new DateTime (2014, 5, 1) }, { "UUID", "udid" } }.Save (Path.Combine (itunes, "Status.plist"), NSPropertyListFormat.Binary);
			new NSDictionary { { "IsEncrypted", false } }.Save (Path.Combine (itunes, "Manifest.plist"), NSPropertyListFormat.Binary);
			File.WriteAllBytes (Path.Combine (itunes, "Manifest.mbdb"), new byte [] { (byte) 'm', (byte) 'b', (byte) 'd', (byte) 'b', 5, 0 });
			string bb = Path.Combine (home, "bb");
			Directory.CreateDirectory (bb);
			using (ZipOutputStream zip = new ZipOutputStream (File.Create (Path.Combine (bb, "Bold 9900.bbb")))) {
				byte [] xml = Encoding.UTF8.GetBytes ("<BlackBerry_Backup><Version>3.0</Version><Databases></Databases></BlackBerry_Backup>");
				zip.PutNextEntry (new ZipEntry ("BlackBerry_Backup.xml"));
				zip.Write (xml, 0, xml.Length);
			}
			Start ();
			string list = Act ("enterTransModePage:restore: kTransMode_Restore kRestoreMode_FromiTunesBackup", "[Transface setRestoreData:");
			Assert.Contains ("\"kRestoreDataItemTitle\":\"Ann's iPhone\"", list);
			Act ("changeRestoreMode: kRestoreMode_FromBlackBerry", "[Transface setRestoreData: []]");
			list = Act ("addBlackBerryBackupSearchPath: \"" + bb + "\"", "[Transface setRestoreData:");
			Assert.Contains ("\"kRestoreDataItemTitle\":\"Bold 9900\"", list);
		}
	
		static string Encoded (string text)
		{
			return Convert.ToBase64String (Encoding.BigEndianUnicode.GetBytes (text));
		}

		/// <summary>
		/// Job 7: unregistered, the device-limit record beside the program (two phones, a business
		/// licence's e-mail) is what the window is told, and the window cannot clear it.
		/// </summary>
		[Fact]
		public void TheDeviceLimitRecordIsShownUnregisteredAndStaysWhenTheWindowClearsIt ()
		{
			File.WriteAllText (Path.Combine (App, "Config.ini"), "[System]\nlimitDeviceInfo=" + Encoded ("35000001:2|35000002:1|") + "\n");
			File.WriteAllText (Path.Combine (App, "AppResource.ini"), "[System]\nBusinesslimitDeviceEmail=" + Encoded ("shop@example.com") + "\n");
			Start ();
			Assert.Contains ("oldLimitCount -> 2", Act ("oldLimitCount", "oldLimitCount ->"));
			Assert.Contains ("oldlimitDevices -> [\"35000001\",\"35000002\"]", Act ("oldlimitDevices", "oldlimitDevices ->"));
			Assert.Contains ("oldlimitEmail -> \"shop@example.com\"", Act ("oldlimitEmail", "oldlimitEmail ->"));
			Act ("cleanLimitDevices", "cleanLimitDevices ->");
			Assert.Contains ("oldLimitCount -> 2", Act ("oldLimitCount", "oldLimitCount ->"));
		}

		/// <summary>
		/// Job 2: an iPhone plugged in (the phone stand-in behind usbmuxd, its USB device announced
		/// through the launcher) is listed, and connected into a slot when a page is entered: the
		/// window is told its name and its state; unplugged, it is gone and the window is told the
		/// count 0.
		/// </summary>
		[Fact]
		public void APluggediPhoneIsConnectedWithItsNameThenUnpluggedAndGone ()
		{
			const string usb = "{\"locationID\":\"1\",\"USB Product Name\":\"iPhone\",\"USB Serial Number\":\"00008020-000A\",\"idVendor\":\"1452\",\"idProduct\":\"4776\","
				+ "\"DeviceInterface\":[{\"bInterfaceClass\":255,\"bInterfaceSubClass\":254,\"bInterfaceProtocol\":2,\"bNumEndpoints\":2}]}";
			using (IPhonePeer phone = new IPhonePeer ()) {
				phone.Plug ("00008020-000A", IPhonePeer.Dict ("DeviceName", "Ann's iPhone", "ProductType", "iPhone10,3", "ProductVersion", "12.4"));
				Start ();
				Act ("@plug " + usb, "@plug ->");
				// The hub's scan runs on its own thread: the phone is listed once the scan has found it.
				string list = string.Empty;
				for (int i = 0; i < 100 && !list.Contains ("\"ID\":\"1\"}]"); i++, Thread.Sleep (100))
					list = Act ("getDevices", "getDevices ->");
				Assert.Contains ("\"ID\":\"1\"}]", list);
				string connect = Act ("enterTransModePage:restore: kTransMode_Phone kRestoreMode_FromMobileTrans", "didChangeState: 3]");
				Assert.Contains ("didChangeName: \"Ann's iPhone\"]", connect);
				Assert.Contains ("currentDeviceInfo -> \" iPhone 10 (12.4)\\n\"", Act ("currentDeviceInfo", "currentDeviceInfo ->"));
				Act ("@unplug " + usb, "[Transface mobileDidChangeConnectCount: 0]");
				Assert.Contains ("currentDeviceInfo -> \"\"", Act ("currentDeviceInfo", "currentDeviceInfo ->"));
			}
		}

		/// <summary>Job 8: what the window collects reaches the usage data helper in the form of its type.</summary>
		[Fact]
		public void TheWindowsUsageDataReachesTheHelperByType ()
		{
			Start ();
			Assert.Contains ("[WSHPHelper customStringDataCollect: \"Feedback\" value: \"slow copy\"]", Act ("collect:key:type: Feedback \"slow copy\" kDataCollectType_CustomString", "collect:key:type: ->"));
			Assert.Contains ("[WSHPHelper autoCreatedIncreaseDataCollect: \"Home\" key: \"Buy\"]", Act ("collect:key:type: Home Buy kDataCollectType_AutoCreated", "collect:key:type: ->"));
			Assert.Contains ("[WSHPHelper commIncreaseDataCollect: \"Home\" key: \"Help\"]", Act ("collect:key:type: Home Help kDataCollectType_Common", "collect:key:type: ->"));
		}
	}
}
