using System;
using ZALRELIN.Device.Base;
namespace ZALRELIN.Device.Base {
	/// <summary>
	/// Each property reads and writes the wrapped record's fields directly; nothing is cached here.
	/// </summary>
	public abstract class BaseBookmark<T> : DataItem<T>, IBookmark where T : BaseBookmarkRecord,new() {
		public BaseBookmark() {
		}
		public BaseBookmark(T record) : base(record) {
		}
		public int Id { get { return this.Record.id; } set { this.Record.id = value; } }
		public int ParentId {
			get { return this.Record.parentid; } set { this.Record.parentid = value; }
		}
		public string Title {
			get { return this.Record.title; } set { this.Record.title = value; }
		}
		public string Url {
			get { return this.Record.url; } set { this.Record.url = value; }
		}
		/// <summary>
		/// Stored count from num_children, not computed from loaded children.
		/// </summary>
		public int ChildrenCount {
			get { return this.Record.childrencount; } set { this.Record.childrencount = value; }
		}
		public BookmarkType Type {
			get { return this.Record.type; } set { this.Record.type = value; }
		}
		public string SyncId {
			get { return this.Record.syncId; } set { this.Record.syncId = value; }
		}
	}
	public class BaseBookmarkRecord : DataRecord {
		//对应iphone中Bookmarks中的id
		public int id;
		//父结点
		public int parentid;
		//标题
		public string title;
		//地址
		public string url;
		//子项个数
		public int childrencount;
		//类型
		public BookmarkType type;
		/// <summary>
		/// BookmarkDB fills this from the external_uuid column.
		/// </summary>
		public string syncId;
		public BaseBookmarkRecord() {

		}
	}
}
