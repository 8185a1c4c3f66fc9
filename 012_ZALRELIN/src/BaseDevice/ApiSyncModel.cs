/*
 * Wraps a SynchronizableModel so the API layer can read and write its sync URL, Uid and stored
 * icon bytes, and moves that icon between the model and virtual files as sync tasks. Each
 * UpdateFavicon overload builds a SyncTask around a delegate, performs it at once and returns it,
 * so the caller gets a task that has already run its work. DeviceSessionExtension forwards session
 * begin and end calls to the owner's DeviceSession.
 */
using System.IO;
using System.Drawing;
using Device = ZALRELIN.Device;
namespace BaseDevice
{
	public class SynchronizableModelApiBase<Tmodels> : SyncableItemApiBase<Tmodels>, ISyncableItem, ITitledItem, ISyncNotify, IApiSyncBase, IIdentifiedItem, IApiSyncTask, ISynchronizableModel
		where Tmodels : SynchronizableModel, new()
	{
		public string SyncUrl
		{
			get
			{
				return this.Model.SyncUrl;
			}
			set
			{
				this.Model.SyncUrl = value;
			}
		}

		public string Uid
		{
			get
			{
				return this.Model.Uid;
			}
			set
			{
				this.Model.Uid = value;
			}
		}

		public SynchronizableModelApiBase()
		{
		}

		public SynchronizableModelApiBase(Tmodels model) : base(model)
		{
		}

		public ScheduledSyncTask UpdateFavicon(VirtualFileTarget target, Size maxsize, Device.SyncCompletedHandler handler, object obj)
		{
			// Writes the model's Icon bytes to the target file. The task reports success only when
			// the icon is non-empty and StreamCopier reports every byte written, so a null or
			// zero-length icon gives false without opening the file.
			SyncTask task = SyncTask.Create(string.Empty, delegate(SyncTask z, VirtualFileTarget fd, Size s)
			{
				bool flag = false;
				byte[] faviconData = this.Model.Icon;
				if (faviconData != null && faviconData.Length > 0)
				{
					using (Stream stream = fd.OpenWrite(FileOptions.SequentialScan))
					{
						int value = StreamCopier.Write(stream, faviconData, 0, faviconData.Length);
						if (value == faviconData.Length)
						{
							flag = true;
						}
					}
				}
				return flag;
			}, target, maxsize, handler, obj);
			task.Perform();
			return task;
		}

		public ScheduledSyncTask UpdateFavicon(VirtualFileSource DeviceImageDir, Device.SyncCompletedHandler handler, object obj)
		{
			// Reads the whole source file into memory and replaces the model's Icon with it; an
			// empty file stores a zero-length array and still reports true.
			SyncTask task = SyncTask.Create(string.Empty, delegate(SyncTask z, VirtualFileSource fd)
			{
				bool result = false;
				using (MemoryStream memoryStream = new MemoryStream())
				{
					using (Stream stream = fd.OpenRead(FileOptions.SequentialScan))
					{
						StreamCopier.Copy(stream, memoryStream);
						this.Model.Icon = memoryStream.ToArray();
						result = true;
					}
				}
				return result;
			}, DeviceImageDir, handler, obj);
			task.Perform();
			return task;
		}
	}
	public class SynchronizableModel : ApiSyncModel
	{
		public string Uid;

		public string SyncUrl;

		public int Editable;

		public int Deletable;

		public bool Syncable;

		public byte[] Icon;

		public SynchronizableModel()
		{
		}
	}
	public static class DeviceSessionExtension
	{
		public static ScheduledSyncTask EndDeviceSession(this IDeviceSessionOwner owner, bool commit, Device.SyncCompletedHandler handler, object obj)
		{
			return owner.DeviceSession.End(commit, handler, obj);
		}

		public static bool BeginDeviceSession(this IDeviceSessionOwner owner)
		{
			return owner.DeviceSession.Begin();
		}

		/// <summary>
		/// Because commit defaults to true, a call that passes no argument commits the session.
		/// </summary>
		public static bool EndDeviceSession(this IDeviceSessionOwner owner, bool commit = true)
		{
			return owner.DeviceSession.End(commit);
		}
	}
}
