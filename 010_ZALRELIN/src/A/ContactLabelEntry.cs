/*
 * An immutable label: all five fields are set in the constructor and exposed through read-only
 * properties.
 */
namespace A
{
internal class  ContactLabelEntry :IZH
  {
    private  int id;
    private  string labelName;
    private  string name;
    private  KZH labelType;
    private  JZH kind;
    public  ContactLabelEntry(int id,string labelName,string name,KZH labelType,JZH kind)
    { this.id=id;
      this.labelName=labelName;
      this.name=name;
      this.labelType=labelType;
      this.kind=kind;
    }
    /// <summary>
    /// Returns the name field (BE), not the label name (AJ).
    /// </summary>
    public  override string ToString() { return name; }

    public  int TB { get{ return id; } }
    public  string BE { get{ return name; } }
    public  string AJ { get{ return labelName; } }
    public  KZH BJ { get{ return labelType; } }
    public  JZH VI { get{ return kind; } }
  }
}
