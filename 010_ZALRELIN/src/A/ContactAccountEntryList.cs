/*
 * Keeps a ContactStore's list of contact accounts and loads and saves it through the owner's file
 * manager under the key from KHB.I(862). XQ turns each stored OEB record into a
 * ContactAccountEntry. IR turns each entry back into an OEB and writes the whole CEB list in one
 * call.
 */
namespace A
{
internal class  ContactAccountEntryList :NUB<CAI>, NZH, IEditable, System.Collections.Generic.ICollection<CAI>, System.Collections.Generic.IEnumerable<CAI>, System.Collections.IEnumerable, ISyncVersioned, ICommittable
  {
    private const string AccountsFile="Accounts.list";
    private  ContactStore owner;
    internal  ContactAccountEntryList(ContactStore owner) { this.owner=owner; }
    /// <summary>
    /// Loaded entries are appended to whatever the list already holds. The result is true whether
    /// or not a stored list was found.
    /// </summary>
    protected override bool XQ(ITK task,object state)
    { CEB list=owner.PS.RC.NHB<CEB>(KHB.I(862));
      if(list!=null)
      { OEB[] accounts=list.Accounts;
        for(int index=0; index < WJB.I(accounts);index +=1)
        { OEB account=accounts[index];
          this.Add(new ContactAccountEntry(account.Name, account.Type, account.Kind, account.CanAdd));
        }

        return true;
      }
      return true;
    }

    protected override bool IR(ITK task,object state)
    { CEB list=new CEB();
      System.Collections.Generic.List<OEB> records=new System.Collections.Generic.List<OEB>();
      foreach(CAI account in this)
      { OEB record=new OEB();
        record.Name=account.BE;
        record.Type=account.UI;
        record.Kind=account.VI;
        record.CanAdd=account.WI;
        records.Add(record);
      }

      list.Accounts=records.ToArray();
      return owner.PS.RC.NHB(KHB.I(862),(object)list);
    }

    /// <summary>
    /// Adds a blank entry and returns it so that the caller can fill in its fields.
    /// </summary>
    public  ContactAccountEntry I()
    { ContactAccountEntry account=new ContactAccountEntry();
      this.Add(account);
      return account;
    }
    CAI NZH.I() { return I(); }
    public  CAI I(string name)
    { ContactAccountEntry account=this.I();
      account.BE=name;
      return account;
    }
    /// <summary>
    /// The name compare ignores case. The first match in list order is returned, or null when none
    /// match.
    /// </summary>
    public  CAI OD(string name)
    {
      foreach(CAI account in this)
      {
        if(string.Compare(account.BE,name,true)==0)
          return account;
      }

      return null;
    }

    void NZH.RemoveAt(int index) { this.RemoveAt(index); }
    CAI NZH.get_SN(int index) { return this[index]; }
  }
}
