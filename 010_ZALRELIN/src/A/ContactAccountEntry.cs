/*
 * Holds one contact account: its name, type, kind, an add flag and an order value, all readable
 * and writable through the CAI properties.
 */
namespace A
{
internal class  ContactAccountEntry :CAI, HHK
  {
    protected  string name;
    protected  string type;
    protected  int order;
    protected  DAI kind;
    protected  bool canAdd;
    public  ContactAccountEntry() {}
    public  ContactAccountEntry(string name,string type,DAI kind,bool canAdd) { this.name=name; this.type=type; this.kind=kind; this.canAdd=canAdd; }
    /// <summary>
    /// Copies fields from whatever YJB.I yields for source; when that is null, nothing changes.
    /// order is never copied.
    /// </summary>
    public  void ND(object source)
    { CAI account=YJB.I(source);
      if(account!=null)
      { name=account.BE;
	type=account.UI;
	kind=account.VI;
	canAdd=account.WI;
      }
    }
    /// <summary>
    /// MemberwiseClone copies every field, including order, before XJB.I is applied to the copy.
    /// </summary>
    public  virtual object LG()
    { ContactAccountEntry copy=XJB.I(MemberwiseClone());
      return copy;
    }
    public  string BE { get{ return name; } set{ name=value; } }
    public  string UI { get{ return type; } set{ type=value; } }
    public  DAI VI { get{ return kind; } set{ kind=value; } }
    public  int NHB { get{ return order; } set{ order=value; } }
    public  bool WI { get{ return canAdd; } set{ canAdd=value; } }
  }
}
