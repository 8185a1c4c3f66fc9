/*
 * Wraps a stored PEB group record for a ContactStore. Name, note, id and account properties read
 * and write that record's fields directly.
 */
namespace A
{
internal class  ContactGroupEntry :DeviceObject<PEB>, BAI, IDeviceItem, IIntIdentifiable, GZH, ISyncItem
  {
    private  ContactStore owner;
    private  int position;
    public  ContactGroupEntry(ContactStore owner) { this.owner = owner; }
    public  ContactGroupEntry(ContactStore owner,PEB record) :this(owner) { BT=record; }
    public  string BE { get{ return BT.Name; } set{ BT.Name=value; } }
    public  string RI { get{ return BT.Note; } set{ BT.Note=value; } }
    /// <summary>
    /// position is kept on this object only, not in the BT record.
    /// </summary>
    public  int SI { get{ return position; } set{ position=value; } }
    /// <summary>
    /// Finds members by scanning every contact in owner.KQ and keeping those with a link whose VH
    /// equals this group's id. The break adds a contact once even when several of its links match,
    /// so a contact linked twice to group 4 appears once in group 4's array.
    /// </summary>
    public  PZH[]QI{get
      {
        int groupId=TB;
        System.Collections.Generic.List<PZH> members=new System.Collections.Generic.List<PZH>();
                foreach(PZH item in owner.KQ)
                { ContactEntry contact=QJB.I(item);
                  foreach(HAI link in contact.EH)
                    if(link.VH == groupId)
                    {
                      members.Add(contact);
                      break;
                    }

                }
        return members.ToArray();
      }
    }
    public  int TB { get{ return BT.Id; } set{ BT.Id=value; } }
    public  string MG { get{ return BT.AccountName; } set{ BT.AccountName=value; } }
    public  string NG { get{ return BT.AccountType; } set{ BT.AccountType=value; } }
    IDeviceTask ISyncItem.AB(ZALRELIN.Device.SyncItemCompletedHandler handler,object state) { return AB(handler,state); }
  }
}
