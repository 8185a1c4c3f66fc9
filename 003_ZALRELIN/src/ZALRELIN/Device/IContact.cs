using System;

namespace ZALRELIN.Device
{
    public interface IContact
    {
        IContactGroupPropertyList Groups { get; }
        IContactNormalPropertyList Emails { get; }
        IContactNormalPropertyList PhoneNumbers { get; }
        IContactIMPropertyList IMAddresses { get; }
        IContactAddressPropertyList Addresses { get; }
        IContactOrganizationPropertyList Organizations { get; }
        IContactNormalPropertyList Websites { get; }
        IContactStringPropertyList NickNames { get; }
        IContactStringPropertyList Notes { get; }
        IContactDatePropertyList Dates { get; }
        IContactNormalPropertyList Sips { get; }
        int Id { get; }
        string FullName { get; set; }
        string GivenName { get; set; }
        string FamilyName { get; set; }
        string MiddleName { get; set; }
        string AccountName { get; set; }
        void BeginEdit();
        void EndEdit();
        DataItemState ItemState { get; }
        DateTime CreateTime { get; set; }
        DateTime ModifiedTime { get; set; }
        string FamilyPronunciation { get; set; }
        bool Favorited { get; set; }
        string GivenPronunciation { get; set; }
        string MiddlePronunciation { get; set; }
        string RingTone { get; set; }
        string Suffix { get; set; }
        string Prefix { get; set; }
        string Picture { get; set; }
        byte[] PictureData { get; set; }
        string AccountType { get; set; }
    }
}
