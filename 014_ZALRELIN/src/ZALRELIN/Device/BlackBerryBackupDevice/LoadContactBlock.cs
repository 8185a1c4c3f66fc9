/*
 * Turns one contact record from a backup block into an InnerContactRecord. ParseBlock reads its
 * own header instead of the base one and walks the top-level length-key-value fields. It decodes
 * only the fourth field, and only when that field's key is 0x0a, as a run of nested sub-fields;
 * each sub-field lands in the name, the group list or one of the part records held in fields.
 * AddDetail then keeps the part records that received a value and copies them into the contact's
 * arrays. The part records and lists are instance fields, so their contents build up across calls
 * on the same instance.
 */
using ZALRELIN.Device.BlackBerryBackupDevice;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
    internal class LoadContactBlock<T> : BaseLoadBlock<T>
        where T : class
    {
        /// <summary>
        /// Created only when the fourth top-level field has key 0x0a. It stays null otherwise, and
        /// Data then yields null.
        /// </summary>
        private InnerContactRecord contact = null;
        /// <summary>
        /// Collector lists that AddDetail fills from the part records below and turns into the
        /// contact's arrays.
        /// </summary>
        private List<ContactRecord.AddressPropertyRecord> address = new List<ContactRecord.AddressPropertyRecord>();
        private List<ContactRecord.NormalPropertyRecord> emails = new List<ContactRecord.NormalPropertyRecord>();
        private List<ContactRecord.OrganizationPropertyRecord> organizations = new List<ContactRecord.OrganizationPropertyRecord>();
        private List<ContactRecord.NormalPropertyRecord> websites = new List<ContactRecord.NormalPropertyRecord>();
        private List<ContactRecord.NormalPropertyRecord> phones = new List<ContactRecord.NormalPropertyRecord>();
        private List<ContactRecord.DatePropertyRecord> dates = new List<ContactRecord.DatePropertyRecord>();
        private List<ContactRecord.StringPropertyRecord> nickNames = new List<ContactRecord.StringPropertyRecord>();

        /// <summary>
        /// One part record per kind, written by sub-fields and filtered by AddDetail. A repeated
        /// sub-field overwrites the earlier value unless its case keeps the first one.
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
        private ContactRecord.DatePropertyRecord birthday = new ContactRecord.DatePropertyRecord();
        private ContactRecord.DatePropertyRecord anniversary = new ContactRecord.DatePropertyRecord();
        private ContactRecord.StringPropertyRecord nickName = new ContactRecord.StringPropertyRecord();



        public LoadContactBlock(string databaseName)
            : base(databaseName)
        { }

        internal override T Data
        {
            // The as cast yields null whenever T is not InnerContactRecord.
            get { return contact as T; ; }
        }

        public override int ParseBlock(byte[] datas, int start)
        {
            try
            {

                // A negative leading short means six more bytes come before the header. The bounds
                // test after them returns early when 13 or fewer bytes remain, too few for the 11
                // header bytes plus a 3-byte field header.
                short p = BitConverter.ToInt16(datas, start);
                start += 2;
                if (p < 0)
                {
                    start += 6;
                    if (start + 13 >= datas.Length)
                    {
                        return start;
                    }
                }
                // totalLeng bounds the field walk below. The three values after it are read only
                // to move start past them.
                int totalLeng = BitConverter.ToInt32(datas, start);
                start += 4;
                byte unknow1 = datas[start];
                start++;
                short unknow2 = BitConverter.ToInt16(datas, start);
                start += 2;
                int unknow3 = BitConverter.ToInt32(datas, start);
                start += 4;

                short leng = 0;
                // Bytes used so far, compared with totalLeng. Because it starts at 7 and grows
                // with every field, the loop leaves through one of its breaks.
                int lengths = 7; //长度+内容
                int i = 0;
                while (lengths > 0)
                {
                    // Numbers the top-level fields from 1 so the fourth one can be picked out.
                    i++;
                    leng = BitConverter.ToInt16(datas, start);
                    start += 2;
                    byte key = datas[start];
                    start++;

                    // A value that would run past the end of datas stops the walk; AddDetail still
                    // runs on what was gathered.
                    if (start + leng <= datas.Length)
                    {
                        if (leng > 0)
                        {
                            // Only the fourth top-level field with key 0x0a holds the contact's
                            // sub-fields; every other field is skipped whole.
                            if (i == 4 && key == 0x0a)
                            {
                                int len = 0;
                                int tst = start;
                                contact = new InnerContactRecord();
                                // Sub-fields use the same 2-byte length plus 1-byte key layout,
                                // and len adds 3 + subLeng for each. Example: sub-fields of 5 and
                                // 10 bytes give len 8 and then 21, so a leng of 21 ends the inner
                                // loop.
                                while (len < leng)
                                {
                                    int subLeng = BitConverter.ToInt16(datas, tst);
                                    tst += 2;
                                    byte subKey = datas[tst];
                                    tst++;
                                    len += subLeng + 3;
                                    string content = string.Empty;
                                    byte[] subContentDatas = new byte[subLeng];
                                    Array.Copy(datas, tst, subContentDatas, 0, subLeng);
                                    // Default decoding turns each byte into the char with the same
                                    // code, so multi-byte text comes out as separate chars. The
                                    // keys listed below are decoded again properly.
                                    for (int tempK = 0; tempK < subContentDatas.Length; tempK++)
                                    {
                                        content += (char)subContentDatas[tempK];
                                    }

                                    // For these keys the first value byte picks the encoding of
                                    // the rest: 0x01 means big-endian UTF-16 and anything else
                                    // means UTF-8. For example, bytes 01 00 41 00 42 decode to AB.
                                    // These keys need at least one value byte because
                                    // subContentDatas[0] is read; otherwise the catch below drops
                                    // the contact.
                                    if (subKey == 0xa0 || subKey == 0xa1 || subKey == 0xc5 || subKey == 0xa3 || subKey == 0xa6 || subKey == 0xa7 ||
                                        subKey == 0xa9 || subKey == 0xaa || subKey == 0xc6 || subKey == 0xc7 || subKey == 0xc8 || subKey == 0xbb ||
                                        subKey == 0xd6 || subKey == 0xbd || subKey == 0xbe || subKey == 0xa4 || subKey == 0xb7)
                                    {
                                        if (subContentDatas[0] == 0x01)
                                        {
                                            content = Encoding.BigEndianUnicode.GetString(datas, tst + 1, subLeng - 1);
                                        }
                                        else
                                        {
                                            content = Encoding.UTF8.GetString(datas, tst + 1, subLeng - 1);    
                                        }
                                    }
                                    // NUL padding is stripped from both ends before the value is
                                    // stored.
                                    content = content.Trim('\0');
                                    tst += subLeng;

                                    switch (subKey)
                                    {
                                        case 0x20:
                                        case 0xa0:
                                            // The first name sub-field becomes GivenName and the
                                            // second becomes FamilyName. A GivenName holding a
                                            // lone NUL counts as empty, and any further name
                                            // sub-fields are dropped.
                                            if (string.IsNullOrEmpty(contact.Record.GivenName) || contact.Record.GivenName == "\0")
                                            {
                                                contact.Record.GivenName = content;
                                            }
                                            else if (string.IsNullOrEmpty(contact.Record.FamilyName))
                                            {
                                                contact.Record.FamilyName = content;
                                            }
                                            break;
                                        case 0x3d:
                                        case 0xbd:
                                            // Keeps only the first home address line.
                                            if (string.IsNullOrEmpty(home.Address))
                                            {
                                                home.Address = content;
                                            }
                                            break;
                                        case 0x3e:
                                        case 0xbe:
                                            // Fills Address while it is still empty; otherwise the
                                            // value goes to ExtendedData, replacing any earlier
                                            // one.
                                            if (string.IsNullOrEmpty(home.Address))
                                            {
                                                home.Address = content;
                                            }
                                            else
                                            {
                                                home.ExtendedData = content;
                                            }
                                            break;
                                        case 0x45:
                                        case 0xc5:
                                            home.City = content;
                                            break;
                                        case 0x46:
                                        case 0xc6:
                                            home.Province = content;
                                            break;
                                        case 0x47:
                                        case 0xc7:
                                            home.PostalCode = content;
                                            break;
                                        case 0x48:
                                        case 0xc8:
                                            home.Country = content;
                                            break;
                                        case 0x4d:
                                            // Stores the raw value bytes as they are; the decoded
                                            // content is not used for the picture.
                                            contact.Record.PictureData = subContentDatas;
                                            break;

                                        #region work
                                        case 0x23:
                                        case 0xa3:
                                            if (string.IsNullOrEmpty(work.Address))
                                            {
                                                work.Address = content;
                                            }
                                            break;
                                        case 0x24:
                                        case 0xa4:
                                            if (string.IsNullOrEmpty(work.Address))
                                            {
                                                work.Address = content;
                                            }
                                            else
                                            {
                                                work.ExtendedData = content;
                                            }
                                            break;
                                        case 0x26:
                                        case 0xa6:
                                            work.City = content;
                                            break;
                                        case 0x27:
                                        case 0xa7:
                                            work.Province = content;
                                            break;
                                        case 0x28:
                                            // Work postal code has no 0xa8 case here, so a
                                            // sub-field keyed 0xa8 is read past unused.
                                            work.PostalCode = content;
                                            break;
                                        case 0x29:
                                        case 0xa9:
                                            work.Country = content;
                                            break;
                                        #endregion

                                        #region email
                                        case 0x01:
                                            // Only one email is kept, and a later email sub-field
                                            // overwrites it.
                                            email.Value = content;
                                            break;
                                        #endregion

                                        #region organization
                                        case 0x21:
                                        case 0xa1:
                                            organization.Company = content;
                                            break;
                                        case 0x2a:
                                        case 0xaa:
                                            organization.Job = content;
                                            break;
                                        #endregion

                                        #region web
                                        case 0x36:
                                            website.Value = content;
                                            break;
                                        case 0x37:
                                        case 0xb7:
                                            // Fills the organization's Title, which is kept only
                                            // when Company is also set, as AddDetail checks.
                                            organization.Title = content;
                                            break;
                                        #endregion

                                        
                                        #region group
                                        case 0x3b:
                                        case 0xbb:
                                            {
                                                string[] groupNames = null;
                                                // Splits on commas without trimming, so "Family,
                                                // Work" gives "Family" and " Work". Each piece, even
                                                // an empty one, becomes its own group.
                                                if (content.Contains(","))
                                                {
                                                    groupNames = content.Split(',');
                                                }
                                                else
                                                {
                                                    groupNames = new string[] { content };
                                                }
                                                foreach (string groupName in groupNames)
                                                {
                                                    ContactGroupRecord g = new ContactGroupRecord();
                                                    g.Name = groupName;
                                                    contact.Groups.Add(g);
                                                }
                                            }
                                            break;
                                        #endregion

                                        #region phone
                                        case 0x06:
                                            // Each phone key fills a fixed slot with its label
                                            // copied into Name and Primary set to 1; a repeated
                                            // key overwrites its slot.
                                            phonework.LabelName = "PhoneWork";
                                            phonework.Value = content;
                                            phonework.Name = phonework.LabelName;
                                            phonework.Primary = 1;
                                            break;
                                        case 0x10:
                                            phonework2.LabelName = "PhoneWork2";
                                            phonework2.Value = content;
                                            phonework2.Name = phonework2.LabelName;
                                            phonework2.Primary = 1;
                                            break;
                                        case 0x07:
                                            phonehome.LabelName = "PhoneHome";
                                            phonehome.Value = content;
                                            phonehome.Name = phonehome.LabelName;
                                            phonehome.Primary = 1;
                                            break;
                                        case 0x11:
                                            phonehome2.LabelName = "PhoneHome2";
                                            phonehome2.Value = content;
                                            phonehome2.Name = phonehome2.LabelName;
                                            phonehome2.Primary = 1;
                                            break;
                                        case 0x08:
                                            mobile.LabelName = "Mobile";
                                            mobile.Value = content;
                                            mobile.Name = mobile.LabelName;
                                            mobile.Primary = 1;
                                            break;
                                        case 0x13:
                                            mobile2.LabelName = "Mobile2";
                                            mobile2.Value = content;
                                            mobile2.Name = mobile2.LabelName;
                                            mobile2.Primary = 1;
                                            break;
                                        // Keys with empty bodies are read past without storing
                                        // anything, the same as any key not listed.
                                        case 0x09:
                                            break;
                                        case 0x0a:
                                            break;
                                        case 0x12:
                                            phoneother.LabelName = "PhoneOther";
                                            phoneother.Value = content;
                                            phoneother.Name = phoneother.LabelName;
                                            phoneother.Primary = 1;
                                            break;
                                        case 0x14:
                                            homefax.LabelName = "Home Fax";
                                            homefax.Value = content;
                                            homefax.Name = homefax.LabelName;
                                            homefax.Primary = 1;
                                            break;
                                        case 0x03:
                                            workfax.LabelName = "Work Fax";
                                            workfax.Value = content;
                                            workfax.Name = workfax.LabelName;
                                            workfax.Primary = 1;
                                            break;
                                        #endregion

                                        #region area
                                        case 0x41:
                                            break;
                                        case 0x42:
                                        case 0xc2:
                                            break;

                                        case 0x43:
                                        case 0xc3:
                                            break;
                                        case 0x44:
                                        case 0xc4:
                                            break;
                                        #endregion

                                        #region date
                                        case 0x52:
                                            DateTime birth;
                                            // The text must match day/month/year exactly, with
                                            // two-digit day and month and a four-digit year.
                                            // Anything else leaves the default DateTime, which
                                            // AddDetail filters out.
                                            if (DateTime.TryParseExact(content, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out birth))
                                            {
                                                birthday.Value = birth;
                                            }
                                            break;
                                        case 0x53:
                                            DateTime anni;
                                            if (DateTime.TryParseExact(content, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out anni))
                                            {
                                                anniversary.Value = anni;
                                            }
                                            break;
                                        #endregion
                                        case 0x40:
                                        case 0xc0:
                                            break;
                                        #region nick
                                        case 0x56:
                                        case 0xd6:
                                            if (string.IsNullOrEmpty(nickName.Value))
                                            {
                                                nickName.Value = content;
                                            }
                                            break;
                                        #endregion
                                    }
                                }
                            }

                            // Every field that passes the length checks, decoded or not, moves
                            // start past its value and adds header plus value to lengths. Example:
                            // totalLeng 60 with fields of 20 and 30 bytes gives lengths 30 and
                            // then 63, which ends the walk.
                            start += leng;
                            lengths += 3 + leng;
                            if (lengths >= totalLeng)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // A field of length 0 or less ends the walk right after its header.
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // Runs after every normal exit of the loop and does nothing when no contact was
                // created.
                AddDetail();

                return start;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Parse BBB Contact error:" + ex.Message);
                // A failed parse discards the contact so Data yields null; the position reached is
                // still returned.
                contact = null;
                return start;
            }

        }

        /// <summary>
        /// Copies the part records that received data into the contact's arrays and sets the fixed
        /// account values, so sub-field parsing has to come first.
        /// </summary>
        private void AddDetail()
        {
            if (contact != null)
            {

                #region Address
                // An address is kept when any of its eight text parts is set, and home is added
                // before work.
                if (!string.IsNullOrEmpty(home.Address) || !string.IsNullOrEmpty(home.City) ||
                     !string.IsNullOrEmpty(home.Country) || !string.IsNullOrEmpty(home.Province) ||
                     !string.IsNullOrEmpty(home.Street) || !string.IsNullOrEmpty(home.PostalCode) ||
                     !string.IsNullOrEmpty(home.POBox) || !string.IsNullOrEmpty(home.ExtendedData))
                {
                    address.Add(home);
                }

                if (!string.IsNullOrEmpty(work.Address) || !string.IsNullOrEmpty(work.City) ||
                     !string.IsNullOrEmpty(work.Country) || !string.IsNullOrEmpty(work.Province) ||
                     !string.IsNullOrEmpty(work.Street) || !string.IsNullOrEmpty(work.PostalCode) ||
                     !string.IsNullOrEmpty(work.POBox) || !string.IsNullOrEmpty(work.ExtendedData))
                {
                    address.Add(work);
                }

                contact.Record.Addresses = address.ToArray();
                #endregion

                #region Emails

                if (!string.IsNullOrEmpty(email.Value))
                {
                    emails.Add(email);
                }
                contact.Record.Emails = emails.ToArray();
                #endregion

                #region Organize
                // The organization counts only when Company is set, so a job or title on its own
                // is dropped.
                if (!string.IsNullOrEmpty(organization.Company))
                {
                    organizations.Add(organization);
                }
                contact.Record.Organizations = organizations.ToArray();
                #endregion

                #region Website
                if (!string.IsNullOrEmpty(website.Value))
                {
                    websites.Add(website);
                }
                contact.Record.Websites = websites.ToArray();
                #endregion

                #region Phone
                // Phones are added in a fixed order: home, home 2, work, work 2, mobile, mobile 2,
                // work fax, home fax, other.
                if (!string.IsNullOrEmpty(phonehome.Value))
                {
                    phones.Add(phonehome);
                }
                if (!string.IsNullOrEmpty(phonehome2.Value))
                {
                    phones.Add(phonehome2);
                }
                if (!string.IsNullOrEmpty(phonework.Value))
                {
                    phones.Add(phonework);
                }
                if (!string.IsNullOrEmpty(phonework2.Value))
                {
                    phones.Add(phonework2);
                }
                if (!string.IsNullOrEmpty(mobile.Value))
                {
                    phones.Add(mobile);
                }
                if (!string.IsNullOrEmpty(mobile2.Value))
                {
                    phones.Add(mobile2);
                }
                if (!string.IsNullOrEmpty(workfax.Value))
                {
                    phones.Add(workfax);
                }
                if (!string.IsNullOrEmpty(homefax.Value))
                {
                    phones.Add(homefax);
                }
                if (!string.IsNullOrEmpty(phoneother.Value))
                {
                    phones.Add(phoneother);
                }

                contact.Record.PhoneNumbers = phones.ToArray();
                #endregion

                #region Date
                // A birthday not after the 1800 cutoff is dropped. The anniversary only has to be
                // later than DateTime.MinValue, the value it keeps when no date parsed.
                if (birthday.Value > new DateTime(1800, 1, 1))
                {
                    dates.Add(birthday);
                }
                if (anniversary.Value > new DateTime(1, 1, 1))
                {
                    dates.Add(anniversary);
                }
                contact.Record.Dates = dates.ToArray();
                #endregion

                #region NickName
                if (!string.IsNullOrEmpty(nickName.Value))
                {
                    nickNames.Add(nickName);
                }
                contact.Record.NickNames = nickNames.ToArray();
                #endregion
                
                // The account fields are constants, and both timestamps take the local time of
                // parsing rather than a value from the backup.
                contact.Record.AccountName = "BlackBerry";
                contact.Record.AccountType = "BlackBerry";
                contact.Record.CreateTime = DateTime.Now;
                contact.Record.ModifiedTime = DateTime.Now;
            }
        }
    }

    /// <summary>
    /// Pairs a ContactRecord with the contact's group list; both are created on first access.
    /// </summary>
    internal class InnerContactRecord
    {
        private ContactRecord record;
        private List<ContactGroupRecord> groups;
        private List<ContactPropertyLabelRecord> labels;       


        public InnerContactRecord()
        {
        }

        public ContactRecord Record
        {
            get
            {
                // A new record starts with empty IM, SIP, note and nickname arrays, so those are
                // never null even when the block supplies none. AddDetail later replaces
                // NickNames.
                if (record == null)
                {
                    record = new ContactRecord();
                    record.IMAddresses = new ContactRecord.IMAddressPropertyRecord[0];
                    record.Sips = new ContactRecord.NormalPropertyRecord[0];
                    record.Notes = new ContactRecord.StringPropertyRecord[0];
                    record.NickNames = new ContactRecord.StringPropertyRecord[0];
                }
                return record;
            }
        }

        public List<ContactGroupRecord> Groups
        {
            get
            {
                // Created on first use so groups can be added without a null check.
                if (groups == null)
                {
                    groups = new List<ContactGroupRecord>();
                }
                return groups;
            }
        }
    }
}
