/*
 * Presents a phone's memory card over MTP as a device whose albums and media come from a recursive
 * folder scan. Sync starts an asynchronous pass that clears the album list, opens a session, walks
 * folders from D:\ and closes the session, recording the outcome in SyncState and advancing
 * SyncVersion. Each folder becomes an album, files with a listed extension become its media, and
 * albums left empty are deleted.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace MTPDevice
{
	internal class SymbianMtpDevice : IDevice, IBasicStorage, IMTPBasicOperations, IDeviceReconnect, IDeviceObject, ISyncSupport, IMediaTypeSupport, IDeviceCapabilities
	{
		#region Members

		/// <summary>
		/// Stored with a leading dot and in upper case, the same form IsPlayableFile compares
		/// against.
		/// </summary>
		static readonly string[] sAudioExtensions = new string[] 
		{
			".AAC",
			".MP2",
			".MP3",
			".M4A",
			".MID",
			".WAV",
			".WMA",
			".M4R",
			".3GP",
			".M4B"
        };
		#region Fields

		MtpConnection hCache;
		MtpAlbumList hAlbums;
		SyncState hSyncState;
		int hSyncVersion;
		#endregion

		#endregion

		#region Construct

		public SymbianMtpDevice(MtpConnection cache)
		{
			hCache = cache;
			hAlbums = new MtpAlbumList(this);
			hSyncState = SyncState.None;
		}

		#endregion

		#region Methods

		#region Sync

		public AsyncResult Sync(ZALRELIN.Device.SyncCompletedHandler completedHandler, object userData)
		{
			return this.Sync(50, null, completedHandler, userData);
		}

		public AsyncResult Sync(int innerCount, ILongOperationProgressObject progress, ZALRELIN.Device.SyncCompletedHandler completedHandler, object userData)
		{
			hSyncState = SyncState.Init;
			var ar = new SyncAsyncResult(new SyncStartHandler(Sync), null, completedHandler, userData);
			// The SyncAsyncResult is returned whatever Start reports; the outcome is read later
			// from SyncState.
			var result = ar.Start();
			return ar;
		}

		bool Sync(SyncAsyncResult ar, object data)
		{
			// Locking the device serializes passes, so two syncs never clear and refill the album
			// list at the same time.
			lock (this)
			{
                const string directory = "D:\\";
                hAlbums.ListClear();

				IntPtr hDevice = hCache.OpenSession();
				try
				{
                    if (hDevice != IntPtr.Zero)
					{
                        SearchFile(directory, hDevice);
                        this.hSyncState = SyncState.Completed;
					}
					else
					{
						this.hSyncState = SyncState.Faulted;
					}
				}
				catch (Exception ex)
				{
					this.hSyncState = SyncState.Faulted;
					Trace.WriteLine(ex.Message);
					Trace.WriteLine(ex.StackTrace);
				}
				finally
				{
                    // The session is closed on every path, including when OpenSession returned a
                    // zero handle or the scan threw.
                    var bOk = hCache.CloseSession(hDevice);
				}
				// SyncVersion advances after every pass, failed ones included, and the result is
				// true only when the state is Completed.
				hSyncVersion++;
				return hSyncState == SyncState.Completed;
			}
		}
        #endregion

        #region Media
        internal void SearchFile(String strDirectory, IntPtr hDevice)
		{
			var items = hCache.GetFolders(strDirectory, hDevice);
            foreach (var item in items)
			{
				var strAbsolutePath = item.FullPath;
            
				IAlbum album = null;
                var itemType = GetItemType(strAbsolutePath);
				if (itemType == ItemType.Videos)
				{
					// All Videos folders share one album, whose title and path come from the first
					// such folder found.
					album = hAlbums.FindVideoAlbum();
					if (album == null)
					{
						var strTitle = strAbsolutePath;
						char[] charSeparators = new char[] { '\\' };

						string[] result;

						result = strTitle.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);

						// For D:\a\b\c\d the split gives D:, a, b, c, d; with more than three
						// parts, parts 1 to 3 are kept, giving path D:\a\b\c and title c.
						if (result.Length > 3)
						{
							strTitle = "D:\\" + string.Join("\\", result, 1, 3);
						}
						
						album = hAlbums.AddAlbum(Path.GetFileName(strTitle), strTitle, itemType);
					}
				}
				else
				{
					album = hAlbums.AddAlbum(item, itemType);
				}
                
                var hands = hCache.GetFiles(strAbsolutePath, hDevice);
				foreach (var hand in hands)
				{
					// A file is added only when it is not a directory, bit 1 of its attributes is
					// set, its size is above zero and its extension is listed.
					if (!hand.IsDirectory && ((int)hand.Attributes & 1) == 1)
					{
						if (hand.Size > 0)
						{
							if (IsPlayableFile(hand.Name))
							{
								Trace.WriteLine("ADD:" + hand.FullPath);

                                IMedia media = ((MtpAlbum)album).Medias.AddFile(hand, hCache);
								((IDataItem)media).Update();
							}
						}
					}
				}
                if (((System.Collections.ICollection)album.Medias).Count > 0)
				{
					((IDataItem)album).Update();
				}
				else
				{
					((IDataItem)album).Delete();
				}
                // Recursion happens after this folder's album is updated or deleted, so the walk
                // goes depth-first from D:\.
                SearchFile(item.FullPath, hDevice);

			}
	   } 

        internal static bool IsPlayableFile(string filePath)
        {
            // For song.mp3 the upper-cased extension is .MP3, which matches; a name without an
            // extension gives an empty string and never matches.
            string ext = Path.GetExtension(filePath).ToUpperInvariant();
            return Array.Exists<string>(sAudioExtensions,
                item => item == ext);
        }

        internal ItemType GetItemType(string name)
        {
            // The .zip test is a case-sensitive ending check made first, so a.jar.zip is
            // HomeVideos; .jar and .sisx match anywhere in the path.
            if (name.EndsWith(".zip"))
            {
                return ItemType.HomeVideos;
            }
            else if (name.Contains(".jar"))
            {
                return ItemType.Videos;
            }
            else if (name.Contains(".sisx"))
            {
                return ItemType.Videos;
            }
            return ItemType.MTP_IMG;
        }

      #endregion

		#region Properties

		public MtpConnection Connection
		{
			get { return hCache; }
		}

		public IAlbumList Albums
		{
			get { return hAlbums; }
		}

		public int MediaCount
		{
			get
			{
				int count = 0;
				foreach (MtpAlbum album in hAlbums)
				{
					count += album.Medias.Count;
				}
				return count;
			}
		}

		public DeviceKind DeviceKind
		{
			get { return DeviceKind.Phone; }
		}

		public ConnectionKind ConnectionKind
		{
			get { return ConnectionKind.Mtp; }
		}

		public string[] SupportedExtensions
		{
			// The static array itself is returned, so a change made through it also changes what
			// IsPlayableFile accepts.
			get { return sAudioExtensions; }
		}

		public DeviceImage Image
		{
			get { return null; }
		}

		public StorageKind StorageKind
		{
			get { return StorageKind.MemoryCard; }
		}

		public SyncState SyncState
		{
			get { return hSyncState; }
		}

		public int SyncVersion
		{
			get { return hSyncVersion; }
		}

		public IDeviceService Service
		{
			get { return null; }
		}

		#endregion

		#endregion
   }
}
