using System.IO;
using System.Linq;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Tests.Part002
{
	/// <summary>
	/// The jobs on a Windows phone: the MTP phone's stand-in plugged in through the launcher, its
	/// storage a folder of HOME's WinPhone folder.
	/// </summary>
	public partial class JobTests
	{
		static string WinPhone (string serial)
		{
			return "{\"locationID\":\"5\",\"USB Product Name\":\"Lumia 950\",\"USB Vendor Name\":\"Microsoft\",\"USB Serial Number\":\"" + serial
				+ "\",\"USB Address\":\"3\",\"idVendor\":\"1118\",\"idProduct\":\"2560\",\"DeviceInterface\":[{\"bInterfaceClass\":255,\"bInterfaceSubClass\":255,\"bInterfaceProtocol\":255}]}";
		}

		/// <summary>
		/// Plugs the Windows phone in and waits until it is listed (the hub's scan runs on its own
		/// thread); the listing.
		/// </summary>
		string PlugWinPhone (string serial)
		{
			Act ("@plug " + WinPhone (serial), "@plug ->");
			string list = string.Empty;
			for (int i = 0; i < 100 && !list.Contains ("\"ID\":\"5\""); i++, Thread.Sleep (100))
				list = Act ("getDevices", "getDevices ->");
			return list;
		}

		/// <summary>Writes the files of a Windows phone's storage, each path with its bytes' count.</summary>
		string Storage (string serial, params string [] files)
		{
			string storage = Path.Combine (home, "WinPhone", serial, "storage");
			foreach (string file in files) {
				Directory.CreateDirectory (Path.GetDirectoryName (Path.Combine (storage, file)));
				File.WriteAllText (Path.Combine (storage, file), file.EndsWith (".pla") ? "Music/one.mp3\n" : new string ('x', 100));
			}
			return storage;
		}

		/// <summary>
		/// Job 4: a Windows phone backed up. Its photos, songs and video are counted on the backup
		/// page and the backup holds them; unplugged, the phone leaves, and plugged in again it is
		/// connected and read again; the restore page lists the backup and counts its photos against a Nokia
		/// phone (which takes no music or video).
		/// </summary>
		[Fact]
		public void AWindowsPhoneIsBackedUp ()
		{
			Storage ("LUMIA1", "Pictures/Camera Roll/a.jpg", "Pictures/Camera Roll/b.jpg", "Music/one.mp3", "Music/two.mp3", "Playlists/Mix.pla", "Videos/v.mp4");
			Nokia ("NOKIA3", 0);
			Start ();
			Assert.Contains ("getDevices -> [{\"DisplayName\":\"Microsoft Lumia 950\",\"ID\":\"5\"}]", PlugWinPhone ("LUMIA1"));
			Act ("enterTransModePage:restore: kTransMode_Backup kRestoreMode_FromMobileTrans", "[Transface mobile: 0 didChangeState: 3]",
				"[Transface content: 16 didChangeItemCount: 2]", "[Transface content: 32 didChangeItemCount: 2]", "[Transface content: 64 didChangeItemCount: 1]",
				"[Transface mobile: 1 didChangeState: 3]", "[Transface setTransferEnabled: YES]");
			Act ("startTransfer", "[Transface transferStateDidChanged: 2]");
			// A new backup takes the destination's place, named by the second it is made in: a second later.
			Thread.Sleep (1000);
			Act ("endTransfer", "startTransfer ->", "[Transface mobile: 1 didChangeState: 3]");
			string bak = Directory.GetFiles (Path.Combine (home, ".config/ZALRELIN/Backup")).Single ();
			using (ZipFile zip = new ZipFile (bak))
				Assert.Equal (new [] { "Camera Roll/a.jpg", "Camera Roll/b.jpg", "Card/Music/one.mp3", "Card/Music/two.mp3", "Videos/v.mp4" },
					zip.Cast<ZipEntry> ().Select (e => e.Name).Where (n => !n.EndsWith (".list")).OrderBy (n => n).ToArray ());

			Act ("@unplug " + WinPhone ("LUMIA1"), "[Transface mobileDidChangeConnectCount: 0]");
			Act ("@plug " + WinPhone ("LUMIA1"), "[Transface mobile: 0 didChangeState: 3]", "[Transface content: 16 didChangeItemCount: 2]");
			Act ("@unplug " + WinPhone ("LUMIA1"), "[Transface mobileDidChangeConnectCount: 0]");
			Act (Plug ("3", "NOKIA3"), "@plug ->");
			Act ("exitTranModePage", "exitTranModePage ->");
			string list = Act ("enterTransModePage:restore: kTransMode_Restore kRestoreMode_FromMobileTrans", "[Transface setRestoreData:", "[Transface mobile: 1 didChangeState: 3]");
			Assert.Contains ("\"kRestoreDataItemID\":\"0\",\"kRestoreDataItemBackupPath\":\"" + bak + "\"", list);
			Act ("changeSelectRestore: {\"kRestoreDataItemID\":\"0\"}", "[Transface content: 16 didChangeItemCount: 2]", "[Transface content: 32 didChangeState: 4]");
		}

		/// <summary>
		/// A Windows phone whose storage is not to be had is locked: it stays connecting while the
		/// program goes on, and is connected once it is unlocked (its storage there).
		/// </summary>
		[Fact]
		public void ALockedWindowsPhoneIsConnectedOnceUnlocked ()
		{
			Directory.CreateDirectory (Path.Combine (home, "WinPhone", "LUMIA2"));
			Start ();
			PlugWinPhone ("LUMIA2");
			Act ("enterTransModePage:restore: kTransMode_Backup kRestoreMode_FromMobileTrans", "OnBeginConnect...");
			Thread.Sleep (1000);
			Act ("isRegistered", "isRegistered -> 0");
			lock (output)
				Assert.DoesNotContain ("[Transface mobile: 0 didChangeState: 3]", output.ToString ());
			Storage ("LUMIA2", "Pictures/Camera Roll/a.jpg");
			Act ("currentDeviceInfo", "[Transface mobile: 0 didChangeState: 3]", "[Transface content: 16 didChangeItemCount: 1]");
		}
	}
}
