/*
 * Holds the working state for decoding a contact block. There are lists for each multi-valued
 * property kind, plus one pre-built record for each fixed slot: home and work address, name,
 * organization, several phones and emails, web page, birthday and anniversary. The constructor
 * allocates all of them, so no slot is null. Parsing is inherited from BaseLoadBlock.ParseBlock,
 * and Data returns the contact field cast to T0.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace A
{
    internal class LoadContactBlock<T0> : BaseLoadBlock<T0> where T0 : class
    {
        #region Private variable
        /// <summary>
        /// Collections for properties that can occur many times, such as every address or phone
        /// number found.
        /// </summary>
        private List<ContactRecord.AddressPropertyRecord> addresses;
        private List<ContactRecord.NormalPropertyRecord> phoneNumbers;
        private List<ContactRecord.OrganizationPropertyRecord> organizations;
        private List<ContactRecord.NormalPropertyRecord> emails;
        private List<ContactRecord.NormalPropertyRecord> webPages;
        private List<ContactRecord.DatePropertyRecord> dates;
        private List<ContactRecord.StringPropertyRecord> notes;
        /// <summary>
        /// Single slots for well-known property kinds, kept separate from the lists above.
        /// </summary>
        private ContactRecord.AddressPropertyRecord homeAddress;
        private ContactRecord.AddressPropertyRecord workAddress;
        private ContactRecord.NormalPropertyRecord nameProperty;
        private ContactRecord.OrganizationPropertyRecord organization;
        private ContactRecord.NormalPropertyRecord workPhone;
        private ContactRecord.NormalPropertyRecord homePhone;
        private ContactRecord.NormalPropertyRecord mobilePhone;
        private ContactRecord.NormalPropertyRecord pager;
        private ContactRecord.NormalPropertyRecord fax;
        private ContactRecord.NormalPropertyRecord otherPhone;
        private ContactRecord.NormalPropertyRecord email;
        private ContactRecord.NormalPropertyRecord workEmail;
        private ContactRecord.NormalPropertyRecord otherEmail;
        private ContactRecord.NormalPropertyRecord webPage;
        private ContactRecord.DatePropertyRecord birthday;
        private ContactRecord.DatePropertyRecord anniversary;
        /// <summary>
        /// InnerContactRecord wrapper that Data returns; that class creates its Record and Groups
        /// lazily.
        /// </summary>
        private InnerContactRecord contact;
        #endregion 

        #region Constructors
        public LoadContactBlock( String tag ) : base( tag )
        {
            // Every list and slot is created here, so each instance starts with empty lists and
            // blank records, and no member needs a null check.
            this.addresses = new List<ContactRecord.AddressPropertyRecord>();
            this.phoneNumbers = new List<ContactRecord.NormalPropertyRecord>();
            this.organizations = new List<ContactRecord.OrganizationPropertyRecord>();
            this.emails = new List<ContactRecord.NormalPropertyRecord>();
            this.webPages = new List<ContactRecord.NormalPropertyRecord>();
            this.dates = new List<ContactRecord.DatePropertyRecord>();
            this.notes = new List<ContactRecord.StringPropertyRecord>();
            this.homeAddress = new ContactRecord.AddressPropertyRecord();
            this.workAddress = new ContactRecord.AddressPropertyRecord();
            this.nameProperty = new ContactRecord.NormalPropertyRecord();
            this.organization = new ContactRecord.OrganizationPropertyRecord();
            this.workPhone = new ContactRecord.NormalPropertyRecord();
            this.homePhone = new ContactRecord.NormalPropertyRecord();
            this.mobilePhone = new ContactRecord.NormalPropertyRecord();
            this.pager = new ContactRecord.NormalPropertyRecord();
            this.fax = new ContactRecord.NormalPropertyRecord();
            this.otherPhone = new ContactRecord.NormalPropertyRecord();
            this.email = new ContactRecord.NormalPropertyRecord();
            this.workEmail = new ContactRecord.NormalPropertyRecord();
            this.otherEmail = new ContactRecord.NormalPropertyRecord();
            this.webPage = new ContactRecord.NormalPropertyRecord();
            this.birthday = new ContactRecord.DatePropertyRecord();
            this.anniversary = new ContactRecord.DatePropertyRecord();
        }
        #endregion

        /// <summary>
        /// Returns the InnerContactRecord wrapper, or null when it is unset or T0 does not match.
        /// </summary>
        internal override T0 Data
        {
            get
            {
                return this.contact as T0;
            }
        }
    }
}
