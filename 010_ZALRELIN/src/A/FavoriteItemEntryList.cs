/*
 * Holds the items of one favorite folder and adds, finds and removes them by their object id.
 */
using ZALRELIN.Device;

namespace A
{
/// <summary>
/// Items of one favorite folder; new ids count up from the highest id in this list.
/// </summary>
internal class  FavoriteItemEntryList :DataItemList<FavoriteItemEntry,JCI>, ICI, System.Collections.ICollection, System.Collections.IEnumerable
  {
    private  FavoriteFolderEntry folder;
    private  long lastId;
    public  FavoriteItemEntryList(FavoriteFolderEntry folder) { this.folder=folder; }
    #region C# : JCI I(object I,object Z)
    /// <summary>
    /// Each call raises lastId past every long id in the list before incrementing it, so items with
    /// ids 2 and 9 give the new item id 10. Ids that are not longs are skipped. lastId never goes
    /// down, so removing item 9 does not make 9 available again.
    /// </summary>
    public  JCI I(object mediaId,object value)
    { foreach(JCI existing in this)
      { object existingId=((IObjectIdentifiable)existing).TB;
        if(existingId is long && (long)existingId>lastId) lastId=(long)existingId;
      }
      FavoriteItemEntry item=new FavoriteItemEntry(folder);
      item.TB=++lastId;
      item.HV=mediaId;
      item.KL=value;
      Add(item);
      return item;
    }
    #endregion
    #region C# : JCI QL(object I)
    public  JCI QL(object id)
    {
      foreach(JCI item in this)
      { if(((IObjectIdentifiable)item).TB.Equals(id))
        {
          return item;
        }
      }

      return null;
    }
    #endregion
    #region C# : bool SL(object I)
    /// <summary>
    /// Scans from the end and removes only the last item with a matching id, returning true;
    /// returns false when none match.
    /// </summary>
    public  bool SL(object id)
    {
      for(int index=Count-1; index >= 0; index--)
      { JCI item=this[index];
        if(((IObjectIdentifiable)item).TB.Equals(id))
        { RemoveAt(index);
          return true;
        }
      }

      return false;
    }
    #endregion
    bool ICI.QN(JCI item) { return Contains(item); }
    void ICI.Clear() { Clear(); }
    bool ICI.RN(JCI item) { return Remove(item); }
    void ICI.RemoveAt(int index) { RemoveAt(index); }
    JCI ICI.get_SN(int index) { return this[index]; }
  }
}
