using System;
using System.IO;
using System.Linq;
using System.Threading;
using OneDriveService;
using Xunit;

namespace Tests.Part002
{
	/// <summary>
	/// The jobs on a phone: Nokia phones of the PC Suite stand-in plugged in through the launcher,
	/// each a folder of HOME's Nokia folder. The program runs unregistered: the trial sheet is
	/// answered to try, and the trial copies at most five contacts to a phone and nothing else.
	/// </summary>
	public partial class JobTests
	{
		/// <summary>A Nokia phone's folder: its version, contacts Ann1… (each with a number), a message, a photo.</summary>
		string Nokia (string serial, int contacts)
		{
			string dir = Path.Combine (home, "Nokia", serial);
			Directory.CreateDirectory (Path.Combine (dir, "contacts"));
			Directory.CreateDirectory (Path.Combine (dir, "messages", "inbox"));
			Directory.CreateDirectory (Path.Combine (dir, "E:", "Images", "Camera"));
			File.WriteAllText (Path.Combine (dir, "version"), "22.14\n");
			for (int i = 1; i <= contacts; i++)
				File.WriteAllText (Path.Combine (dir, "contacts", i.ToString ()), "1 2 Ann" + i + "\n2 32 +4420700" + i + "\n");
			if (contacts > 0) {
				File.WriteAllText (Path.Combine (dir, "messages", "inbox", "1"), "status 5\ntime 2013-07-14 21:05:09\nnumber +44207001\ntext Hello\n");
				File.WriteAllBytes (Path.Combine (dir, "E:", "Images", "Camera", "a.jpg"), new byte [] { 0xFF, 0xD8, 0xFF });
			}
			return dir;
		}

		static string Plug (string location, string serial)
		{
			return "@plug {\"locationID\":\"" + location + "\",\"USB Product Name\":\"Nokia N8\",\"USB Serial Number\":\"" + serial + "\",\"idVendor\":\"1057\",\"idProduct\":\"821\"}";
		}

		static string [] Names (string phone)
		{
			return Directory.GetFiles (Path.Combine (phone, "contacts")).Select (f => File.ReadAllLines (f) [0]).OrderBy (n => n).ToArray ();
		}

		/// <summary>
		/// Job 3: phone to phone. The content page counts the source's contacts, message and photo
		/// (a Nokia phone takes contacts only); clearing the destination is confirmed, and the copy,
		/// tried unregistered, brings the five contacts the trial sheet names and leaves the
		/// destination's own contact, as the trial does not clear.
		/// </summary>
		[Fact]
		public void TheTrialCopiesFiveContactsFromANokiaPhoneToAnother ()
		{
			Nokia ("NOKIA1", 6);
			string target = Nokia ("NOKIA2", 0);
			File.WriteAllText (Path.Combine (target, "contacts", "1"), "1 2 Kept\n");
			Start ();
			Act (Plug ("2", "NOKIA2"), "@plug ->");
			Act (Plug ("1", "NOKIA1"), "@plug ->");
			// The hub's scan runs on its own thread: the page is entered once it has listed both phones.
			string list = string.Empty;
			for (int i = 0; i < 100 && !(list.Contains ("\"ID\":\"1\"}") && list.Contains ("\"ID\":\"2\"}")); i++, Thread.Sleep (100))
				list = Act ("getDevices", "getDevices ->");
			Act ("enterTransModePage:restore: kTransMode_Phone kRestoreMode_FromMobileTrans", "[Transface content: 1 didChangeItemCount: 6]",
				"[Transface content: 2 didChangeItemCount: 1]", "[Transface content: 2 didChangeState: 4]", "[Transface content: 16 didChangeItemCount: 1]",
				"[Transface setTransferEnabled: YES]");
			Act ("setContent:isTransfer: kTransferContent_Contacts YES", "setContent:isTransfer: ->");
			Act ("setClearDestination: YES", "[Transface clearDataAlert:");
			Act ("@answer 1", "[Transface destionationDidChangeClearState: YES]");
			string trial = Act ("startTransfer", "[Transface trialLimitWindow]");
			Assert.Contains ("[Transface initializeTrialLimit: [\"Ann1\",\"Ann2\",\"Ann3\",\"Ann4\",\"Ann5\"]]", trial);
			Act ("@answer 1", "[Transface confirmContentAlert:");
			string copy = Act ("@answer 1", "[Transface transferStateDidChanged: 2]");
			Assert.Contains ("[Transface addTransferGroup: 1 forContent: 1 itemCount: 5]", copy);
			Act ("endTransfer", "startTransfer ->");
			Assert.Equal (new [] { "1 2 Ann1", "1 2 Ann2", "1 2 Ann3", "1 2 Ann4", "1 2 Ann5", "1 2 Kept" }, Names (target));
		}

		/// <summary>
		/// Job 4: a Nokia phone backed up. A backup stopped on the way keeps nothing; the next one
		/// is listed by the restore page, which counts its contacts, message and photo against a
		/// Nokia phone and restores the contacts the trial allows to it.
		/// </summary>
		[Fact]
		public void ANokiaPhoneIsBackedUpAndTheBackupRestoredToAnother ()
		{
			Nokia ("NOKIA1", 300);
			string target = Nokia ("NOKIA3", 0);
			string backups = Path.Combine (home, ".config/ZALRELIN/Backup");
			Start ();
			Act (Plug ("1", "NOKIA1"), "@plug ->");
			Act ("enterTransModePage:restore: kTransMode_Backup kRestoreMode_FromMobileTrans", "[Transface content: 1 didChangeItemCount: 300]",
				"[Transface content: 2 didChangeItemCount: 1]", "[Transface content: 16 didChangeItemCount: 1]", "[Transface setTransferEnabled: YES]");
			Act ("setContent:isTransfer: kTransferContent_SMS YES", "setContent:isTransfer: ->");
			Act ("setContent:isTransfer: kTransferContent_Picture YES", "setContent:isTransfer: ->");
			// Stopped once the copy runs (its first group transferring), not while it is still queued.
			Act ("startTransfer", "[Transface group: 1 didChangeState: 1]");
			Act ("cancelTransfer", "[Transface commonAlert:");
			Act ("@answer 1", "[Transface transferStateDidChanged: 6]");
			// The stopped backup is gone; a new one takes the destination's place.
			Act ("endTransfer", "startTransfer ->", "[Transface mobile: 1 didChangeState: 3]", "[Transface content: 16 didChangeItemCount: 1]");
			Assert.Empty (Directory.GetFiles (backups));
			string backup = Act ("startTransfer", "[Transface transferStateDidChanged: 2]");
			Assert.Contains (" forContent: 1 itemCount: 300]", backup);
			Act ("endTransfer", "startTransfer ->");
			string bak = Directory.GetFiles (backups).Single ();

			Act ("@un" + Plug ("1", "NOKIA1").Substring (1), "@unplug ->");
			Act (Plug ("3", "NOKIA3"), "@plug ->");
			Act ("exitTranModePage", "exitTranModePage ->");
			string list = Act ("enterTransModePage:restore: kTransMode_Restore kRestoreMode_FromMobileTrans", "[Transface setRestoreData:", "[Transface mobile: 1 didChangeState: 3]");
			Assert.Contains ("\"kRestoreDataItemID\":\"0\",\"kRestoreDataItemBackupPath\":\"" + bak + "\"", list);
			Act ("changeSelectRestore: {\"kRestoreDataItemID\":\"0\"}", "[Transface content: 1 didChangeItemCount: 300]",
				"[Transface content: 2 didChangeItemCount: 1]", "[Transface content: 16 didChangeItemCount: 1]");
			Act ("setContent:isTransfer: kTransferContent_Contacts YES", "setContent:isTransfer: ->");
			Act ("startTransfer", "[Transface trialLimitWindow]");
			Act ("@answer 1", "[Transface transferStateDidChanged: 2]");
			Act ("endTransfer", "startTransfer ->");
			Assert.Equal (new [] { "1 2 Ann1", "1 2 Ann2", "1 2 Ann3", "1 2 Ann4", "1 2 Ann5" }, Names (target));
		}

		/// <summary>
		/// Job 5: a Nokia phone restored from an iTunes backup (its address book and messages) and
		/// from a BlackBerry 7 backup: each is counted against the phone and its contact arrives.
		/// </summary>
		[Fact]
		public void ANokiaPhoneIsRestoredFromAniTunesAndABlackBerryBackup ()
		{
			string target = Nokia ("NOKIA3", 0);
			new Tests.Part023.iTunesBackupTests (Path.Combine (home, "Library/Application Support/MobileSync/Backup/udid")).WriteBackup ();
			string bb = Path.Combine (home, "bb");
			Directory.CreateDirectory (bb);
			Tests.Part014.Bbb.Write (bb, false, new [] { "Address Book - All", "SMS Messages" }, Tests.Part014.Bbb.Contact (0, "Bob Stone", "5550100"));
			Start ();
			Act (Plug ("3", "NOKIA3"), "@plug ->");
			Act ("enterTransModePage:restore: kTransMode_Restore kRestoreMode_FromiTunesBackup", "\"kRestoreDataItemTitle\":\"Ann's iPhone\"", "[Transface mobile: 1 didChangeState: 3]");
			Act ("changeSelectRestore: {\"kRestoreDataItemID\":\"0\"}", "[Transface content: 1 didChangeItemCount: 1]", "[Transface content: 2 didChangeItemCount: 2]");
			Act ("setContent:isTransfer: kTransferContent_Contacts YES", "setContent:isTransfer: ->");
			Act ("startTransfer", "[Transface trialLimitWindow]");
			Act ("@answer 1", "[Transface transferStateDidChanged: 2]");
			Act ("endTransfer", "startTransfer ->");
			Assert.Equal (new [] { "1 2 Ann" }, Names (target));

			Act ("changeRestoreMode: kRestoreMode_FromBlackBerry", "[Transface setRestoreData: []]");
			Act ("addBlackBerryBackupSearchPath: \"" + bb + "\"", "[Transface setRestoreData: [{");
			Act ("changeSelectRestore: {\"kRestoreDataItemID\":\"0\"}", "[Transface content: 1 didChangeItemCount: 1]");
			Act ("setContent:isTransfer: kTransferContent_Contacts YES", "setContent:isTransfer: ->");
			Act ("startTransfer", "[Transface trialLimitWindow]");
			Act ("@answer 1", "[Transface transferStateDidChanged: 2]");
			Act ("endTransfer", "startTransfer ->");
			Assert.Equal (new [] { "1 2 Ann", "1 2 Bob Stone" }, Names (target));
		}

		/// <summary>
		/// Job 5: a Nokia phone restored from a OneDrive account, the account service's stand-in at
		/// the address Config.ini gives. A token the service refuses leaves no contacts to restore
		/// and the program goes on; the account's token has its two contacts counted against the
		/// phone and brought by the trial; no token clears the source, so nothing is loaded.
		/// </summary>
		[Fact]
		public void ANokiaPhoneIsRestoredFromAOneDriveAccount ()
		{
			string target = Nokia ("NOKIA3", 0);
			string contacts = Path.Combine (home, "contacts.json");
			File.WriteAllText (contacts, "[{\"first_name\":\"Ann\",\"last_name\":\"Lee\",\"phones\":{\"mobile\":\"07700 900123\"}},{\"first_name\":\"Bo\"}]");
			using (AccountService service = new AccountService ("t0k3n", contacts)) {
				File.WriteAllText (Path.Combine (App, "Config.ini"), "[OneDrive]\nApiUrl=" + service.Address + "\n");
				Start ();
				Act (Plug ("3", "NOKIA3"), "@plug ->");
				Act ("enterTransModePage:restore: kTransMode_Restore kRestoreMode_FromOneDriver", "[Transface mobile: 1 didChangeState: 3]");
				Act ("changeoneDriveBackup: expired", "[Transface content: 1 didChangeItemCount: 0]", "[Transface setTransferEnabled: NO]");
				Act ("changeoneDriveBackup: t0k3n", "[Transface content: 1 didChangeItemCount: 2]", "[Transface setTransferEnabled: YES]");
				Assert.Contains ("[Transface initializeTrialLimit: [\"Ann Lee\",\"Bo\"]]", Act ("startTransfer", "[Transface trialLimitWindow]"));
				Act ("@answer 1", "[Transface transferStateDidChanged: 2]");
				Act ("endTransfer", "startTransfer ->");
				Assert.Equal (new [] { "1 2 Ann", "1 2 Bo" }, Names (target));
				Act ("changeoneDriveBackup: \"\"", "[Transface content: 1 didChangeState: 0]", "[Transface setTransferEnabled: NO]");
				Assert.DoesNotContain ("[Transface content: 1 didChangeState: 1]", Act ("currentDeviceInfo", "currentDeviceInfo ->"));
			}
		}
	}
}
