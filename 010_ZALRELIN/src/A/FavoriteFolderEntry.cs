/*
 * Represents one favorite folder backed by an MFB record. It owns a FavoriteItemEntryList of its
 * items and exposes the record's fields through the album interfaces. Storage goes through the
 * owner's file manager. Accepting changes on the folder also accepts them on its items.
 */
using ZALRELIN.Device;

namespace A
{
internal class  FavoriteFolderEntry : BaseFolder<MFB>, IFavoriteAlbum, AYH, IEditableTitle, IRecordTitle, ECI, IObjectIdentifiable, IDeviceItem, ISyncItem, IThumbnailSource
  {
    private XCB owner;
    private FavoriteItemEntryList items;
    public  FavoriteFolderEntry(XCB owner) { this.owner=owner; items=new FavoriteItemEntryList(this); }
    public  FavoriteFolderEntry(XCB owner,MFB record) :this(owner)
    { if(record.SubClass==0) record.SubClass=GCI.Normal;
      BT=record;
    }
    /// <summary>
    /// A null value is ignored; any other value must be a boxed long for the cast to succeed.
    /// </summary>
    public  object PU { get{ return BT.DefaultFolderId; } set{ if(value!=null) BT.DefaultFolderId=(long)value; } }
    public  GCI QU { get{ return BT.SubClass; } set{ BT.SubClass=value; } }
    public  object RU { get{ return BT.CoverMediaId; } set{ BT.CoverMediaId=(long)value; } }
    public FavoriteItemEntryList HBB { get{ return items; } }
    ICI IFavoriteAlbum.HBB { get{ return items; } }
    /// <summary>
    /// Neither media nor size is used, here or in IB. The task is built from false plus the
    /// caller's handler and state.
    /// </summary>
    public  IDeviceTask HB(IDataTarget media,System.Drawing.Size size,SyncCompletedHandler handler,object state)
    { return new TTK(false,handler,state);
    }
    public  IDeviceTask IB(IDataSource media,SyncCompletedHandler handler,object state)
    { return new TTK(false,handler,state);
    }
    /// <summary>
    /// Reports success without doing any work.
    /// </summary>
    protected override bool TU(ITK task,object state) { return true; }
    protected override FileManager ZQ { get { return owner.PS.RC; } }
    /// <summary>
    /// Items are accepted right after the folder, so both are accepted in the same call.
    /// </summary>
    public override void AU()
    { base.AU();
      items.AcceptChanges();
    }
    public  object TB { get{ return BT.Id; } set{ BT.Id=(long)value; } }
    EYH AYH.Category { get{ return RM; } }
    QXH AYH.OB { get{ return OB; } }
    BYH AYH.Kind { get{ return VI; } }
    string IEditableTitle.Title { get { return MI; } set { MI = value; } }
    string IRecordTitle.Title { get{ return MI; } }
    IDeviceTask ISyncItem.AB(SyncItemCompletedHandler handler,object state) { return AB(handler,state); }
  }
}
