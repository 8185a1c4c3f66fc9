/*
 * Defines the sub-item types and typed lists that hold a contact's multi-valued data: dates,
 * addresses, access codes, strings, websites, group links and plain text values. Each item keeps
 * its values in a nested data object derived from ItemData, which draws a random ID when created.
 * Each item copies itself by cloning both the wrapper and that data object. The generic ItemList
 * and LabeledItemList supply creation and label lookup, and the concrete lists add typed AddNew
 * overloads and ChangeId. ChangeId, through IDataItemList, lets an owner remap an item's ID
 * without knowing the item type. List constructors that take an existing sequence build the copies
 * S60SyncItem.Clone makes of each list.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device;
using WUL.Localization;

namespace SymbianDevice.Contacts
{
  partial class S60SyncItem
  {
    internal partial class ItemList<TItem, TInterface> : DataItemList<TItem, TInterface>, IItemList<TInterface>
      where TItem : class, IStatefulItem, TInterface, new()
      where TInterface : class, IItem
    {
      /// <summary>
      /// Owning contact. It is set by the owner-taking constructor or by a subclass, and stays null
      /// for lists built with the parameterless constructor.
      /// </summary>
      protected S60SyncItem m_Owner;
      public ItemList()
      {
      }
      public ItemList(S60SyncItem owner)
      {
        m_Owner = owner;
      }
      /// <summary>
      /// Creates an item with TItem's parameterless constructor and appends it through Add. A
      /// subclass's Add override, such as GroupRelItemList's, therefore also runs for items made
      /// here.
      /// </summary>
      public virtual TItem AddNew()
      {
        TItem ret = new TItem();
        Add(ret);
        return ret;
      }

      /// <summary>
      /// These explicit interface members forward to this class's AddNew, the base FindById and the
      /// base RejectChanges. Callers holding only IItemList&lt;TInterface&gt; get the same behavior
      /// as callers using the class.
      /// </summary>
      TInterface IItemList<TInterface>.AddNew()
      {
        return AddNew();
      }

      TInterface IItemList<TInterface>.FindById(int id)
      {
        return FindById(id);
      }

      void IItemList<TInterface>.RejectChanges()
      {
        base.RejectChanges();
      }
		}
    /// <summary>
    /// Adds label-based creation and lookup on top of ItemList. TInterface must expose a writable
    /// Label.
    /// </summary>
    internal class LabeledItemList<TItem, TInterface> : ItemList<TItem, TInterface>, ILabeledItemList<TInterface>
      where TItem : class, TInterface, new()
      where TInterface : class, IDataItem
    {
      public LabeledItemList()
      {
      }
      public LabeledItemList(IEnumerable<TInterface> items)
        : base(items)
      {
      }
      /// <summary>
      /// Numeric labels are stored as decimal text, so 259 becomes "259". S60SyncItem later parses
      /// such labels back into device field types.
      /// </summary>
      public TInterface AddNew(int label)
      {
        return AddNew(label.ToString());
      }
      /// <summary>
      /// The item is created through ItemList.AddNew, so it is already in the list when its Label
      /// is assigned.
      /// </summary>
      public TInterface AddNew(String label)
      {
        TItem t = base.AddNew();
        TInterface ret = t;
        ret.Label = label;
        return ret;
      }
      /// <summary>
      /// Linear scan that returns the first item whose Label equals the argument by case-sensitive
      /// ordinal comparison. A null argument matches an item whose Label is null, and null is
      /// returned when nothing matches.
      /// </summary>
      public TInterface FindByLabel(String label)
      {
        foreach (TInterface t in this)
        {
          TItem at = (TItem)t;
          if (string.Equals(at.Label, label)) return at;
        }
        return null;
      }
    }
    /// <summary>
    /// Lists whose items carry both a label and a string value.
    /// </summary>
    internal class StringValueItemList<TItem, TInterface> : LabeledItemList<TItem, TInterface>
      where TItem : class, TInterface, new()
      where TInterface : class, IWritableStringItem
    {
      public StringValueItemList()
      {
      }
      public StringValueItemList(IEnumerable<TInterface> items)
        : base(items)
      {
      }
      /// <summary>
      /// The label-only AddNew creates and adds the item first, so Value is set on an item that is
      /// already in the list.
      /// </summary>
      public TInterface AddNew(string label, string value)
      {
        TInterface r = AddNew(label);
        TInterface ret = r;
        ret.Value = value;
        return ret;
      }
      /// <summary>
      /// Converts the numeric label to decimal text and delegates to the string overload.
      /// </summary>
      public TInterface AddNew(int label, string value)
      {
        return AddNew(label.ToString(), value);
      }
    }
    internal partial class DateItem : DataItemBase<DateItem.DateItemData>, IWritableDateTimeItem
    {
      public DateItem()
      {
      }
      public DateItem(String label, DateTime value)
      {
        Data.Label = label;
        Data.Value = value;
      }
      /// <summary>
      /// Makes a shallow copy of the wrapper, then replaces its Data reference with the result of
      /// Data.Clone(). Edits through the copy then go to the cloned data object rather than to the
      /// original's.
      /// </summary>
      public virtual Object Clone()
      {
        DateItem ret = (DateItem)MemberwiseClone();
        ret.Data = (DateItemData)Data.Clone();
        return ret;
      }
      #region IWritableDateTimeItem 成员
      public DateTime Value
      {
        get { return Data.Value; }
        set { Data.Value = value; }
      }

      #endregion
      #region IUniqueID 成员
      public int ID
      {
        get { return Data.ID; }
        set { Data.ID = value; }
      }
      #endregion
      #region IDataItem 成员
      public String Label { get { return Data.Label; } set { Data.Label = value; } }
      #endregion

      /// <summary>
      /// Combines a localized prefix with the Label and the Value's long date form through a format
      /// string. The date part follows the current culture.
      /// </summary>
      public override string ToString()
      {
        string cmd = LocalizedStrings.GetString(HDK.I(298), HDK.I(315));
        return string.Format(HDK.I(324), cmd, Label, Value.ToLongDateString());
      }

      /// <summary>
      /// Field storage for a DateItem. Its ID comes from a Random seeded with a new Guid's hash, so
      /// it falls between 0 and Int32.MaxValue exclusive, and no uniqueness check is made.
      /// </summary>
      public class DateItemData : ItemData
      {
        public Int32 ID;
        public String Label;
        public DateTime Value;
        public Boolean Flag;

        public DateItemData()
        {
          Random r = new Random(Guid.NewGuid().GetHashCode());
          ID = r.Next();
        }
      }
    }
    /// <summary>
    /// List of dated entries. Its copy constructor clones the items itself instead of passing them
    /// to a base constructor.
    /// </summary>
    internal class DateItemList : LabeledItemList<DateItem, IWritableDateTimeItem>, IDateTimeItemList, IDataItemList
    {
      public DateItemList()
      {
      }
      /// <summary>
      /// Each source item is cast to ICloneable and cloned, so an item that does not implement
      /// ICloneable makes the cast throw. AcceptChanges runs once every copy is added, so the
      /// copies form the list's accepted baseline.
      /// </summary>
      public DateItemList(IEnumerable<IWritableDateTimeItem> items)
      {
        foreach (IWritableDateTimeItem t in items)
        {
          IWritableDateTimeItem i = (IWritableDateTimeItem)((ICloneable)t).Clone();
          base.Add(i);
        }
        base.AcceptChanges();
      }

      /// <summary>
      /// The item is built with both label and value before it is added. This differs from the
      /// label-only AddNew, which adds first.
      /// </summary>
      public IWritableDateTimeItem AddNew(String label, DateTime value)
      {
        DateItem ret = new DateItem(label, value);
        
        Add(ret);
        return ret;
      }
      public IWritableDateTimeItem AddNew(int label, DateTime value)
      {
        return AddNew(label.ToString(), value);
      }

      #region IDataItemList 成员

      /// <summary>
      /// Finds the item holding oldId and gives it newId. Nothing happens when no item has oldId,
      /// and newId is not checked against IDs already in use.
      /// </summary>
      public void ChangeId(int oldId, int newId)
      {
        DateItem t = FindById(oldId);
        if (t != null)
          t.ID = newId;
      }

      #endregion
    }
    internal partial class AddressItem : DataItemBase<AddressItem.AddressData>, IWritableAddressItem
    {
      public AddressItem()
      {
      }
      public AddressItem(String label)
      {
        Data.Label = label;
      }
      public virtual Object Clone()
      {
        AddressItem ret = (AddressItem)MemberwiseClone();
        ret.Data = (AddressData)Data.Clone();
        return ret;
      }
      #region IUniqueID 成员
      public int ID
      {
        get { return Data.ID; }
        set { Data.ID = value; }
      }
      #endregion
      #region IDataItem 成员
      public String Label { get { return Data.Label; } set { Data.Label = value; } }
      #endregion
      #region IWritableAddressItem 成员

      public string Street { get { return Data.Street; } set { Data.Street = value; } }
      public string Extension { get { return Data.Extension; } set { Data.Extension = value; } }
      public String City { get { return Data.City; } set { Data.City = value; } }
      public String Region { get { return Data.Region; } set { Data.Region = value; } }
      /// <summary>
      /// Building, like Neighborhood below, is not stored. The getter always returns an empty
      /// string and any assigned value is dropped.
      /// </summary>
      public String Building { get { return String.Empty; } set { ;} }
      public String PostalCode { get { return Data.PostalCode; } set { Data.PostalCode = value; } }
      public String Country { get { return Data.Country; } set { Data.Country = value; } }
      public String PoBox { get { return Data.PoBox; } set { Data.PoBox = value; } }
      public String Locality { get { return Data.Locality; } set { Data.Locality = value; } }
      public String Neighborhood { get { return String.Empty; } set { ;} }
      #endregion
      /// <summary>
      /// Storage for AddressItem. It has no Building or Neighborhood field, and its ID is drawn at
      /// random as in the other data classes.
      /// </summary>
      public class AddressData : ItemData
      {
        public Int32 ID;
        public String Label;
        public String Street;
        public String Extension;
        public String City;
        public String Region;
        public String PostalCode;
        public String Country;
        public String PoBox;
        public String Locality;
        public AddressData()
        {
          Random r = new Random(Guid.NewGuid().GetHashCode());
          ID = r.Next();
        }
      }
    }
    internal class AddressItemList : LabeledItemList<AddressItem, IWritableAddressItem>, IAddressItemList, IDataItemList
    {
      public AddressItemList()
      {
      }
      public AddressItemList(IEnumerable<IWritableAddressItem> items)
        : base(items)
      {
      }
      #region IDataItemList 成员

      /// <summary>
      /// Uses the same remapping rule as DateItemList.ChangeId: nothing changes when oldId is not
      /// found.
      /// </summary>
      public void ChangeId(int oldId, int newId)
      {
        AddressItem t = FindById(oldId);
        if (t != null)
          t.ID = newId;
      }

      #endregion
    }
    /// <summary>
    /// Access code entry holding a code, a number, a send code, a PIN and three extra strings
    /// beside its label.
    /// </summary>
    internal class AccessCodeItem : DataItemBase<AccessCodeItem.AccessCodeData>, IWritableAccessCodeItem
    {
      public AccessCodeItem()
      {
      }
      /// <summary>
      /// Only Label, Code and Number are set here. SendCode, Pin and the Extra fields stay null
      /// until assigned.
      /// </summary>
      public AccessCodeItem(String label, String code, String number)
      {
        Data.Label = label;
        Data.Code = code;
        Data.Number = number;
      }
      public virtual Object Clone()
      {
        AccessCodeItem ret = (AccessCodeItem)MemberwiseClone();
        ret.Data = (AccessCodeData)Data.Clone();
        return ret;
      }
      #region IUniqueID 成员
      public int ID
      {
        get { return Data.ID; }
        set { Data.ID = value; }
      }
      #endregion
      #region IDataItem 成员
      public String Label { get { return Data.Label; } set { Data.Label = value; } }
      #endregion
      #region IBeSentAccessCode 成员

      public String SendCode
      {
        get { return Data.SendCode; }
        set { Data.SendCode = value; }
      }

      #endregion
      #region IWritableAccessCodeItem 成员

      public string Code
      {
        get { return Data.Code; }
        set { Data.Code = value; }
      }

      public string Pin
      {
        get { return Data.Pin; }
        set { Data.Pin = value; }
      }
      #endregion

      public string Number
      {
        get { return Data.Number; }
        set { Data.Number = value; }
      }

      public string Extra1
      {
        get { return Data.Extra1; }
        set { Data.Extra1 = value; }
      }

      public string Extra2
      {
        get { return Data.Extra2; }
        set { Data.Extra2 = value; }
      }

      public string Extra3
      {
        get { return Data.Extra3; }
        set { Data.Extra3 = value; }
      }

      /// <summary>
      /// The text is a localized prefix followed by Number, Code, SendCode and Pin. Label and the
      /// Extra fields are left out.
      /// </summary>
      public override string ToString()
      {
        string cmd = LocalizedStrings.GetString(HDK.I(351), HDK.I(394));
        return string.Format(HDK.I(419), cmd, Number, Code, SendCode, Pin);
      }

      public class AccessCodeData : ItemData
      {
        public Int32 ID;
        public String Label;
        public String Code;
        public String SendCode;
        public String Pin;
        public String Number;
        public String Extra1;
        public String Extra2;
        public String Extra3;

        public AccessCodeData()
        {
          Random r = new Random(Guid.NewGuid().GetHashCode());
          ID = r.Next();
        }
      }
    }
    internal class AccessCodeItemList : LabeledItemList<AccessCodeItem, IWritableAccessCodeItem>, IAccessCodeList, IDataItemList
    {
      public AccessCodeItemList()
      {
      }
      public AccessCodeItemList(IEnumerable<IWritableAccessCodeItem> items)
        : base(items)
      {
      }

      /// <summary>
      /// Constructs the item with label, code and number already filled, then adds it.
      /// </summary>
      public IWritableAccessCodeItem AddNew(String label, String code, String number)
      {
        AccessCodeItem ret = new AccessCodeItem(label, code, number);

        Add(ret);
        return ret;
      }

      public IWritableAccessCodeItem AddNew(int label, String code, String number)
      {
        return AddNew(label.ToString(), code, number);
      }

      #region IDataItemList 成员

      public void ChangeId(int oldId, int newId)
      {
        AccessCodeItem t = FindById(oldId);
        if (t != null)
          t.ID = newId;
      }

      #endregion

    }
    /// <summary>
    /// Labeled string value whose label, when read from the device, holds the numeric field type as
    /// text.
    /// </summary>
    internal class StringItem : DataItemBase<StringItem.StringItemData>, IWritableStringItem
    {
      public StringItem()
      {
      }
      public StringItem(String label, String value)
      {
        Data.Label = label;
        Data.Value = value;
      }
      /// <summary>
      /// Builds an item from a device field. The field id becomes ID, replacing the random one, and
      /// the field type becomes Label as text, so type 260 gives "260". S60SyncItem parses this
      /// label back when writing the field.
      /// </summary>
      public StringItem(ContactField field)
      {
        Data.ID = field.Id;
        Data.Label = field.FieldType.ToString();
        Data.Value = FieldReader.ReadString(field);
      }
      public virtual Object Clone()
      {
        StringItem ret = (StringItem)MemberwiseClone();
        ret.Data = (StringItemData)Data.Clone();
        return ret;
      }
      #region IUniqueID 成员
      public int ID
      {
        get { return Data.ID; }
        set { Data.ID = value; }
      }
      #endregion
      #region IDataItem 成员
      public String Label { get { return Data.Label; } set { Data.Label = value; } }
      #endregion
      #region IWritableStringItem 成员

      public String Value { get { return Data.Value; } set { Data.Value = value; } }
      #endregion
      #region ITypeEmbedded 成员
      public Int32 EmbeddedType { get { return Data.EmbeddedType; } set { Data.EmbeddedType = value; } }
      #endregion

      public class StringItemData : ItemData
      {
        public Int32 ID;
        public String Label;
        public String Value;
        public Int32 EmbeddedType;
        public StringItemData()
        {
          Random r = new Random(Guid.NewGuid().GetHashCode());
          ID = r.Next();
        }
      }

    }
    internal class StringItemList : LabeledItemList<StringItem, IWritableStringItem>, IStringItemList, IDataItemList, IStringStringItemList<IWritableStringItem>
    {
      public StringItemList()
      {
      }
      public StringItemList(IEnumerable<IWritableStringItem> items)
        : base(items)
      {
      }

      /// <summary>
      /// Constructs the item with both label and value before adding it, rather than going through
      /// the label-only AddNew.
      /// </summary>
      public IWritableStringItem AddNew(string label, string value)
      {
        StringItem ret = new StringItem(label, value);
        Add(ret);
        return ret;
      }
      public IWritableStringItem AddNew(int label, string value)
      {
        return AddNew(label.ToString(), value);
      }
      #region IDataItemList 成员

      public void ChangeId(int oldId, int newId)
      {
        StringItem t = FindById(oldId);
        if (t != null)
          t.ID = newId;

      }

      #endregion
    }
    internal class WebsiteItem : DataItemBase<WebsiteItem.WebsiteItemData>, IWebsiteItem
    {
      public WebsiteItem()
      {
      }
      public WebsiteItem(String label, String value)
      {
        Data.Label = label;
        Data.Value = value;
      }
      public virtual Object Clone()
      {
        WebsiteItem ret = (WebsiteItem)MemberwiseClone();
        ret.Data = (WebsiteItemData)Data.Clone();
        return ret;
      }
      #region IUniqueID 成员
      public int ID
      {
        get { return Data.ID; }
        set { Data.ID = value; }
      }
      #endregion
      #region IDataItem 成员
      public String Label { get { return Data.Label; } set { Data.Label = value; } }
      /// <summary>
      /// Name mirrors Label, and assigning to Name has no effect.
      /// </summary>
      public String Name { get { return Data.Label; } set { ; } }
      #endregion
      #region IWritableStringItem 成员

      public String Value { get { return Data.Value; } set { Data.Value = value; } }
      #endregion
      #region ITypeEmbedded 成员
      public Int32 EmbeddedType { get { return Data.EmbeddedType; } set { Data.EmbeddedType = value; } }
      #endregion

      /// <summary>
      /// Looks up its format string the same way DateItem.ToString does, but passes the raw Value
      /// string instead of a date.
      /// </summary>
      public override string ToString()
      {
        string cmd = LocalizedStrings.GetString(HDK.I(464), HDK.I(477));
        return string.Format(HDK.I(324), cmd, Label, Value);
      }

      public class WebsiteItemData : ItemData
      {
        public Int32 ID;
        public String Label;
        public String Value;
        public Int32 EmbeddedType;

        public WebsiteItemData()
        {
          Random r = new Random(Guid.NewGuid().GetHashCode());
          ID = r.Next();
        }
      }
    }
    /// <summary>
    /// Derives from StringValueItemList, so its AddNew(label, value) adds the item before setting
    /// Value.
    /// </summary>
    internal class WebsiteItemList : StringValueItemList<WebsiteItem, IWebsiteItem>, IWebsiteItemList, IDataItemList, IStringStringItemList<IWebsiteItem>
    {
      public WebsiteItemList()
      {
      }
      public WebsiteItemList(IEnumerable<IWebsiteItem> items)
        : base(items)
      {
      }

      #region IDataItemList 成员

      public void ChangeId(int oldId, int newId)
      {
        WebsiteItem t = FindById(oldId);
        if (t != null)
          t.ID = newId;
      }

      #endregion
      #region IStringStringItemList 成员

      /// <summary>
      /// These explicit IStringStringItemList members forward to the inherited StringValueItemList
      /// overloads and return the item as IWebsiteItem.
      /// </summary>
      IWebsiteItem IStringStringItemList<IWebsiteItem>.AddNew(string label, string value)
      {
        return this.AddNew(label, value);
      }

      IWebsiteItem IStringStringItemList<IWebsiteItem>.AddNew(int label, string value)
      {
        return this.AddNew(label, value);
      }

      #endregion
    }
    /// <summary>
    /// Links the contact to a group by GroupId. It is the only item type here that keeps a
    /// reference to its owning contact.
    /// </summary>
    internal class GroupRelItem : DataItemBase<GroupRelItem.GroupRelData>, IGroupRel
    {
      internal S60SyncItem Contact;
      public GroupRelItem()
      {
      }
      /// <summary>
      /// Sets the back-reference directly, so items built here have an owner even when they are
      /// added without the list's Add override.
      /// </summary>
      public GroupRelItem(S60SyncItem contact, Int32 groupId)
      {
        Data.GroupId = groupId;

        this.Contact = contact;
      }
      public virtual Object Clone()
      {
        GroupRelItem ret = (GroupRelItem)MemberwiseClone();
        ret.Data = (GroupRelData)Data.Clone();
        return ret;
      }

      #region IUniqueID 成员
      public int ID { get { return Data.ID; } set { Data.ID = value; } }
      #endregion
      #region IGroupRel 成员
      public int GroupId { get { return Data.GroupId; } set { Data.GroupId = value; } }
      #endregion
      /// <summary>
      /// Resolved on every read through the owning contact's client group list, and null when no
      /// group has GroupId. Contact must be set first, or reading throws NullReferenceException.
      /// </summary>
      public string Label
      {
        get
        {
          var g=Contact.Client.Groups.FindById(GroupId);
          if(g!=null)
            return g.Label;
          return null;
        }
      }

      public class GroupRelData : ItemData
      {
        public Int32 ID;
        public Int32 GroupId;

        public GroupRelData()
        {
          Random r = new Random(Guid.NewGuid().GetHashCode());
          ID = r.Next();
        }
      }
    }
    /// <summary>
    /// Group links of one contact. m_Owner is the contact stamped onto the items.
    /// </summary>
    internal class GroupRelItemList : ItemList<GroupRelItem, IGroupRel>, IGroupRelList, IDataItemList
    {
      public GroupRelItemList(S60SyncItem owner)
        : base(owner)
      {
      }
      public GroupRelItemList(S60SyncItem owner, IEnumerable<IGroupRel> items)
        : base(items)
      {
        m_Owner = owner;
      }
      /// <summary>
      /// Every item added through this overload gets the list's owner as its Contact, replacing any
      /// earlier owner. Label lookups then go through the contact that holds this list.
      /// </summary>
      public override void Add(GroupRelItem item)
      {
        item.Contact = m_Owner;
        base.Add(item);
      }
      /// <summary>
      /// Here the item's Contact comes from its constructor, because base.Add is called on the
      /// interface-typed value rather than through the Add override above.
      /// </summary>
      public IGroupRel AddNew(int groupId)
      {
        IGroupRel ret = new GroupRelItem(m_Owner, groupId);

        base.Add(ret);
        return ret;
      }
      /// <summary>
      /// similar with Contains, but determined by Attributes
      /// </summary>
      /// <param name="groupid"></param>
      /// <returns></returns>
      public Boolean Contains(int groupid)
      {
        // Returns true on the first link whose GroupId equals the argument, and false after
        // scanning all links.
        foreach (IGroupRel t in this)
        {
          GroupRelItem h = (GroupRelItem)t;
          if (h.GroupId == groupid) return true;
        }
        return false;
      }
      #region IDataItemList 成员

      public void ChangeId(int oldId, int newId)
      {
        GroupRelItem t = FindById(oldId);
        if (t != null)
          t.ID = newId;     
      }
      #endregion
    }
    /// <summary>
    /// Unlabeled string value, used for a contact's telephone and IM entries.
    /// </summary>
    internal class TextItem : DataItemBase<TextItem.TextItemData>, ITypeAttr
    {
      public TextItem()
      {
      }
      public TextItem(String value)
      {
        Data.Value = value;
      }
      /// <summary>
      /// Keeps the device field id as ID and reads the value as a string. The field type is not
      /// kept.
      /// </summary>
      public TextItem(ContactField field)
      {
        Data.ID = field.Id;
        Data.Value = FieldReader.ReadString(field);
      }
      public virtual Object Clone()
      {
        TextItem ret = (TextItem)MemberwiseClone();
        ret.Data = (TextItemData)Data.Clone();
        return ret;
      }
      #region IUniqueID 成员
      public int ID
      {
        get { return Data.ID; }
        set { Data.ID = value; }
      }
      #endregion
      #region IWritableStringItem 成员

      public String Value { get { return Data.Value; } set { Data.Value = value; } }
      #endregion

      public class TextItemData : ItemData
      {
        public Int32 ID;
        public String Value;
        public TextItemData()
        {
          Random r = new Random(Guid.NewGuid().GetHashCode());
          ID = r.Next();
        }
      }
    }
    internal class TextItemList : ItemList<TextItem, ITypeAttr>, ITypeAttrList, IDataItemList
    {
      public TextItemList()
      {
      }
      /// <summary>
      /// Copies the same way as DateItemList: each item must be ICloneable, and AcceptChanges runs
      /// once all copies are added.
      /// </summary>
      public TextItemList(IEnumerable<ITypeAttr> items)
      {
        foreach (ITypeAttr t in items)
        {
          ITypeAttr i = (ITypeAttr)((ICloneable)t).Clone();
          base.Add(i);
        }
        base.AcceptChanges();
      }

      #region ITypeAttrList Members

      /// <summary>
      /// Creates a TextItem holding only a value. It keeps the random ID from its data object.
      /// </summary>
      public ITypeAttr AddNew(string value)
      {
        TextItem ret = new TextItem(value);
        
        Add(ret);
        return ret;
      }

      public void ChangeId(int oldId, int newId)
      {
        TextItem t = FindById(oldId);
        if (t != null)
          t.ID = newId;
      }

      #endregion
    }
    /// <summary>
    /// Lets a contact remap an item ID in any of its lists without knowing the list's item type.
    /// </summary>
    internal interface IDataItemList
    {
      void ChangeId(int oldId, int newId);
    }
  }
}
