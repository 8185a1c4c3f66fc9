/*
 * Declares the contract for reading and changing the contact data in a backup, along with the
 * records it hands back: stores, contacts, pictures, groups, typed properties and their
 * sub-properties, and property labels. Each property is located by an IPropertyId made of contact,
 * kind and identifier, and sub-properties are reached through that id plus a SubPropertyKind. Most
 * changes return a bool for success and take an IProgress, which carries abort, error and
 * sync-result state back to the caller. Contacts, groups and properties are added in two steps, a
 * Begin call and then an End call.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice.Serialization
{
  public interface IContactDB :
    IBatchDB
  {
    IStoreInfo[] GetStores();
    IStoreInfo GetStore(int id);

    /// <summary>
    /// Success comes back as the bool, and error details are carried on the IProgress that is
    /// passed in.
    /// </summary>
    bool Clear(IProgress progress);
    bool GetCount(out int count);
    bool GetSize(out long size,IProgress progress);

    /// <summary>
    /// The second overload narrows the result to one PropertyKind of the same contact.
    /// </summary>
    IProperty[] GetPropertys(int contactId);
    IProperty[] GetPropertys(int contactId,PropertyKind kind);
    IProperty GetProperty(IPropertyId id);

    ISubProperty[] GetSubPropertys(IPropertyId id);
    ISubProperty GetSubProperty(IPropertyId propertyId,SubPropertyKind kind);

    bool DeleteProperty(IPropertyId id,IProgress progress);
    bool EditProperty(IProperty property,IProgress progress);
    /// <summary>
    /// Pass the provisional id from here to EndAddProperty, then keep the fixedId it returns for
    /// later calls rather than this one.
    /// </summary>
    bool BeginAddProperty(int contactId,PropertyKind propertyKind,out IPropertyId id);
    bool EndAddProperty(IPropertyId id,out IPropertyId fixedId);

    bool AddSubProperty(IPropertyId propertyId,SubPropertyKind kind,out ISubProperty property);
    bool DeleteSubProperty(IPropertyId id,SubPropertyKind kind,IProgress progress);
    bool EditSubProperty(ISubProperty subProperty,IProgress progress);

    IContactInfo[] GetContacts();
    IContactInfo GetContact(int id);
    bool EditContact(IContactInfo contact,IProgress progress);
    bool DeleteContact(int contactId,IProgress progress);
    /// <summary>
    /// The new contact belongs to storeId, and its id is only provisional until EndAddContact
    /// reports fixedId.
    /// </summary>
    bool BeginAddContact(int storeId,out int id);
    bool EndAddContact(int id,out int fixedId);

    IPictureInfo GetPicture(int conatctId);
    bool EditPicture(IPictureInfo pictureInfo,IProgress progress);
    bool DeletePicture(int pictureId,IProgress progress);
    /// <summary>
    /// Unlike the other Begin calls, this one returns no id and has no matching End call in this
    /// contract, so the contact id is the only key.
    /// </summary>
    bool BeginAddPicture(int contactId);

    IContactGroupInfo[] GetGroups();
    IContactGroupInfo GetGroup(int id);
    /// <summary>
    /// Members are returned as plain contact ids, the same ints that AddGroupMember and
    /// RemoveGroupMember take as memberId.
    /// </summary>
    int[] GetGroupMembers(int id);

    bool AddGroupMember(int groupId,int memberId,IProgress progress);
    bool RemoveGroupMember(int groupId,int memberId,IProgress progress);

    bool EditGroup(IContactGroupInfo group,IProgress progress);
    /// <summary>
    /// This is the only delete here that takes no IProgress.
    /// </summary>
    bool DeleteGroup(int id);
    bool BeginAddGroup(int storeId,out int id);
    bool EndAddGroup(int id,out int fixedId);

    IPropertyLabel[] GetPropertyLabels();
    /// <summary>
    /// Labels are keyed by name, which is the same string that DeletePropertyLabel takes.
    /// </summary>
    IPropertyLabel GetPropertyLabel(string name);
    bool AddPropertyLabel(string name,out IPropertyLabel label);
    bool EditPropertyLabel(IPropertyLabel label,IProgress progress);
    bool DeletePropertyLabel(string name,IProgress progress);
  }

  public interface IStoreInfo
  {
    int Id { get; }
    string Name { get; }
    string Service { get; }
    StoreType Type { get; }
  }

  public enum StoreType
  {
    Device,
    Sync,
  }

  /// <summary>
  /// Shared per operation between the caller and the database, so the caller can read ErrorText,
  /// ErrorCode and SyncResult after a call returns false.
  /// </summary>
  public interface IProgress:
    ITaskProgresser
  {
    bool UserAbort { get; }
    object SyncRoot { get; }

    string ErrorText { get; set; }
    int ErrorCode { get; set; }
    void FireComplete();
    SyncResult SyncResult { get; set; }
  }

  public interface IContactInfo
  {
    int Id { get; }
    int StoreId { get; }

    string GivenName { get; set; }
    string MiddleName { get; set; }
    string FamilyName { get; set; }

    DateTime CreateTime { get; set; }
    DateTime ModifyTime { get; set; }

    string Prefix { get; set; }
    string Suffix { get; set; }
    string GivenPronunciation { get; set; }
    string FamilyPronunciation { get; set; }
    string MiddlePronunciation { get; set; }
    bool Favorited { get; set; }

    string Note { get; set; }
    string Nickname { get; set; }
    string JobTitle { get; set; }
    string Company { get; set; }
    string Department { get; set; }
    DateTime Birthday { get; set; }
  }

  public interface IPictureInfo
  {
    int ConatctId { get; }
    byte[] FullSizePictureData { get; set; }
    int CropX { get; set; }
    int CropY { get; set; }
    int CropWidth { get; set; }
    /// <summary>
    /// Read-only, while FullSizePictureData and the crop fields can be set.
    /// </summary>
    byte[] ThumbnailImageData { get; }
  }

  public interface IContactGroupInfo
  {
    int Id { get; }
    int StoreId { get; }

    string Name { get; set; }
    string Note { get; set; }
  }

  public interface IProperty
  {
    IPropertyId Id { get; }

    string Label { get; set; }
    /// <summary>
    /// Typed as an int rather than a bool.
    /// </summary>
    int Primary { get; set; }
  }

  public interface IStringProperty:
    IProperty
  {
    string Value { get; set; }
  }

  public interface IDateProperty:
    IProperty
  {
    DateTime Value { get; set; }
  }

  /// <summary>
  /// All three parts together identify one property, so two properties of the same contact and kind
  /// differ only by Identifier.
  /// </summary>
  public interface IPropertyId
  {
    int ContactId { get; }
    PropertyKind Kind { get; }
    int Identifier { get; }
  }

  public interface ISubProperty
  {
    IPropertyId PropertyId { get; }
    SubPropertyKind Kind { get; }

    string Value { get; set; }
  }

  public interface IPropertyLabel
  {
    string LabelName { get; }
    string Name { get; }
    PropertyLabelType LabelType { get; }
    PropertyLabelKind Kind { get; }
  }

  public enum PropertyKind
  {
    /// <summary>
    /// Unknown is the first member, so a default PropertyKind value is Unknown.
    /// </summary>
    Unknown,
    EmailAddress,
    PhoneNumber,
    StreetAddress,
    Url,
    RelatedName,
    IM,
    Date,
    RingTone,
    Social,
  }

  public enum SubPropertyKind
  {
    UserName,
    Service,
    Country,
    Street,
    ZIP,
    State,
    City,
    CountryCode,
    Url,
  }
}
