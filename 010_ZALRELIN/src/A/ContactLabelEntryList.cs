/*
 * Keeps a ContactStore's labels and loads and saves them through the owner's file manager under
 * the key from KHB.I(839). Labels can be looked up by id, by text, or by name with type and kind
 * flags.
 */
namespace A
{
internal class  ContactLabelEntryList :NUB<IZH>, HZH, ISyncVersioned, IEditable, System.Collections.ICollection, System.Collections.IEnumerable, ICommittable
  {
    private const string LabelsFile="Labels.list";
    private  ContactStore owner;
    public  ContactLabelEntryList(ContactStore owner) { this.owner=owner; }
    /// <summary>
    /// Loaded labels are appended to the current contents. The result is true even when no stored
    /// list exists.
    /// </summary>
    protected override bool XQ(ITK task,object state)
    { AEB list=UJB.I(owner.PS.RC.NHB<AEB>(KHB.I(839)));
      if(list!=null)
      { QEB[] labels=list.Labels;
        for(int index=0; index < VJB.I(labels);index+=1)
        { QEB label=labels[index];
          this.Add(new ContactLabelEntry(label.Id, label.LabelName, label.Name, label.LabelType, label.Kind));
        }
        return true;
      }
      return true;
    }

    protected override bool IR(ITK task,object state)
    { AEB list=new AEB();
      System.Collections.Generic.List<QEB> records=new System.Collections.Generic.List<QEB>();
      foreach(IZH label in this)
      { QEB record=new QEB();
        record.Id=label.TB;
        record.Name=label.BE;
        record.LabelName=label.AJ;
        record.LabelType=label.BJ;
        record.Kind=label.VI;
        records.Add(record);
      }

      list.Labels=records.ToArray();
      return owner.PS.RC.NHB(KHB.I(839),(object)list);
    }

    public  IZH I(int id,string labelName,string name,KZH labelType,JZH kind)
    { IZH label=new ContactLabelEntry(id,labelName,name,labelType,kind);
      this.Add(label);
      return label;
    }
    /// <summary>
    /// A label matches only when its id is equal and its label type is exactly equal.
    /// </summary>
    public  IZH OD(int id,KZH labelType)
    {
      foreach(IZH label in this)
      {
        if(label.TB==id)
          if(label.BJ==labelType)
            return label;
      }

      return null;
    }
    /// <summary>
    /// Text that parses as an int is treated as an id, so "12" looks up id 12. Other text, such as
    /// "Work", is looked up by name across the Contact, All and All_subscribed kinds.
    /// </summary>
    public  IZH OD(string text,KZH labelType)
    { int id;
      if(int.TryParse(text,out id))
        return OD(id,labelType);
      else
        return OD(text,labelType,JZH.Contact|JZH.All|JZH.All_subscribed);
    }
    /// <summary>
    /// The flags only need to overlap: a label passes when it shares at least one bit with
    /// labelType and one with kind. The name compare ignores case, and the first match is returned.
    /// </summary>
    public  IZH OD(string labelName,KZH labelType,JZH kind)
    {
      foreach(IZH label in this)
      {
        if((label.BJ & labelType)==0)
          continue;
        if((label.VI & kind)==0)
          continue;
        if(string.Compare(labelName,label.AJ,true)==0)
          return label;
      }

      return null;
    }
    /// <summary>
    /// Unlike OD, a label here must carry every flag in labelType. A candidate is kept only when
    /// UIB.I accepts its name against the name last kept, which starts empty.
    /// </summary>
    public  IZH[]YI(KZH labelType)
    { System.Collections.Generic.List<IZH> result=new System.Collections.Generic.List<IZH>();
      string lastName=string.Empty;
      foreach(IZH label in this)
      {
        if((label.BJ & labelType)!=labelType)
          continue;
        if(UIB.I(label.BE,lastName))
        { lastName=label.BE;
          result.Add(label);
        }
      }

      return result.ToArray();
    }

    IZH HZH.get_SN(int index) { return this[index]; }
  }
}
