using System;
using System.IO;
using MobileTrans;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Backup.Archive;

namespace Tests.Part002
{
	/// <summary>A transfer's groups as the transfer controller prepares them, on backups in the program's format.</summary>
	public class TransferListItemTests : IDisposable
	{
		readonly string dir = Path.Combine (Path.GetTempPath (), "part002-items-" + Guid.NewGuid ().ToString ("N"));

		class Root : IRootTransferTask
		{
			public string TransferCachePath { get { return Path.GetTempPath (); } }
			public bool CleanBeforeTransfer { get { return true; } }
			public TransferWorkState CurrentState { get { return default (TransferWorkState); } }
			public bool IsCompleted { get { return false; } }
			public bool IsCanceled { get { return false; } }
			public string TransferTipInfo { get; set; }
			public MobileTrans.UI.Transface TransferUI { get { return null; } }
			public bool IsDevicesOnline { get { return true; } }
			public void Cancel () { }
			public bool CheckDestDeviceFreeSpace (long needSpace) { return true; }
			public void UpdateProgress (int nGroupID, int step) { }
		}

		public TransferListItemTests ()
		{
			Directory.CreateDirectory (Path.Combine (dir, "src"));
			Directory.CreateDirectory (Path.Combine (dir, "dst"));
		}

		public void Dispose ()
		{
			Directory.Delete (dir, true);
		}

		BackupDevice Open (string folder)
		{
			BackupDevice device = (BackupDevice) BackupFileManager.GetFiles (Path.Combine (dir, folder), "") [0].Device;
			Assert.True (device.Connect ());
			return device;
		}

		void Create (string folder, int photoSize)
		{
			BackupDevice device = (BackupDevice) BackupFileManager.CreateDevice (Path.Combine (dir, folder, "Phone_20240101_093000.bak"), "", BackupRestoreMode.Backup);
			Assert.True (device.Connect ());
			Assert.True (((IMobileWriteSync) device.DeviceInfo).Save (null, null).WaitDone ());
			if (photoSize > 0) {
				IPhotoFolder photos = device.PhotoManager.Folders.Add ("DCIM/100APPLE", MediaFolderCategory.CameraRoll);
				Assert.True (photos.Save ().WaitDone ());
				IFileMedia photo = (IFileMedia) photos.Items.Add ("a.jpg", MediaType.Image, DateTime.Now, DateTime.Now);
				Assert.True (photo.Write (new MemoryStream (new byte [photoSize]), null, null).WaitDone ());
				Assert.True ((device.PhotoManager as IMobileListSync).Save (null).WaitDone ());
			}
			device.DisConnect ();
			device.Dispose ();
		}

		/// <summary>Clearing the destination frees what its photos take, which the free-space check counts.</summary>
		[Fact]
		public void ThePhotosTheDestinationHoldsCountAsTheSpaceClearingFrees ()
		{
			Create ("src", 0);
			Create ("dst", 5);
			BackupDevice source = Open ("src"), dest = Open ("dst");
			try {
				TransferPhotoListItem item = new TransferPhotoListItem (0, source, dest, new Root ());
				item.PrepareTransfer ();
				Assert.Equal (5, item.DestTotalSize);
			} finally {
				source.DisConnect ();
				dest.DisConnect ();
			}
		}
	}
}
