/*
 * Describes contacts on the device through interfaces and two enums, with no behaviour. A contact
 * exposes phones, emails, addresses and its other details as get-only lists, so the list instance
 * stays fixed while its items change. The detail lists form a generic chain: the base list creates
 * items, finds them by id and rejects changes. The typed list adds creation by numeric type or
 * label, and the labeled list adds creation with a value in the same call. Contacts, groups and
 * accounts each have their own collection with Add, RemoveAt, Find and an indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device.Contracts
{
    public enum ContactLabelSource : int
    {
        None = 0,
        Preset = 1,
        User = 2,
        Other = 3,
    }

    /// <summary>
    /// Values combine as flags; for example, Number | Email gives 6. All is 65535, which sets every
    /// bit from 1 through 32768 and so covers each member declared here.
    /// </summary>
    [Flags]
    public enum ContactFieldKinds : int
    {
        None = 0,
        Custom = 1,
        Number = 2,
        Email = 4,
        Im = 8,
        Address = 32,
        Organization = 64,
        SipAddress = 128,
        WebSites = 256,
        IMProviders = 512,
        Dates = 1024,
        NickName = 2048,
        Note = 4096,
        InternetCall = 8192,
        Groups = 16384,
        RelatedName = 32768,
        SocialProfile = 32768,
        All = 65535,
    }

    /// <summary>
    /// A label pairs a name and value with the field kind it applies to and its source. Every
    /// member is read-only.
    /// </summary>
    public interface IContactLabel
    {
        int Id { get; }
        string Name { get; }
        string Value { get; }
        ContactFieldKinds Kind { get; }
        ContactLabelSource Source { get; }
    }

    public interface IContactTextDetail : ILabeledContactDetail, ITypedContactDetail, IContactDetail, ICloneable, IIntIdentifiable, IDeviceItem
    {
        string Text { get; set; }
    }

    public interface IContactPlainDetail : IContactDetail, ICloneable, IIntIdentifiable, IDeviceItem
    {
        string Value { get; set; }
    }

    public interface IContactAddress : ITypedContactDetail, IContactDetail, ICloneable, IIntIdentifiable, IDeviceItem
    {
        string Street { get; set; }
        string City { get; set; }
        string Region { get; set; }
        string PoBox { get; set; }
        string PostCode { get; set; }
        string FormattedAddress { get; set; }
        string Country { get; set; }
        string CountryCode { get; set; }
        string Neighborhood { get; set; }
        string Extended { get; set; }
    }

    public interface IContactOrganization : ITypedContactDetail, IContactDetail, ICloneable, IIntIdentifiable, IDeviceItem
    {
        string Company { get; set; }
        string Title { get; set; }
        string Department { get; set; }
        string JobDescription { get; set; }
        string Symbol { get; set; }
        string Phonetic { get; set; }
        string Location { get; set; }
    }

    /// <summary>
    /// The constraint T : IContactDetail keeps these lists to detail types. This Add() returns a
    /// newly created detail rather than taking one, and it sits alongside the Add(T) that
    /// IList&lt;T&gt; requires.
    /// </summary>
    public interface IContactDetailList<T> : IList<T>, ICollection<T>, IEnumerable<T>, IEnumerable where T : IContactDetail
    {
        T Add();
        T Find(int id);
        void RejectChanges();
    }

    /// <summary>
    /// Narrows T to ITypedContactDetail so that a detail can be created from a numeric type or from
    /// a label string.
    /// </summary>
    public interface ITypedContactDetailList<T> : IContactDetailList<T>, IList<T>, ICollection<T>, IEnumerable<T>, IEnumerable where T : ITypedContactDetail
    {
        T Add(int type);
        T Add(string label);
    }

    /// <summary>
    /// Adds creation with a value in one call. Overloads resolve by argument types: Add(string)
    /// takes a label only, while Add(string, string) takes a label and a value.
    /// </summary>
    public interface ILabeledContactDetailList<T> : ITypedContactDetailList<T>, IContactDetailList<T>, IList<T>, ICollection<T>, IEnumerable<T>, IEnumerable where T : ILabeledContactDetail
    {
        T Add(string label, string value);
        T Add(int type, string value);
    }

    public interface IContactGroupMembershipList : IContactDetailList<IContactGroupMembership>, IList<IContactGroupMembership>, ICollection<IContactGroupMembership>, IEnumerable<IContactGroupMembership>, IEnumerable
    {
        /// <summary>
        /// Add and Contains here take a group id instead of a membership item, next to the
        /// inherited Contains(IContactGroupMembership).
        /// </summary>
        IContactGroupMembership Add(int groupId);
        bool Contains(int groupid);
    }

    public interface IContact : IDeviceItem, IIntIdentifiable, IChangeTrackedItem, IPropertyHolder
    {
        string DisplayName { get; set; }
        string FirstName { get; set; }
        string MiddleName { get; set; }
        string LastName { get; set; }
        string Prefix { get; set; }
        byte[] Photo { get; set; }
        string Suffix { get; set; }
        string Nickname { get; set; }
        DateTime Birthday { get; set; }
        DateTime Modified { get; set; }
        string PhoneticFirstName { get; set; }
        string PhoneticMiddleName { get; set; }
        string PhoneticLastName { get; set; }
        string AccountName { get; set; }
        string AccountType { get; set; }
        bool Starred { get; set; }
        /// <summary>
        /// All list properties are get-only, so callers edit entries inside the returned list
        /// rather than replacing the list. Events and Relations share the IContactEventList type.
        /// </summary>
        IContactGroupMembershipList Groups { get; }
        IContactValueList Phones { get; }
        IContactValueList Emails { get; }
        IContactAddressList Addresses { get; }
        IContactOrganizationList Organizations { get; }
        IContactImList Ims { get; }
        IContactValueList Websites { get; }
        IContactEventList Events { get; }
        IContactEventList Relations { get; }
        IContactNoteList Notes { get; }
        IContactValueList SipAddresses { get; }
    }

    /// <summary>
    /// Extends IContact with an account name plus extra address and value lists beyond the
    /// inherited ones.
    /// </summary>
    public interface IAccountContact : IContact, IDeviceItem, IIntIdentifiable, IChangeTrackedItem, IPropertyHolder
    {
        string Account { get; set; }
        IContactAddressList ExtraAddresses { get; }
        IContactValueList ExtraValues { get; }
    }

    public interface IContactCollection : ICollection<IContact>, ILoadable, ISortableCollection, IEnumerable<IContact>, IEnumerable, IEditable, IStateNotifier, ICommittable
    {
        IContact Add();
        /// <summary>
        /// Convenience overload that creates a contact from a first name, last name and one phone
        /// number in a single call.
        /// </summary>
        IContact Add(string firstName, string lastName, string phoneNumber);
        void RemoveAt(int index);
        IContact Find(int id);
        IContact FindByName(string name);
        IContact this[int index] { get; }
    }

    public interface IContactGroupCollection : ICollection<IContactGroup>, ILoadable, ISortableCollection, IEnumerable<IContactGroup>, IEnumerable, IEditable, IStateNotifier, ICommittable
    {
        IContactGroup Add();
        IContactGroup Add(string name);
        void RemoveAt(int index);
        IContactGroup Find(int id);
        /// <summary>
        /// Groups can be found either by id or by name through the two Find overloads.
        /// </summary>
        IContactGroup Find(string name);
        IContactGroup this[int index] { get; }
    }

    /// <summary>
    /// Unlike the contact and group collections, this is not ILoadable, and accounts can be looked
    /// up only by name, not by id.
    /// </summary>
    public interface IAccountCollection : ICollection<IAccount>, IStateNotifier, IEnumerable<IAccount>, IEnumerable
    {
        IAccount Add();
        IAccount Add(string name);
        void RemoveAt(int index);
        IAccount Find(string name);
        IAccount this[int index] { get; }
    }

    public interface IBookmark : INamedItem, IDeviceItem, IIntIdentifiable, IItemBase
    {
        string Title { get; set; }
        string Url { get; set; }
    }
}
