/*
 * Completes PhotoItem with its owner link, its data type and its two paths. Reading Owner returns
 * the manager's photo list, and setting it takes the manager back from the given list, so both
 * directions lead to one PhotoManager.
 */
using System;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
	public partial class PhotoItem
	{
	}

	public partial class PhotoItem : DataItem, IPhotoItem
	{
		public override IDataItemList Owner
		{
			get { return owner.PhotoList; }
			// The value must be a PhotoItemList whose Owner is a PhotoManager, or one of the casts
			// throws.
			set { owner = (PhotoManager)((PhotoManager.PhotoItemList)value).Owner; }
		}

		public override MobileType DataType
		{
			get { return MobileType.Photo; }
		}
	}
}

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
	/// <summary>
	/// 手机图片项
	/// </summary>
	partial class PhotoItem : IPhotoItem
	{
		#region IPhotoItem 成员
		/// <summary>
		/// 相片路径
		/// </summary>
		public string PhotoPath
		{
			get;
			set;
		}

		private string sourcePath;

		/// <summary>
		/// 图片在手机中的盘符路径
		/// </summary>
		public string SourcePath
		{
			// Backslashes in the stored path are returned as forward slashes.
			get { return this.sourcePath.Replace("\\", "/"); }
			private set { this.sourcePath = value; }
		}

		#endregion
	}
}
