/*
 * Parses one contact record from a BlackBerry backup buffer into an InnerContactRecord. ParseBlock
 * reads a small header, then walks items that each have a 2-byte length and a 1-byte index. Only
 * the fourth item, when its index is 10, is expanded into fields, each with its own length, key
 * byte and value. Each key routes its value into a working record held on the instance (home and
 * work address, phones, email, organization, dates, nicknames). AddDetail then copies the
 * non-empty working records into arrays on the ContactRecord, and Data exposes the result. The
 * working lists are instance fields and are never cleared, so a second ParseBlock on the same
 * instance appends to them again.
 */
namespace ZALRELIN.Device.BlackBerry
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using ZALRELIN.Device.BlackBerry.Serialization;

    class LoadContactBlock<T> : BaseLoadBlock<T> where T : class
    {
        /// <summary>
        /// Stays null until the fourth item with index 10 is reached. While it is null, AddDetail
        /// does nothing and Data returns null.
        /// </summary>
        private InnerContactRecord contact;
        /// <summary>
        /// These lists are filled only by AddDetail, from the single-value working records below,
        /// and are then turned into arrays on the record.
        /// </summary>
        private List<ContactRecord.AddressPropertyRecord> address = new List<ContactRecord.AddressPropertyRecord>();
        private List<ContactRecord.NormalPropertyRecord> emails = new List<ContactRecord.NormalPropertyRecord>();
        private List<ContactRecord.OrganizationPropertyRecord> organizations = new List<ContactRecord.OrganizationPropertyRecord>();
        private List<ContactRecord.NormalPropertyRecord> websites = new List<ContactRecord.NormalPropertyRecord>();
        private List<ContactRecord.NormalPropertyRecord> phones = new List<ContactRecord.NormalPropertyRecord>();
        private List<ContactRecord.DatePropertyRecord> dates = new List<ContactRecord.DatePropertyRecord>();
        private List<ContactRecord.StringPropertyRecord> nickNames = new List<ContactRecord.StringPropertyRecord>();

        /// <summary>
        /// Working records that the switch in ParseBlock fills field by field. Repeated keys
        /// overwrite earlier values. AddDetail keeps only the records that ended up with content.
        /// </summary>
        private ContactRecord.AddressPropertyRecord home = new ContactRecord.AddressPropertyRecord();
        private ContactRecord.AddressPropertyRecord work = new ContactRecord.AddressPropertyRecord();
        private ContactRecord.NormalPropertyRecord email = new ContactRecord.NormalPropertyRecord();
        private ContactRecord.OrganizationPropertyRecord organization = new ContactRecord.OrganizationPropertyRecord();
        private ContactRecord.NormalPropertyRecord website = new ContactRecord.NormalPropertyRecord();
        private ContactRecord.NormalPropertyRecord phonework = new ContactRecord.NormalPropertyRecord();
        private ContactRecord.NormalPropertyRecord phonework2 = new ContactRecord.NormalPropertyRecord();
        private ContactRecord.NormalPropertyRecord phonehome = new ContactRecord.NormalPropertyRecord();
        private ContactRecord.NormalPropertyRecord phonehome2 = new ContactRecord.NormalPropertyRecord();
        private ContactRecord.NormalPropertyRecord mobile = new ContactRecord.NormalPropertyRecord();
        private ContactRecord.NormalPropertyRecord mobile2 = new ContactRecord.NormalPropertyRecord();
        private ContactRecord.NormalPropertyRecord workfax = new ContactRecord.NormalPropertyRecord();
        private ContactRecord.NormalPropertyRecord homefax = new ContactRecord.NormalPropertyRecord();
        private ContactRecord.NormalPropertyRecord phoneother = new ContactRecord.NormalPropertyRecord();
        /// <summary>
        /// Both dates start at DateTime.MinValue. They stay there unless a date field parses, which
        /// AddDetail uses to decide whether to keep them.
        /// </summary>
        private ContactRecord.DatePropertyRecord birthday = new ContactRecord.DatePropertyRecord();
        private ContactRecord.DatePropertyRecord anniversary = new ContactRecord.DatePropertyRecord();

        public LoadContactBlock(string databaseName)
            : base(databaseName)
        {
        }

        /// <summary>
        /// Returns the offset just past the data it consumed, so the caller can go on to the next
        /// block. On any exception it returns the offset reached so far and no contact is kept, so
        /// Data stays null.
        /// </summary>
        public override int ParseBlock(byte[] datas, int start)
        {
            try
            {
                // BitConverter reads in host byte order. A negative key means 6 extra bytes come
                // before the length field.
                short key = BitConverter.ToInt16(datas, start); //key
                start += 2;
                if (key < 0)
                {
                    start += 6;
                    // Stops when 13 or fewer bytes remain. That is fewer than the 11-byte header
                    // (4+1+2+4) plus one 3-byte item header. The contact stays null, so Data
                    // returns null.
                    if (start + 13 >= datas.Length)
                    {
                        return start;
                    }
                }

                // This is the byte budget for the item loop. The loop stops once the running total
                // reaches it; the item count read below does not drive the loop.
                int contactItemsLength = BitConverter.ToInt32(datas, start);
                start += 4;
                byte con1 = datas[start]; //04
                start++;

                short contactItemCount = BitConverter.ToInt16(datas, start);
                start += 2;
                int valueStart = BitConverter.ToInt32(datas, start);
                start += 4;
                short itemLength = 0;
                // total starts at 7 and only grows, so the while condition stays true and the loop
                // ends only through a break. For example, with contactItemsLength 50 and items of
                // length 10 and 27, total goes 7, 20, 50 and the loop stops after the second item.
                int total = 7;
                int count = 0;
                while (total > 0)
                {
                    count++;
                    itemLength = BitConverter.ToInt16(datas, start);
                    start += 2;
                    byte index = datas[start];
                    start++;

                    // An item that would run past the end of the buffer, or that has a length of
                    // zero or less, ends the walk. AddDetail still runs with whatever was
                    // gathered.
                    if (start + itemLength <= datas.Length)
                    {
                        if (itemLength > 0)
                        {
                            // Only the fourth item, and only when its index is 10, holds the
                            // contact fields. Every other item is skipped by its length.
                            if (count == 4 && index == 10)
                            {
                                int valueTotal = 0;
                                int startAddress = start;
                                contact = new InnerContactRecord();
                                // Each field costs 3 header bytes plus its length. For example,
                                // with itemLength 20 and fields of length 5 and 12, valueTotal
                                // goes 8, then 23, and the loop stops after the second field.
                                while (valueTotal < itemLength)
                                {
                                    int length = BitConverter.ToInt16(datas, startAddress);
                                    startAddress += 2;
                                    byte key2 = datas[startAddress];
                                    startAddress++;
                                    valueTotal += length + 3;
                                    string value = string.Empty;
                                    // A negative length makes this allocation throw. The catch
                                    // then discards the whole contact.
                                    byte[] bytes = new byte[length];
                                    Array.Copy(datas, startAddress, bytes, 0, length);

                                    // Default decoding maps each byte to the char with the same
                                    // code. It applies to keys not listed in the next check.
                                    for (int i = 0; i < bytes.Length; i++)
                                    {
                                        value = value + (char)bytes[i];
                                    }

                                    // For these keys, the first value byte is an encoding flag: 1
                                    // means the rest is big-endian UTF-16, anything else means
                                    // UTF-8. For example, the bytes 01 00 41 00 42 decode to "AB".
                                    // A zero-length field makes bytes[0] throw, and the contact is
                                    // dropped.
                                    if (key2 == 0xA0 || key2 == 0xA1 || key2 == 0xC5 || key2 == 0xA3 || key2 == 0xA6 || key2 == 0xA7 || key2 == 0xA9 || key2 == 0xAA || key2 == 0xC6 || key2 == 0xC7 || key2 == 0xC8 || key2 == 0xBB || key2 == 0xd6)
                                    {
                                        if (bytes[0] == 1)
                                        {
                                            value = System.Text.Encoding.BigEndianUnicode.GetString(datas, startAddress + 1, length - 1);
                                        }
                                        else
                                        {
                                            value = System.Text.Encoding.UTF8.GetString(datas, startAddress + 1, length - 1);
                                        }
                                    }

                                    // Trimming NULs makes NUL-padded values count as empty in the
                                    // IsNullOrEmpty checks below.
                                    value = value.Trim('\0');
                                    startAddress += length;
                                    switch (key2)
                                    {
                                        case 32:
                                        case 160:
                                            // The first name value becomes GivenName and the
                                            // second becomes FamilyName. Any further name values
                                            // are dropped.
                                            if (string.IsNullOrEmpty(contact.Record.GivenName) || contact.Record.GivenName == "\0")
                                            {
                                                contact.Record.GivenName = value;
                                            }
                                            else if (string.IsNullOrEmpty(contact.Record.FamilyName))
                                            {
                                                contact.Record.FamilyName = value;
                                            }

                                            break;

                                        case 36:
                                            // The first key-36 value becomes the work Address, and
                                            // later ones overwrite ExtendedData. Keys 35 and 163
                                            // fill Address only while it is empty, so whichever
                                            // key arrives first wins the Address.
                                            if (string.IsNullOrEmpty(work.Address))
                                            {
                                                work.Address = value;
                                            }
                                            else
                                            {
                                                work.ExtendedData = value;
                                            }

                                            break;

                                        case 35:
                                        case 163:
                                            if (string.IsNullOrEmpty(work.Address))
                                            {
                                                work.Address = value;
                                            }

                                            break;

                                        case 38:
                                        case 166:
                                            // City, province, postal code and country each keep
                                            // the last value seen for their key.
                                            work.City = value;
                                            break;

                                        case 39:
                                        case 167:
                                            work.Province = value;
                                            break;

                                        case 40:
                                            work.PostalCode = value;
                                            break;

                                        case 41:
                                        case 169:
                                            work.Country = value;
                                            break;

                                        case 62:
                                            // Home address keys follow the same
                                            // first-fills-Address, later-goes-to-ExtendedData rule
                                            // as the work keys above.
                                            if (string.IsNullOrEmpty(home.Address))
                                            {
                                                home.Address = value;
                                            }
                                            else
                                            {
                                                home.ExtendedData = value;
                                            }

                                            break;

                                        case 61:
                                            if (string.IsNullOrEmpty(home.Address))
                                            {
                                                home.Address = value;
                                            }

                                            break;

                                        case 69:
                                        case 0xC5:
                                            home.City = value;
                                            break;

                                        case 70:
                                        case 0xC6:
                                            home.Province = value;
                                            break;

                                        case 71:
                                        case 0xC7:
                                            home.PostalCode = value;
                                            break;

                                        case 72:
                                        case 0xC8:
                                            home.Country = value;
                                            break;

                                        case 1:
                                            // Only one email is kept; a later key-1 value replaces
                                            // an earlier one.
                                            email.Value = value;
                                            break;

                                        case 33:
                                        case 161:
                                            // Company, Title and Job share one organization
                                            // record. AddDetail keeps it only when Company is
                                            // non-empty.
                                            organization.Company = value;
                                            break;

                                        case 54:
                                            website.Value = value;
                                            break;

                                        case 55:
                                            organization.Title = value;
                                            break;

                                        case 42:
                                        case 170:
                                            organization.Job = value;
                                            break;

                                        case 6:
                                            // Each phone slot gets a fixed label, copied into
                                            // Name, and Primary set to 1. Repeated keys overwrite
                                            // the slot's value.
                                            phonework.LabelName = "PhoneWork";
                                            phonework.Value = value;
                                            phonework.Name = phonework.LabelName;
                                            phonework.Primary = 1;
                                            break;

                                        case 16:
                                            phonework2.LabelName = "PhoneWork2";
                                            phonework2.Value = value;
                                            phonework2.Name = phonework2.LabelName;
                                            phonework2.Primary = 1;
                                            break;

                                        case 7:
                                            phonehome.LabelName = "PhoneHome";
                                            phonehome.Value = value;
                                            phonehome.Name = phonehome.LabelName;
                                            phonehome.Primary = 1;
                                            break;

                                        case 17:
                                            phonehome2.LabelName = "PhoneHome2";
                                            phonehome2.Value = value;
                                            phonehome2.Name = phonehome2.LabelName;
                                            phonehome2.Primary = 1;
                                            break;

                                        case 8:
                                            mobile.LabelName = "Mobile";
                                            mobile.Value = value;
                                            mobile.Name = mobile.LabelName;
                                            mobile.Primary = 1;
                                            break;

                                        case 19:
                                            mobile2.LabelName = "Mobile2";
                                            mobile2.Value = value;
                                            mobile2.Name = mobile2.LabelName;
                                            mobile2.Primary = 1;
                                            break;

                                        // Keys 9 and 10 are recognised, but their values are
                                        // discarded.
                                        case 9:
                                            break;

                                        case 10:
                                            break;

                                        case 18:
                                            phoneother.LabelName = "PhoneOther";
                                            phoneother.Value = value;
                                            phoneother.Name = phoneother.LabelName;
                                            phoneother.Primary = 1;
                                            break;

                                        case 20:
                                            homefax.LabelName = "Home Fax";
                                            homefax.Value = value;
                                            homefax.Name = homefax.LabelName;
                                            homefax.Primary = 1;
                                            break;

                                        case 3:
                                            workfax.LabelName = "Work Fax";
                                            workfax.Value = value;
                                            workfax.Name = workfax.LabelName;
                                            workfax.Primary = 1;
                                            break;

                                        case 59:
                                        case 0xBB:
                                            {
                                                string[] temps = null;
                                                // A comma-separated value becomes one group per
                                                // part; for example, "Family,Work" adds two groups.
                                                // Parts are not trimmed, so "A, B" yields " B", and
                                                // "A,,B" yields a group with an empty name.
                                                if (value.Contains(","))
                                                {
                                                    temps = value.Split(',');
                                                }
                                                else
                                                {
                                                    temps = new string[] { value };
                                                }

                                                foreach (string temp in temps)
                                                {
                                                    ContactGroupRecord tempGroup = new ContactGroupRecord();
                                                    tempGroup.Name = temp;
                                                    contact.Groups.Add(tempGroup);
                                                }

                                                break;
                                            }

                                        case 82:
                                            {
                                                DateTime temp1;
                                                // Only the exact dd/MM/yyyy form is accepted, with
                                                // the day first. Any other format leaves the date at
                                                // MinValue, so AddDetail drops it.
                                                if (DateTime.TryParseExact(value, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out temp1))
                                                {
                                                    birthday.Value = temp1;
                                                }

                                                break;
                                            }

                                        case 83:
                                            {
                                                DateTime temp1;
                                                if (DateTime.TryParseExact(value, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out temp1))
                                                {
                                                    anniversary.Value = temp1;
                                                }

                                                break;
                                            }

                                        case 77:
                                            // The picture is stored as the raw field bytes, with
                                            // no decoding.
                                            contact.Record.PictureData = bytes;
                                            break;

                                        case 86:
                                        case 0xD6:
                                            // Nicknames accumulate; every key 86 or 0xD6 value
                                            // adds a new entry.
                                            ContactRecord.StringPropertyRecord temp3 = new ContactRecord.StringPropertyRecord();
                                            temp3.Value = value;
                                            nickNames.Add(temp3);
                                            break;
                                    }
                                }
                            }

                            start += itemLength;
                            total += 3 + itemLength;
                            if (total >= contactItemsLength)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                // Runs after both normal and early loop exits. It is skipped in effect when no
                // contact item was found.
                this.AddDetail();

                return start;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Parse BBB Contact error:" + ex.Message);
                // Any exception drops the partly built contact, so Data returns null for this
                // block.
                contact = null;
                return start;
            }
        }

        private void AddDetail()
        {
            if (contact != null)
            {
                // The home address is added before work, and only when one of its fields has text.
                // The parser never sets Street or POBox, so only the other fields can make it
                // count.
                if (!string.IsNullOrEmpty(home.Address) || !string.IsNullOrEmpty(home.City) || !string.IsNullOrEmpty(home.Country) || !string.IsNullOrEmpty(home.Province) || !string.IsNullOrEmpty(home.Street) || !string.IsNullOrEmpty(home.PostalCode) || !string.IsNullOrEmpty(home.POBox) || !string.IsNullOrEmpty(home.ExtendedData))
                {
                    this.address.Add(home);
                }

                if (!string.IsNullOrEmpty(work.Address) || !string.IsNullOrEmpty(work.City) || !string.IsNullOrEmpty(work.Country) || !string.IsNullOrEmpty(work.Province) || !string.IsNullOrEmpty(work.Street) || !string.IsNullOrEmpty(work.PostalCode) || !string.IsNullOrEmpty(work.POBox) || !string.IsNullOrEmpty(work.ExtendedData))
                {
                    this.address.Add(work);
                }

                // The address array is always assigned, even when empty, and so are the email,
                // organization, website, phone, date and nickname arrays below.
                contact.Record.Addresses = address.ToArray();

                if (!string.IsNullOrEmpty(email.Value))
                {
                    this.emails.Add(email);
                }

                contact.Record.Emails = emails.ToArray();

                // A Title or Job without a Company is discarded together with the organization
                // record.
                if (!string.IsNullOrEmpty(organization.Company))
                {
                    this.organizations.Add(organization);
                }

                contact.Record.Organizations = this.organizations.ToArray();

                if (!string.IsNullOrEmpty(website.Value))
                {
                    this.websites.Add(website);
                }

                contact.Record.Websites = websites.ToArray();

                // Phones are always added in this fixed order: home, home2, work, work2, mobile,
                // mobile2, work fax, home fax, other. The order of keys in the data does not
                // matter.
                if (!string.IsNullOrEmpty(phonehome.Value))
                {
                    this.phones.Add(phonehome);
                }

                if (!string.IsNullOrEmpty(phonehome2.Value))
                {
                    this.phones.Add(phonehome2);
                }

                if (!string.IsNullOrEmpty(phonework.Value))
                {
                    this.phones.Add(phonework);
                }

                if (!string.IsNullOrEmpty(phonework2.Value))
                {
                    this.phones.Add(phonework2);
                }

                if (!string.IsNullOrEmpty(mobile.Value))
                {
                    this.phones.Add(mobile);
                }

                if (!string.IsNullOrEmpty(mobile2.Value))
                {
                    this.phones.Add(mobile2);
                }

                if (!string.IsNullOrEmpty(workfax.Value))
                {
                    this.phones.Add(workfax);
                }

                if (!string.IsNullOrEmpty(homefax.Value))
                {
                    this.phones.Add(homefax);
                }

                if (!string.IsNullOrEmpty(phoneother.Value))
                {
                    this.phones.Add(phoneother);
                }

                contact.Record.PhoneNumbers = phones.ToArray();

                // A birthday is kept only if it falls after the start of 1800. An anniversary only
                // has to differ from DateTime.MinValue, its value when parsing failed.
                if (birthday.Value > new DateTime(1800, 1, 1))
                {
                    this.dates.Add(birthday);
                }

                if (anniversary.Value > new DateTime(1, 1, 1))
                {
                    this.dates.Add(anniversary);
                }

                contact.Record.Dates = dates.ToArray();

                this.contact.Record.AccountName = "BlackBerry";
                this.contact.Record.AccountType = "BlackBerry";
                // Creation and modification times come from the clock at parse time, not from the
                // backup data.
                this.contact.Record.CreateTime = DateTime.Now;
                this.contact.Record.ModifiedTime = DateTime.Now;
                this.contact.Record.NickNames = this.nickNames.ToArray();
            }
        }

        internal override T Data
        {
            get
            {
                // The as-cast returns null when T is not compatible with InnerContactRecord, and
                // also when no contact was parsed.
                return this.contact as T;
            }
        }
    }

    /// <summary>
    /// Pairs a ContactRecord with its group list. Both are created on first access, so callers
    /// never see null.
    /// </summary>
    class InnerContactRecord
    {
        private ContactRecord record;
        private List<ContactGroupRecord> groups;

        public InnerContactRecord()
        {
        }

        public ContactRecord Record
        {
            get
            {
                if (this.record == null)
                {
                    // The first access creates the record with empty arrays for IM addresses,
                    // SIPs, notes and nicknames, so those arrays are non-null even when the parser
                    // never sets them.
                    this.record = new ContactRecord()
                    {
                        IMAddresses = new ContactRecord.IMAddressPropertyRecord[0],
                        Sips = new ContactRecord.NormalPropertyRecord[0],
                        Notes = new ContactRecord.StringPropertyRecord[0],
                        NickNames = new ContactRecord.StringPropertyRecord[0]
                    };
                }

                return this.record;
            }
        }

        public List<ContactGroupRecord> Groups
        {
            get
            {
                if (this.groups == null)
                {
                    this.groups = new List<ContactGroupRecord>();
                }

                return this.groups;
            }
        }
    }
}
