/*
 * Extracts a package archive into a new folder and records that folder on the package when
 * extraction succeeds. The folder sits under a root from GMK.Z.Z.I and the package's
 * PrimaryCodeText, and its name joins the file name with a random suffix. On ZipException the
 * extraction is retried once with a second option.
 */
using System;
using WUL.Zip;
using System.IO;

namespace A {
	
	internal class MNB : ITK
	{
		private TNB package;
		private string extractFolder;
		private string archivePath;
		
		public MNB(TNB I, string Z, ZALRELIN.Device.SyncCompletedHandler AB, object BB): 
				base(
				AB, 
				BB)
		{
			this.package = I;
			this.archivePath = Z;
		}
		
		/// <summary>
		/// Shared by all instances; each Extract draws the next suffix from a Random seeded with it
		/// and stores the draw back, under seedLock.
		/// </summary>
		private static int seed = new Random(Environment.TickCount).Next();
		private static readonly object seedLock = new object();
		
		protected override bool I(object I)
		{
			return this.Extract(this.package);
		}
		
		private bool Extract(TNB item)
		{
			string baseFolder = Path.Combine(GMK.Z.Z.I, item.PrimaryCodeText);
			int suffix;
			object lockObject = seedLock;
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				suffix = new Random(seed).Next();
				seed = suffix;
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			this.extractFolder = Path.Combine(baseFolder, LPB.I(Path.GetFileNameWithoutExtension(item.FileName), suffix.ToString()));
			try
			{
				return this.Unpack(GMK.Z.Z.AB);
			}
			catch (ZipException)
			{
				return this.Unpack(GMK.Z.Z.BB);
			}
		}
		
		private bool Unpack(string option)
		{
			bool done = false;
			if (Directory.Exists(this.extractFolder))
			{
				Directory.Delete(this.extractFolder, true);
			}
			ITK unzip = BVK.I(this.archivePath, this.extractFolder, option);
			if (done = base.UE(unzip, NOB.I(179), NHK.CB, 1.0))
			{
				this.package.Folder = this.extractFolder;
			}
			return done;
		}
		
		public bool VF(KGK I)
		{
			// Same three-try check as TNB.WaitForFolder, applied to extractFolder.
			for (int attempt = 0; attempt < 3; attempt++)
			{
				if (BOK.I(this.extractFolder, true, 1))
				{
					return true;
				}
				if (I != null)
				{
					I.YE(3000);
				}
				else
				{
					System.Threading.Thread.Sleep(3000);
				}
			}
			return false;
		}
	}
}
