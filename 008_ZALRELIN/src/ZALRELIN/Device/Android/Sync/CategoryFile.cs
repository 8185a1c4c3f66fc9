/*
 * Holds one album, artist or genre as an id and a name, and exposes both through IEntitySource.
 */
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Sync
{
	/// <summary>
	/// 音频分类（Artist，Album，Genre）
	/// </summary>
	internal class CategoryFile : ICategory, IEntitySource
	{

		public const string Unknow = "<unknown>";
		private int id;
		private string name;

		/// <summary>
		/// 构造
		/// </summary>
		public CategoryFile(int id, string name)
		{
			this.id = id;
			// A name equal to this resource string is not stored, so Name then returns null.
			if (name != ResourceStrings.Get(5690))
			{
				this.name = name;
			}
		}


		#region IEntitySource Interface 实现

		public long Id
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
		}

		#endregion
    }
}
