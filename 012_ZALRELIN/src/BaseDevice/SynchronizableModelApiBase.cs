/*
 * Base wrapper for tree-shaped sync items whose properties forward to an ApiSyncModel holding id,
 * parent, title, URL, child count, type, special ids, position and a changed flag. CopyFrom copies
 * content from any ISyncableItem but keeps this item's own Id and ParentId, so the copy keeps its
 * identity and place in the tree. SessionExtension forwards session open and close calls to the
 * owner's Session.
 */
using System;
using Device = ZALRELIN.Device;
namespace BaseDevice
{
	public abstract class SyncableItemApiBase<TModel> : ApiSyncBase<TModel>, ISyncableItem, IApiSyncNotify, ITitledItem, ISyncNotify, IApiSyncBase, IIdentifiedItem, IApiSyncTask, ISynchronizableModel
		where TModel : ApiSyncModel, new()
	{
		public SyncableItemApiBase()
		{
		}

		public SyncableItemApiBase(TModel model) : base(model)
		{
		}

		public int Id
		{
			get
			{
				return this.Model.Id;
			}
			set
			{
				this.Model.Id = value;
			}
		}

		public int ParentId
		{
			get
			{
				return this.Model.ParentId;
			}
			set
			{
				this.Model.ParentId = value;
			}
		}

		public string Title
		{
			get
			{
				return this.Model.Title;
			}
			set
			{
				this.Model.Title = value;
			}
		}

		public string Url
		{
			get
			{
				return this.Model.Url;
			}
			set
			{
				this.Model.Url = value;
			}
		}

		public int ChildCount
		{
			get
			{
				return this.Model.ChildCount;
			}
			set
			{
				this.Model.ChildCount = value;
			}
		}

		public SyncableItemType Type
		{
			get
			{
				return this.Model.Type;
			}
			set
			{
				this.Model.Type = value;
			}
		}

		public SpecialDirectoryType DirectoryType
		{
			get
			{
				return this.Model.DirectoryType;
			}
			set
			{
				this.Model.DirectoryType = value;
			}
		}

		public SpecialItemType SpecialId
		{
			get
			{
				return this.Model.SpecialId;
			}
			set
			{
				this.Model.SpecialId = value;
			}
		}

		public int Position
		{
			get
			{
				return this.Model.Position;
			}
			set
			{
				this.Model.Position = value;
			}
		}

		public bool Changed
		{
			get
			{
				return this.Model.Changed;
			}
			set
			{
				this.Model.Changed = value;
			}
		}

		public virtual void CopyFrom(object source)
		{
			ISyncableItem item = source as ISyncableItem;
			if (item != null)
			{
				this.Title = ((ITitledItem)item).Title;
				this.Url = item.Url;
				this.Type = item.Type;
				this.ChildCount = item.ChildCount;
				this.SpecialId = item.SpecialId;
				this.DirectoryType = item.DirectoryType;
				this.Position = item.Position;
				this.Changed = item.Changed;
			}
		}
	}
	/// <summary>
	/// Shared field bag for synchronizable items; SynchronizableModel and the schema row converters
	/// build on these fields.
	/// </summary>
	public class ApiSyncModel : SyncModelBase
	{
		public int Id;

		public int ParentId;

		public string Title;

		public string Url;

		public int ChildCount;

		public SyncableItemType Type;

		public SpecialItemType SpecialId;

		public SpecialDirectoryType DirectoryType;

		public int Position;

		/// <summary>
		/// Changed is a plain flag; setting the other properties here does not set it.
		/// </summary>
		public bool Changed;

		public ApiSyncModel()
		{
		}
	}
	public static class SessionExtension
	{
		public static ScheduledSyncTask CloseSession(this ISessionOwner owner, bool commit, Device.SyncCompletedHandler handler, object obj)
		{
			return owner.Session.Close(commit, handler, obj);
		}

		public static bool OpenSession(this ISessionOwner owner)
		{
			return owner.Session.Open();
		}

		/// <summary>
		/// Passes wait to Session.Close, which always requests a commit and then either waits on or
		/// performs the resulting task.
		/// </summary>
		public static bool CloseSession(this ISessionOwner owner, bool wait)
		{
			return owner.Session.Close(wait);
		}
	}
}
