/*
 * Gives file entries an API wrapper whose Size and Id forward to a FileItemModel; State and Path
 * exist only on the model and have no wrapper property.
 */
namespace BaseDevice
{
	public abstract class FileItemApiBase<TModel> : ApiSyncBase<TModel>, IFileItem, IApiSyncBase, IIdentifiedItem
		where TModel : FileItemModel, new()
	{
		protected FileItemApiBase()
		{
		}

		public long Size
		{
			get
			{
				return this.Model.Size;
			}
			set
			{
				this.Model.Size = value;
			}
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
	}
	public class FileItemModel : SyncModelBase
	{
		public int Id;

		public int State;

		public long Size;

		public string Path;

		public FileItemModel()
		{
		}
	}
}
