using System;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// One value of a contact field (a number, an address, a group membership...), edited in
    /// place between BeginEdit and EndEdit.
    /// </summary>
    public interface IContactProperty : IIntIdKeyDataItem
    {
        new int Id { get; set; }

        DataItemState ItemState { get; }

        void BeginEdit();

        void EndEdit();
    }

    /// <summary>
    /// A contact property that carries a label name, such as "home" or "work".
    /// </summary>
    public interface INamedProperty : IContactProperty
    {
        string Name { get; set; }
    }

    public interface IContactNormalProperty : INamedProperty
    {
        string Value { get; set; }

        int Primary { get; set; }
    }

    public interface IContactIMProperty : IContactNormalProperty
    {
        string ServiceProvider { get; set; }
    }

    public interface IContactStringProperty : IContactProperty
    {
        string Value { get; set; }
    }

    public interface IContactDateProperty : INamedProperty
    {
        DateTime Value { get; set; }
    }

    public interface IContactGroupProperty : IContactProperty
    {
        int GroupId { get; set; }

        string Name { get; }
    }

    public interface IAddressProperty : INamedProperty
    {
        string Country { get; set; }

        string Province { get; set; }

        string City { get; set; }

        string Street { get; set; }

        string Address { get; set; }

        string PostalCode { get; set; }

        string POBox { get; set; }

        string ExtendedData { get; set; }
    }

    public interface IOrganizationProperty : INamedProperty
    {
        string Company { get; set; }

        string Department { get; set; }

        string Job { get; set; }

        string Title { get; set; }

        string Symbol { get; set; }

        string CompanyPronunciation { get; set; }

        string OfficeLocation { get; set; }
    }

    /// <summary>
    /// The values of one contact field. Add creates an empty value in the list.
    /// </summary>
    public interface IContactPropertyList<TI> : IList<TI>
    {
        TI Add();

        TI Find(int id);

        void RejectChanges();
    }

    public interface INamedPropertyList<TI> : IContactPropertyList<TI>
    {
        TI Add(string name);

        TI Add(int labelId);
    }

    public interface IContactNormalPropertyList<TI> : INamedPropertyList<TI>
    {
        TI Add(string name, string value);

        TI Add(int labelId, string value);
    }

    public interface IContactNormalPropertyList : IContactNormalPropertyList<IContactNormalProperty>
    {
    }

    public interface IContactIMPropertyList : IContactNormalPropertyList<IContactIMProperty>
    {
    }

    public interface IContactStringPropertyList : IContactPropertyList<IContactStringProperty>
    {
        IContactStringProperty Add(string value);
    }

    public interface IContactGroupPropertyList : IContactPropertyList<IContactGroupProperty>
    {
        IContactGroupProperty Add(int groupid);

        bool Contains(int groupid);
    }

    public interface IContactAddressPropertyList : INamedPropertyList<IAddressProperty>
    {
    }

    public interface IContactOrganizationPropertyList : INamedPropertyList<IOrganizationProperty>
    {
        IOrganizationProperty Add(string name, string company, string title);

        IOrganizationProperty Add(int labelId, string company, string title);
    }

    public interface IContactDatePropertyList : INamedPropertyList<IContactDateProperty>
    {
        IContactDateProperty Add(string name, DateTime value);

        IContactDateProperty Add(int labelId, DateTime value);
    }
}
