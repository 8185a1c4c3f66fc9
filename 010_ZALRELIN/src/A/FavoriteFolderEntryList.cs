/*
 * Creates, finds, loads and saves favorite folders for an XCB owner. XQ rebuilds the folders and
 * their items from the LFB list stored under the key from KHB.I(1038). IR writes the folders, each
 * with its item records, back as one list. New folder ids come from lastId, which loading raises
 * to the highest stored id.
 */
namespace A
{
internal class  FavoriteFolderEntryList :PUB<FavoriteFolderEntry,IFavoriteAlbum>, IFavoriteAlbumCollection, System.Collections.ICollection, System.Collections.IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
  {
    private const string FavoritesFile="Favorites.list";
    private XCB owner;
    private long lastId;
    public  FavoriteFolderEntryList(XCB owner) { this.owner=owner; }
    #region C# : IFavoriteAlbum I(object I,string Z)
    /// <summary>
    /// A shortcut that creates a folder with the Normal subclass.
    /// </summary>
    public  IFavoriteAlbum I(object folderId,string title) { return this.I(folderId,GCI.Normal,title); }
    #endregion
    #region C# : IFavoriteAlbum I(object I,GCI Z,string AB)
    /// <summary>
    /// Ids come from a counter that is raised past every loaded id, so new ids do not match
    /// loaded ones.
    /// </summary>
    public  IFavoriteAlbum I(object folderId,GCI subClass,string title)
    { FavoriteFolderEntry folder=new FavoriteFolderEntry(owner);
      folder.PU=folderId;
      folder.MI=title;
      folder.QU=subClass;
      folder.TB=++lastId;
      Add(folder);
      return folder;
    }
    #endregion
    #region C# : IFavoriteAlbum OD(object I)
    /// <summary>
    /// Equals on boxed values also compares their types, so the id passed must have the same type
    /// as the stored one to match.
    /// </summary>
    public  IFavoriteAlbum OD(object id)
    {
      foreach(IFavoriteAlbum folder in this)
      {
        if(((IObjectIdentifiable)folder).TB.Equals(id))
          return folder;
      }

      return null;
    }
    #endregion
    /// <summary>
    /// AU is called on each folder right after ListAdd and before its items are added; each item
    /// also gets AU after its own ListAdd. lastId ends at the highest id seen: stored ids 3, 7 and
    /// 5 leave it at 7, so the next created folder gets 8.
    /// </summary>
    protected override bool XQ(ITK task,object state)
    { LFB list=owner.PS.RC.NHB<LFB>(KHB.I(1038));
      if(list!=null)
      { MFB record=null;
        MFB[] records=list.Folders;
        for(int index=0; index < JKB.I(records);index+=1)
        { record=records[index];
          FavoriteFolderEntry folder=new FavoriteFolderEntry(owner,record);
          ListAdd(folder);
          folder.AU();
          long loadedId=System.Convert.ToInt64(folder.TB);
          if(loadedId > lastId) lastId=loadedId;
          NFB itemRecord=null;
          NFB[] itemRecords=record.Items;
          for(int itemIndex=0; itemIndex < IKB.I(itemRecords);itemIndex+=1)
          { itemRecord=itemRecords[itemIndex];
            FavoriteItemEntry item=new FavoriteItemEntry(folder,itemRecord);
            folder.HBB.ListAdd(item);
            item.AU();
          }

        }
      }
      return true;
    }

    protected override bool IR(ITK task,object state)
    { LFB list=new LFB();
      // The folder records are collected first; the loop then sets Items on each folder's BT
      // record from that folder's item list.
      list.Folders=GetRecords<MFB>();
      foreach(IFavoriteAlbum entry in this)
      { FavoriteFolderEntry folder=entry as FavoriteFolderEntry;
        MFB record=folder.BT;
        record.Items=folder.HBB.GetRecords<NFB>();
      }

      bool saved=owner.PS.RC.NHB(KHB.I(1038),(object)list);
      // AcceptChanges runs only when the write succeeded; a failed save skips it.
      if(saved) AcceptChanges();
      return saved;
    }
    bool IFavoriteAlbumCollection.QN(IFavoriteAlbum folder) { return Contains(folder); }
    void IFavoriteAlbumCollection.Clear() { Clear(); }
    bool IFavoriteAlbumCollection.RN(IFavoriteAlbum folder) { return Remove(folder); }
    void IFavoriteAlbumCollection.RemoveAt(int index) { RemoveAt(index); }
    IFavoriteAlbum IFavoriteAlbumCollection.get_SN(int index) { return this[index]; }
  }
}
