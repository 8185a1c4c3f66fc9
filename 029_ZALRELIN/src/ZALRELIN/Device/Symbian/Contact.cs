/*
 * Wraps one contact exchanged with a native contact API and converts it in both directions. The
 * native-data constructor walks four arrays of CA_DATA_ITEM records and routes each record by its
 * type and subtype into scalar fields or into typed property lists. GetCADataContact does the
 * reverse: it gathers those values back into four unmanaged arrays of CA_DATA_ITEM and returns a
 * CA_DATA_CONTACT that points at them. Every property list reports additions, removals and edits
 * to SubItemChanged, which marks an existing contact as modified. GetSaveTask turns the contact's
 * state into an add, update or delete action. OnSaveContact runs that action through the owner's
 * ContactSDK and then accepts or rejects the pending changes on every list and on the contact.
 */
namespace ZALRELIN.Device.Symbian
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using ZALRELIN.ThirdParty.Nokia;
    using WUL.Localization;
    using ZALRELIN.Device;

    /// <summary>
    /// Scalar values such as names, picture and ids live in a ContactRecord. Multi-valued parts
    /// live in eleven property lists created by InitAllList, and each list reports changes back to
    /// this contact.
    /// </summary>
    internal class Contact : DataItem<Contact.ContactRecord>, IContact, IPIMItem, IDataItem, IIntIdKeyDataItem, IAccount, IMobileItemSync
    {
        private GroupPropertyList groups;
        private NormalPropertyList emails;
        private NormalPropertyList numbers;
        private IMPropertyList ims;
        private NormalPropertyList sip;
        private AddressPropertyList addresses;
        private OrganizationPropertyList organizations;
        private DatePropertyList dates;
        private NormalPropertyList websites;
        private StringPropertyList nicknames;
        private StringPropertyList notes;
        /// <summary>
        /// These five strings are filled only while the native-data constructor parses PI fields.
        /// The constructor folds them into one OrganizationProperty. When writing back, the values
        /// come from Organizations, so changing these fields later has no effect.
        /// </summary>
        private string company;
        private string department;
        private string title;
        private string jobTitle;
        private string companyNamePronunciation;
        /// <summary>
        /// Field id of the picture item read from the device. It is reused as the field id when the
        /// picture is written back, and it stays 0 for a contact built with the other constructor.
        /// </summary>
        private int pictureDataFieldId;
        /// <summary>
        /// The manager this contact belongs to. It supplies the SDK used for saving, is told to
        /// reload after an add, and is reached by GroupProperty.Name to look up group names.
        /// </summary>
        private ContactManager owner;

        /// <summary>
        /// Builds a contact from native data. It copies the ids, creates the empty lists, parses
        /// the four field arrays, folds the organization strings, and finally accepts all list
        /// changes so the parsed content becomes the starting state.
        /// </summary>
        public Contact(ContactManager owner, CA_DATA_CONTACT dataContact, CA_ITEM_ID caId)
        {
            this.owner = owner;

            // ItemId and Id both read and write Record.id, so this also sets Id.
            this.ItemId = caId.iTemporaryID;
            this.ItemUID = new byte[caId.iUidLen];
            // Copies exactly iUidLen bytes from the native UID buffer. A zero length gives an
            // empty array.
            Marshal.Copy(caId.pbUid, this.ItemUID, 0, caId.iUidLen);

            // The lists must exist before parsing, because the Item2SymbianContact methods add
            // into them.
            InitAllList();

            int i = 0;
            unsafe
            {
                // Each pointer is treated as a contiguous array of CA_DATA_ITEM structures, and
                // the matching byte count bounds the walk. A count of 0 reads nothing, whatever
                // the pointer holds.
                CA_DATA_ITEM* pItem = (CA_DATA_ITEM*)dataContact.pPIFields;
                for (i = 0; i < dataContact.bPICount; i++)
                {
                    // Dispatch uses each item's own iFieldType, not the array it came from. An
                    // item of number type found in the PI array still ends up in PhoneNumbers.
                    PIMItems2SymbianContact(*pItem);
                    pItem++;
                }
                pItem = (CA_DATA_ITEM*)dataContact.pNumberFields;
                for (i = 0; i < dataContact.bNumberCount; i++)
                {
                    PIMItems2SymbianContact(*pItem);
                    pItem++;
                }
                pItem = (CA_DATA_ITEM*)dataContact.pAddressFields;
                for (i = 0; i < dataContact.bAddressCount; i++)
                {
                    PIMItems2SymbianContact(*pItem);
                    pItem++;
                }
                pItem = (CA_DATA_ITEM*)dataContact.pGeneralFields;
                for (i = 0; i < dataContact.bGeneralCount; i++)
                {
                    PIMItems2SymbianContact(*pItem);
                    pItem++;
                }
            }

            // An organization is created only if at least one of the five strings is non-empty.
            // For example, a contact whose only such field is a department still gets one "Work"
            // organization whose company and title are null.
            if (!string.IsNullOrEmpty(this.company) || !string.IsNullOrEmpty(this.title) ||
                !string.IsNullOrEmpty(this.companyNamePronunciation) ||
                !string.IsNullOrEmpty(this.jobTitle) || !string.IsNullOrEmpty(this.department))
            {
                // The organization's name is the localized "Work" label, and company and title go
                // straight into its record.
                OrganizationProperty organization = new OrganizationProperty(ML.GetText("INF_Work", "Work"), this.company, this.title);
                organization.CompanyPronunciation = this.companyNamePronunciation;
                organization.Job = this.jobTitle;
                organization.Department = this.department;

                this.Organizations.Add(organization);
            }

            // All eleven lists are accepted after parsing, so items added while reading the device
            // are not treated as pending changes by a later save.
            this.groups.AcceptChanges();
            this.emails.AcceptChanges();
            this.numbers.AcceptChanges();
            this.ims.AcceptChanges();
            this.sip.AcceptChanges();
            this.addresses.AcceptChanges();
            this.organizations.AcceptChanges();
            this.dates.AcceptChanges();
            this.websites.AcceptChanges();
            this.nicknames.AcceptChanges();
            this.notes.AcceptChanges();
        }

        /// <summary>
        /// Creates an empty contact for adding to the device. It sets CreateTime and has no
        /// ItemUID. Clone also starts from this constructor.
        /// </summary>
        internal Contact(ContactManager owner)
        {
            this.owner = owner;
            this.CreateTime = DateTime.Now;
            InitAllList();
        }

        /// <summary>
        /// Routes one native item by its field type. Group items and any unlisted type are ignored,
        /// so group membership is never read from native data here.
        /// </summary>
        private void PIMItems2SymbianContact(CA_DATA_ITEM pimData)
        {
            switch ((CaDataTypes)pimData.iFieldType)
            {
                case CaDataTypes.PI_DATA_TYPE:
                    this.PIItem2SymbianContact(pimData);
                    break;

                case CaDataTypes.NUMBER_DATA_TYPE:
                    this.NumberItem2SymbianContact(pimData);
                    break;

                case CaDataTypes.ADDRESS_DATA_TYPE:
                    this.AddressItem2SymbianContact(pimData);
                    break;

                case CaDataTypes.GENERAL_DATA_TYPE:
                    this.GeneralItem2SymbianContact(pimData);
                    break;

                case CaDataTypes.GROUP_DATA_TYPE:
                    break;
            }
        }

        /// <summary>
        /// Maps a PI subtype to a scalar field or list. Subtypes not listed here are dropped
        /// silently.
        /// </summary>
        private void PIItem2SymbianContact(CA_DATA_ITEM pimData)
        {
            switch ((CaDataPISubTypes)pimData.iFieldSubType)
            {
                case CaDataPISubTypes.PI_GIVEN_NAME:
                    this.GivenName = PCSuitFormat.GetStringFromPIMData(pimData);
                    break;

                case CaDataPISubTypes.PI_MIDDLE_NAME:
                    this.MiddleName = PCSuitFormat.GetStringFromPIMData(pimData);
                    break;

                case CaDataPISubTypes.PI_FAMILY_NAME:
                    this.FamilyName = PCSuitFormat.GetStringFromPIMData(pimData);
                    break;

                case CaDataPISubTypes.PI_TITLE:
                    this.title = PCSuitFormat.GetStringFromPIMData(pimData);
                    break;

                case CaDataPISubTypes.PI_SUFFIX:
                    this.Suffix = PCSuitFormat.GetStringFromPIMData(pimData);
                    break;

                case CaDataPISubTypes.PI_COMPANY_NAME:
                    this.company = PCSuitFormat.GetStringFromPIMData(pimData);
                    break;

                case CaDataPISubTypes.PI_JOB_TITLE:
                    this.jobTitle = PCSuitFormat.GetStringFromPIMData(pimData);
                    break;

                case CaDataPISubTypes.PI_PICTURE:
                    // The picture bytes are copied into a managed array of iDataLen bytes. The
                    // field id is kept so the same id is written back later.
                    CA_DATA_PICTURE picture  = PCSuitFormat.GetPictureFromPIMData(pimData);
                    this.PictureData = new byte[picture.iDataLen];
                    Marshal.Copy(picture.pbData, this.PictureData, 0, picture.iDataLen);
                    this.pictureDataFieldId = pimData.iFieldId;
                    break;

                case CaDataPISubTypes.NICK_NAME:
                    // Every nickname item is appended, but GetPIFieldsCountAndBuffer writes only
                    // the first one back.
                    StringProperty nick = new StringProperty(pimData);
                    this.NickNames.Add(nick);
                    break;

                case CaDataPISubTypes.PI_FORMAL_NAME:
                    this.FormalName = PCSuitFormat.GetStringFromPIMData(pimData);
                    break;

                case CaDataPISubTypes.PI_COMPANY_NAME_PREON:
                    this.companyNamePronunciation = PCSuitFormat.GetStringFromPIMData(pimData);
                    break;
                case CaDataPISubTypes.PI_NAME_PRONUNCIATION_GIVEN:
                    this.GivenPronunciation = PCSuitFormat.GetStringFromPIMData(pimData);
                    break;
                case CaDataPISubTypes.PI_NAME_PRONUNCIATION_FAMILY:
                    this.FamilyPronunciation = PCSuitFormat.GetStringFromPIMData(pimData);
                    break;
                case CaDataPISubTypes.PI_DEPARTMENT_NAME:
                    this.department = PCSuitFormat.GetStringFromPIMData(pimData);
                    break;
                // Birthday and anniversary both go to Dates. DateProperty stores the subtype
                // number as its Name, and ToPIMData parses that Name back into the subtype when
                // writing.
                case CaDataPISubTypes.PI_BIRTHDAY:
                case CaDataPISubTypes.PI_ANNIVERSARY:
                    DateProperty date = new DateProperty(pimData);
                    this.Dates.Add(date);
                    break;
            }
        }

        /// <summary>
        /// Every number item becomes a phone number, whatever its subtype. NormalProperty keeps
        /// that subtype as a string in Name for the write back.
        /// </summary>
        private void NumberItem2SymbianContact(CA_DATA_ITEM pimData)
        {
            NormalProperty property = new NormalProperty(pimData);
            this.PhoneNumbers.Add(property);
        }

        /// <summary>
        /// Sorts address-type items into postal addresses, emails, websites or SIP addresses by
        /// subtype. Any other subtype is dropped.
        /// </summary>
        private void AddressItem2SymbianContact(CA_DATA_ITEM pimData)
        {
            switch ((CaDataAddressSubTypes)pimData.iFieldSubType)
            {
                case CaDataAddressSubTypes.POSTAL_ADDRESS_HOME:
                case CaDataAddressSubTypes.POSTAL_ADDRESS_WORK:
                case CaDataAddressSubTypes.POSTAL_ADDRESS_OTHER:
                    AddressProperty address = new AddressProperty(pimData);
                    this.Addresses.Add(address);
                    break;

                case CaDataAddressSubTypes.EMAIL_ADDRESS_HOME:
                case CaDataAddressSubTypes.EMAIL_ADDRESS_WORK:
                case CaDataAddressSubTypes.EMAIL_ADDRESS_OTHER:
                    NormalProperty email = new NormalProperty(pimData);
                    this.Emails.Add(email);
                    break;

                case CaDataAddressSubTypes.WEB_ADDRESS_HOME:
                case CaDataAddressSubTypes.WEB_ADDRESS_WORK:
                case CaDataAddressSubTypes.WEB_ADDRESS_OTHER:
                    NormalProperty web = new NormalProperty(pimData);
                    this.Websites.Add(web);
                    break;
                case CaDataAddressSubTypes.SIP_ADDRESS_HOME:
                case CaDataAddressSubTypes.SIP_ADDRESS_WORK:
                case CaDataAddressSubTypes.SIP_ADDRESS:
                    NormalProperty sipaddress = new NormalProperty(pimData);
                    this.Sips.Add(sipaddress);
                    break;
            }
        }

        /// <summary>
        /// Only the GENERAL subtype is kept, and it becomes a note. StringProperty does not store
        /// the subtype.
        /// </summary>
        private void GeneralItem2SymbianContact(CA_DATA_ITEM pimData)
        {
            switch ((CaDataGeneralSubTypes)pimData.iFieldSubType)
            {
                case CaDataGeneralSubTypes.GENERAL:
                    StringProperty note = new StringProperty(pimData);
                    this.Notes.Add(note);
                    break;
            }
        }

        /// <summary>
        /// Builds a new native structure on each call. Every call allocates fresh unmanaged memory
        /// for the arrays, strings and payloads it points at.
        /// </summary>
        public CA_DATA_CONTACT GetCADataContact()
        {
            return this.SymbianContact2CADataContact(this);
        }

        private CA_DATA_CONTACT SymbianContact2CADataContact(Contact symbianContact)
        {
            CA_DATA_CONTACT caContact = new CA_DATA_CONTACT();
            // iSize is set to the marshalled size of the structure itself.
            caContact.iSize = Marshal.SizeOf(caContact);

            // Each helper fills one count and one pointer of the structure by ref. An empty group
            // yields count 0 and IntPtr.Zero.
            this.GetPIFieldsCountAndBuffer(ref caContact.bPICount, ref caContact.pPIFields);
            this.GetNumberFieldsCountAndBuffer(ref caContact.bNumberCount, ref caContact.pNumberFields);
            this.GetAddressFieldsCountAndBuffer(ref caContact.bAddressCount, ref caContact.pAddressFields);
            this.GetGeneralFieldsCountAndBuffer(ref caContact.bGeneralCount, ref caContact.pGeneralFields);

            return caContact;
        }

        /// <summary>
        /// Collects all single-valued PI data into one array. Names and organization fields are
        /// written as strings with field id 0, dates and the picture carry their stored field ids,
        /// and the array is copied to unmanaged memory.
        /// </summary>
        private void GetPIFieldsCountAndBuffer(ref byte count, ref IntPtr bufDataItem)
        {
            // Placeholder used when no organization exists. Its empty strings are skipped by
            // String2DataItem, so no organization fields are written.
            OrganizationProperty organization = new OrganizationProperty(string.Empty, string.Empty, string.Empty);
            // Only use the first organization
            foreach (OrganizationProperty org in this.Organizations)
            {
                // Items whose ItemExists is false are skipped. With organizations [deleted A,
                // existing B], B is the one written.
                if (org.ItemExists)
                {
                    organization = org;
                    break;
                }
            }

            List<CA_DATA_ITEM> items = new List<CA_DATA_ITEM>();
            // Each call adds one item only when the value is non-empty, so the item count varies
            // with how many fields are set. Each field uses its own fixed subtype number.
            this.String2DataItem(items, 1, 2, this.GivenName);
            this.String2DataItem(items, 1, 3, this.MiddleName);
            this.String2DataItem(items, 1, 4, this.FamilyName);
            this.String2DataItem(items, 1, 5, organization.Title);
            this.String2DataItem(items, 1, 6, this.Suffix);
            this.String2DataItem(items, 1, 7, organization.Company);
            this.String2DataItem(items, 1, 8, organization.Job);
            // Only the first nickname is written, and only if its value is non-empty. Later
            // nicknames are not sent.
            if ((this.NickNames.Count > 0) && !string.IsNullOrEmpty(this.NickNames[0].Value))
            {
                this.String2DataItem(items, 1, 11, this.NickNames[0].Value);
            }
            this.String2DataItem(items, 1, 12, this.FormalName);
            this.String2DataItem(items, 1, 13, this.GivenPronunciation);
            this.String2DataItem(items, 1, 14, this.FamilyPronunciation);
            this.String2DataItem(items, 1, 15, organization.CompanyPronunciation);
            this.String2DataItem(items, 1, 20, organization.Department);
            // Dates are written from the list with their own field ids. ToPIMData returns false
            // for removed dates or DateTime.MinValue values, and those are left out.
            foreach (DateProperty date in this.dates)
            {
                CA_DATA_ITEM item;
                if (date.ToPIMData(out item))
                {
                    items.Add(item);
                }
            }
            if ((this.PictureData != null) && (this.PictureData.Length > 0))
            {
                // The picture is marshalled in two steps. The bytes are copied into one CoTaskMem
                // block, then the CA_DATA_PICTURE that points at them is copied into a second
                // block, and the item's payload points at that second block.
                byte[] pictureData = this.PictureData;
                CA_DATA_PICTURE picture = new CA_DATA_PICTURE();
                picture.iSize = Marshal.SizeOf(picture);
                picture.pstrFileName = null;
                picture.iDataLen = pictureData.Length;
                picture.pbData = Marshal.AllocCoTaskMem(pictureData.Length);
                Marshal.Copy(pictureData, 0, picture.pbData, pictureData.Length);

                IntPtr pbDataPicture = Marshal.AllocCoTaskMem(picture.iSize);
                Marshal.StructureToPtr(picture, pbDataPicture, false);

                CA_DATA_ITEM pictureDataItem = new CA_DATA_ITEM();

                // Reuses the field id remembered when the picture was read, which is 0 for a
                // picture that never came from the device.
                InitDataItem(ref pictureDataItem, this.pictureDataFieldId, 1, 10, pbDataPicture);
                items.Add(pictureDataItem);
            }
            // The native count is a byte, so the cast keeps only the low eight bits of
            // items.Count. For example, 256 items give 0.
            count = (byte)items.Count;
            this.GetCADataPtr(items.ToArray(), out bufDataItem);
        }

        /// <summary>
        /// Writes every existing phone number. Each number's subtype comes from its Name, with 0x20
        /// used when the Name is not an integer.
        /// </summary>
        private void GetNumberFieldsCountAndBuffer(ref byte count, ref IntPtr bufDataItem)
        {
            List<CA_DATA_ITEM> numberItems = new List<CA_DATA_ITEM>();
            foreach (NormalProperty number in this.numbers)
            {
                if (number.ItemExists)
                {
                    this.String2DataItem(numberItems, 2, 0x20, number);
                }
            }
            count = (byte)numberItems.Count;

            this.GetCADataPtr(numberItems.ToArray(), out bufDataItem);
        }

        /// <summary>
        /// The address array holds four kinds of item in a fixed order: postal addresses, then
        /// emails, websites and SIP addresses. Each kind has its own default subtype.
        /// </summary>
        private void GetAddressFieldsCountAndBuffer(ref byte count, ref IntPtr bufDataItem)
        {
            List<CA_DATA_ITEM> addressItems = new List<CA_DATA_ITEM>();

            // Postal addresses go through AddressProperty2DataItem, which skips any address with
            // an empty Name.
            foreach (AddressProperty address in this.addresses)
            {
                if (address.ItemExists)
                {
                    this.AddressProperty2DataItem(addressItems, address);
                }
            }

            foreach (NormalProperty email in this.emails)
            {
                if (email.ItemExists)
                {
                    this.String2DataItem(addressItems, 3, 0x103, email);
                }
            }

            foreach (NormalProperty web in this.websites)
            {
                if (web.ItemExists)
                {
                    this.String2DataItem(addressItems, 3, 0x110, web);
                }
            }

            foreach (NormalProperty sipaddress in this.sip)
            {
                if (sipaddress.ItemExists)
                {
                    this.String2DataItem(addressItems, 3, 0x120, sipaddress);
                }
            }

            count = (byte)addressItems.Count;

            this.GetCADataPtr(addressItems.ToArray(), out bufDataItem);
        }

        /// <summary>
        /// Writes existing notes. This uses the plain string overload, so each note goes out with
        /// field id 0 and subtype 0x200 rather than its own Id.
        /// </summary>
        private void GetGeneralFieldsCountAndBuffer(ref byte count, ref IntPtr bufDataItem)
        {
            List<CA_DATA_ITEM> generalDataItens = new List<CA_DATA_ITEM>();
            foreach (StringProperty note in this.Notes)
            {
                if (note.ItemExists)
                {
                    this.String2DataItem(generalDataItens, 4, 0x200, note.Value);
                }
            }
            count = (byte)generalDataItens.Count;

            this.GetCADataPtr(generalDataItens.ToArray(), out bufDataItem);
        }

        /// <summary>
        /// Adds one string item with field id 0 when the value is non-empty. Null and empty values
        /// add nothing.
        /// </summary>
        private bool String2DataItem(List<CA_DATA_ITEM> items, int type, int subType, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                CA_DATA_ITEM item = new CA_DATA_ITEM();

                // Values longer than 512 characters are cut to their first 512 characters. For
                // example, a 600-character name is sent as 512.
                if(value.Length > 512)
                {
                    value = value.Substring(0, 512);
                }
                // StringToCoTaskMemUni allocates a UTF-16 copy of the string, and the item's
                // payload pointer refers to it.
                InitDataItem(ref item, 0, type, subType, Marshal.StringToCoTaskMemUni(value));
                items.Add(item);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Adds one string item for a named property, or returns false when its value is empty. The
        /// property's Id becomes the field id, so items read from the device keep their device id.
        /// </summary>
        private bool String2DataItem(List<CA_DATA_ITEM> items, int type, int defaultSubType, IContactNormalProperty prop)
        {
            string value = prop.Value;
            if (!string.IsNullOrEmpty(value))
            {
                CA_DATA_ITEM item = new CA_DATA_ITEM();

                int subType = defaultSubType;
                // int.TryParse sets its out value to 0 on failure, so the default has to be
                // assigned again afterwards. For example, a Name of "abc" gives the default
                // subtype, and a Name of "5" gives 5.
                if (!int.TryParse(prop.Name, out subType))
                {
                    subType = defaultSubType;
                }

                InitDataItem(ref item, prop.Id, type, subType, Marshal.StringToCoTaskMemUni(value));
                items.Add(item);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills the header of a CA_DATA_ITEM. iSize is the marshalled size of the structure, and
        /// pCustomData points at the payload in unmanaged memory.
        /// </summary>
        public static void InitDataItem(ref CA_DATA_ITEM dataItem, int fieldId, int type, int subType, IntPtr data)
        {
            dataItem.iSize = Marshal.SizeOf(typeof(CA_DATA_ITEM));
            dataItem.iFieldId = fieldId;
            dataItem.iFieldType = type;
            dataItem.iFieldSubType = subType;
            dataItem.pCustomData = data;
        }

        /// <summary>
        /// Marshals any structure into a new CoTaskMem block, picks the subtype from propName or
        /// the default, and points the item at that block. It returns true in every case.
        /// </summary>
        public static bool InitDataItem(ref CA_DATA_ITEM dataItem, int fieldId, int type, string propName, int defaultSubType, object data)
        {
            IntPtr pbDataPosAddr = Marshal.AllocCoTaskMem(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, pbDataPosAddr, false);

            int subType = defaultSubType;
            // TryParse leaves 0 on failure, so the default subtype is restored here, as in the
            // string overload above.
            if (!int.TryParse(propName, out subType))
            {
                subType = defaultSubType;
            }

            InitDataItem(ref dataItem, fieldId, type, subType, pbDataPosAddr);
            return true;
        }

        /// <summary>
        /// Copies the item array into one unmanaged block of length times the structure size, or
        /// returns IntPtr.Zero for an empty array. The count written beside this pointer tells the
        /// reader how many structures to walk.
        /// </summary>
        private void GetCADataPtr(CA_DATA_ITEM[] caData, out IntPtr bufDataItem)
        {
            if (caData.Length == 0)
            {
                bufDataItem = IntPtr.Zero;
            }
            else
            {
                int len = caData.Length;
                int size = len * Marshal.SizeOf(typeof(CA_DATA_ITEM));
                bufDataItem = Marshal.AllocCoTaskMem(size);

                unsafe
                {
                    // The items are copied one by one through a typed pointer, so the block holds
                    // them back to back in array order.
                    CA_DATA_ITEM* p = (CA_DATA_ITEM*)bufDataItem;

                    for (int i = 0; i < caData.Length; ++i)
                    {
                        *p = caData[i];
                        ++p;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a postal address as a CA_DATA_POSTAL_ADDRESS payload. An address with an empty
        /// Name is skipped and false is returned. Addresses read from the device always have a
        /// Name, because it holds their subtype.
        /// </summary>
        private bool AddressProperty2DataItem(List<CA_DATA_ITEM> items, AddressProperty value)
        {
            if (!string.IsNullOrEmpty(value.Name))
            {
                CA_DATA_ITEM item = new CA_DATA_ITEM();

                // Native CADataStructure
                int type = 0x03;
                CA_DATA_POSTAL_ADDRESS posAddr = new CA_DATA_POSTAL_ADDRESS();
                posAddr.iSize = Marshal.SizeOf(posAddr);
                posAddr.pstrPOBox = value.POBox;
                posAddr.pstrPostalCode = value.PostalCode;
                posAddr.pstrStreet = value.Street;
                posAddr.pstrCity = value.City;
                posAddr.pstrState = value.Province;
                posAddr.pstrCountry = value.Country;
                // Only ExtendedData is written. The Address property, which the native-data
                // constructor fills from the same field, is not sent.
                posAddr.pstrExtendedData = value.ExtendedData;

                // The subtype comes from the address Name, with 0x100 as the default when the Name
                // is not an integer.
                if (InitDataItem(ref item, value.Id, type, value.Name, 0x100, posAddr))
                {
                    items.Add(item);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates every property list and then subscribes to them. The groups list gets this
        /// contact as owner so its items can resolve group names.
        /// </summary>
        private void InitAllList()
        {
            this.groups = new GroupPropertyList(this);
            this.emails = new NormalPropertyList();
            this.numbers = new NormalPropertyList();
            this.ims = new IMPropertyList();
            this.sip = new NormalPropertyList();
            this.addresses = new AddressPropertyList();
            this.organizations = new OrganizationPropertyList();
            this.websites = new NormalPropertyList();
            this.nicknames = new StringPropertyList();
            this.notes = new StringPropertyList();
            this.dates = new DatePropertyList();
            HookSubChanged();
        }

        /// <summary>
        /// The same handler is attached to all eleven lists. It must be attached again whenever a
        /// list field is replaced, as Clone does.
        /// </summary>
        private void HookSubChanged()
        {
            this.groups.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.emails.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.numbers.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.ims.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.sip.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.addresses.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.organizations.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.websites.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.nicknames.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.notes.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.dates.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
        }

        /// <summary>
        /// Additions, removals and property edits in any list mark the contact modified, but only
        /// while it is Existing. A New or Deleted contact keeps its state, so a new contact is
        /// still saved as an add.
        /// </summary>
        void SubItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Remove:
                case DataItemAction.Property:
                    if (this.ItemState == DataItemState.Existing)
                    {
                        this.SetModified();
                    }
                    break;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// The clone copies the record and each list; the list copy constructors clone their items.
        /// The groups copy is created with the clone as owner. Handlers are
        /// hooked again on the copied lists, because the ones from the constructor were on the
        /// discarded empty lists.
        /// </summary>
        public virtual object Clone()
        {
            Contact cloned = new Contact(owner);
            // The record clone replaces the record created by the constructor, so CreateTime and
            // all scalar fields come from the source contact.
            cloned.Record = (ContactRecord)Record.Clone();

            // The groups copy is built from the source list's items and then given the clone as
            // list owner. Cloned items keep the owner field copied by MemberwiseClone.
            cloned.groups = new GroupPropertyList(cloned, groups);
            cloned.emails = new NormalPropertyList(this.emails);
            cloned.addresses = new AddressPropertyList(this.addresses);
            cloned.numbers = new NormalPropertyList(this.numbers);
            cloned.ims = new IMPropertyList(this.ims);
            cloned.organizations = new OrganizationPropertyList(this.organizations);
            cloned.websites = new NormalPropertyList(this.websites);
            cloned.nicknames = new StringPropertyList(this.nicknames);
            cloned.notes = new StringPropertyList(this.notes);
            cloned.dates = new DatePropertyList(this.dates);
            cloned.sip = new NormalPropertyList(this.sip);

            cloned.HookSubChanged();
            return cloned;
        }

        #endregion ICloneable Members

        #region IMobileItemSync Members

        /// <summary>
        /// Maps the item state to a sync action. New becomes Add, Deleted becomes Delete and
        /// Modified becomes Update. Any other state gives None, which DoSaveContact does not
        /// handle, so such a save returns false and rejects the pending changes.
        /// </summary>
        public AsyncTask GetSaveTask(SyncItemCompletedHandler completed, Object userState)
        {
            SyncItemAction action = SyncItemAction.None;
            switch (ItemState)
            {
                case DataItemState.New:
                    action = SyncItemAction.Add;
                    break;
                case DataItemState.Deleted:
                    action = SyncItemAction.Delete;
                    break;
                case DataItemState.Modified:
                    action = SyncItemAction.Update;
                    break;
            }
            
            // Add Task to update Contact
            SyncItemAsyncTask task = new SyncItemAsyncTask(OnSaveContact, null, null, userState, completed, action, this);
            return task;
        }

        /// <summary>
        /// Runs the save on the task. It calls DoSaveContact, commits when the SDK reports no open
        /// transaction, and then accepts all changes on success or rejects them on failure. A null
        /// SDK counts as failure.
        /// </summary>
        internal bool OnSaveContact(AsyncTask task, object userState)
        {
            bool flag = false;
            ContactSDK sdk = owner.SDK;
            if (sdk != null)
            {
                flag = DoSaveContact(((SyncItemAsyncTask)task).Action, sdk);

                // The commit happens only when InTrasaction is false. When a transaction is open,
                // this save is left for that transaction to commit.
                if (!sdk.InTrasaction)
                {
                    sdk.CommitTransaction();
                }
            }

            // On success each list is accepted before the contact itself. On failure each list and
            // the contact roll back their pending changes.
            if (flag)
            {
                this.groups.AcceptChanges();
                this.emails.AcceptChanges();
                this.numbers.AcceptChanges();
                this.ims.AcceptChanges();
                this.sip.AcceptChanges();
                this.addresses.AcceptChanges();
                this.organizations.AcceptChanges();
                this.websites.AcceptChanges();
                this.nicknames.AcceptChanges();
                this.notes.AcceptChanges();
                this.dates.AcceptChanges();
                AcceptChanges();
            }
            else
            {
                this.groups.RejectChanges();
                this.emails.RejectChanges();
                this.numbers.RejectChanges();
                this.ims.RejectChanges();
                this.sip.RejectChanges();
                this.addresses.RejectChanges();
                this.organizations.RejectChanges();
                this.websites.RejectChanges();
                this.nicknames.RejectChanges();
                this.notes.RejectChanges();
                this.dates.RejectChanges();
                RejectChanges();
            }
            return flag;
        }

        /// <summary>
        /// Performs one SDK call for the action and returns its result. The notification handler is
        /// installed first, so ids reported back for the item can be stored on this contact.
        /// </summary>
        private bool DoSaveContact(SyncItemAction action, ContactSDK sdk)
        {
            bool flag = false;
            sdk.ItemNotify = new CAItemNotify(this.OnItemNotify);
            switch (action)
            {
                case SyncItemAction.Add:
                    // A successful add with a UID set leads the owner to reload its list, as
                    // explained below.
                    flag = sdk.AddContact(this);
                    // A newly added contact will be assigned ItemUID in OnItemNotify and the contact will be put into iContacts again.
                    // It will cause duplicated contact in contact list. So after initially adding contact dose succeed, it need reload contact
                    // list to ensure each contact list item has unique reference.
                    if (flag)
                    {
                        // ItemUID is set after a successful add when a UID came back in the
                        // notification. In that case the owner is asked to reload.
                        if (ItemUID != null)
                        {
                            owner.NeedReload();
                        }
                    }
                    break;

                case SyncItemAction.Delete:
                    flag = sdk.DeleteItem(this);
                    break;

                case SyncItemAction.Update:
                    flag = sdk.ModifyContact(this);
                    break;
            }
            return flag;
        }

        /// <summary>
        /// Stores the ids reported for an added, updated or replaced item. ItemId and FolderId are
        /// always taken, but the UID is replaced only when the length is positive and the pointer
        /// is non-null. Other reasons are ignored.
        /// </summary>
        private void OnItemNotify(CAItemNotifyReason reason, CA_ITEM_ID itemId)
        {
            switch (reason)
            {
                case CAItemNotifyReason.Added:
                case CAItemNotifyReason.Updated:
                case CAItemNotifyReason.Replaced:
                    this.ItemId = itemId.iTemporaryID;
                    FolderId = itemId.iFolderId;
                    if ((itemId.iUidLen > 0) && (itemId.pbUid != IntPtr.Zero))
                    {
                        byte[] uid = new byte[itemId.iUidLen];
                        Marshal.Copy(itemId.pbUid, uid, 0, uid.Length);
                        ItemUID = uid;
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the save task and starts it at once. The returned task lets the caller observe
        /// completion alongside the callback.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, Object userState)
        {
            AsyncTask task = GetSaveTask(callback, userState);
            task.Start();
            return task;
        }

        #endregion IMobileItemSync Members

        #region IContact Members

        /// <summary>
        /// The manager passed at construction. GroupProperty.Name reaches its Groups through this
        /// property.
        /// </summary>
        public ContactManager Owner
        {
            get
            {
                return owner;
            }
        }

        /// <summary>
        /// Id and ItemId share Record.id, so setting either one changes both.
        /// </summary>
        public int Id
        {
            get
            {
                return Record.id;
            }
            set
            {
                Record.id = value;
            }
        }

        /// <summary>
        /// The scalar properties below store their values only in the record. Setting them raises
        /// no list change and does not by itself mark the contact modified here.
        /// </summary>
        public string AccountName
        {
            get
            {
                return Record.accountname;
            }
            set
            {
                Record.accountname = value;
            }
        }

        public int NameId
        {
            get
            {
                return Record.nameid;
            }
            set
            {
                Record.nameid = value;
            }
        }
        /// <summary>
        /// Given, middle and family names map to parts of Record.name. Only these three, not
        /// FullName, are exchanged with the native API.
        /// </summary>
        public string GivenName
        {
            get
            {
                return this.Record.name.First;
            }
            set
            {
                this.Record.name.First = value;
            }
        }

        public string MiddleName
        {
            get
            {
                return this.Record.name.Middle;
            }
            set
            {
                this.Record.name.Middle = value;
            }
        }

        public string FamilyName
        {
            get
            {
                return this.Record.name.Last;
            }
            set
            {
                this.Record.name.Last = value;
            }
        }

        public string FullName
        {
            get
            {
                return this.Record.name.Full;
            }
            set
            {
                this.Record.name.Full = value;
            }
        }

        public string FormalName
        {
            get
            {
                return this.Record.formalName;
            }
            set
            {
                this.Record.formalName = value;
            }
        }

        /// <summary>
        /// Picture is a separate string. Only PictureData is read from and written to native data.
        /// </summary>
        public string Picture
        {
            get
            {
                return this.Record.picture;
            }
            set
            {
                this.Record.picture = value;
            }
        }

        public byte[] PictureData
        {
            get
            {
                return this.Record.pictureData;
            }
            set
            {
                this.Record.pictureData = value;
            }
        }

        public string RingTone
        {
            get
            {
                return this.Record.ringTone;
            }
            set
            {
                this.Record.ringTone = value;
            }
        }

        public DateTime CreateTime
        {
            get
            {
                return this.Record.createTime;
            }
            set
            {
                this.Record.createTime = value;
            }
        }

        public DateTime ModifiedTime
        {
            get
            {
                return this.Record.modifyTime;
            }
            set
            {
                this.Record.modifyTime = value;
            }
        }

        public string Prefix
        {
            get
            {
                return this.Record.prefix;
            }
            set
            {
                this.Record.prefix = value;
            }
        }

        public string Suffix
        {
            get
            {
                return this.Record.suffix;
            }
            set
            {
                this.Record.suffix = value;
            }
        }

        public string GivenPronunciation
        {
            get
            {
                return this.Record.givenPronunciation;
            }
            set
            {
                this.Record.givenPronunciation = value;
            }
        }

        public string FamilyPronunciation
        {
            get
            {
                return this.Record.familyPronunciation;
            }
            set
            {
                this.Record.familyPronunciation = value;
            }
        }

        public string MiddlePronunciation
        {
            get
            {
                return this.Record.middlePronunciation;
            }
            set
            {
                this.Record.middlePronunciation = value;
            }
        }

        public bool Favorited
        {
            get
            {
                return this.Record.favorited;
            }

            set
            {
                this.Record.favorited = value;
            }
        }

        public string AccountType
        {
            get
            {
                return this.Record.accountType;
            }

            set
            {
                this.Record.accountType = value;
            }
        }

        /// <summary>
        /// The list getters return the live lists, so adding to them through the interfaces fires
        /// SubItemChanged.
        /// </summary>
        public IContactGroupPropertyList Groups
        {
            get
            {
                return this.groups;
            }
        }

        public IContactNormalPropertyList Emails
        {
            get
            {
                return this.emails;
            }
        }

        public IContactNormalPropertyList PhoneNumbers
        {
            get
            {
                return this.numbers;
            }
        }

        public IContactIMPropertyList IMAddresses
        {
            get
            {
                return this.ims;
            }
        }

        public IContactAddressPropertyList Addresses
        {
            get
            {
                return this.addresses;
            }
        }

        public IContactOrganizationPropertyList Organizations
        {
            get
            {
                return this.organizations;
            }
        }

        public IContactNormalPropertyList Websites
        {
            get
            {
                return this.websites;
            }
        }

        public IContactStringPropertyList NickNames
        {
            get
            {
                return this.nicknames;
            }
        }

        public IContactStringPropertyList Notes
        {
            get
            {
                return this.notes;
            }
        }

        public IContactDatePropertyList Dates
        {
            get
            {
                return this.dates;
            }
        }

        public IContactNormalPropertyList Sips
        {
            get
            {
                return this.sip;
            }
        }

        #endregion

        #region IPIMItem Members

        public int ItemId
        {
            get
            {
                return this.Record.id;
            }
            set
            {
                this.Record.id = value;
            }
        }

        /// <summary>
        /// Updated from iFolderId in OnItemNotify. It is not sent in the native contact structure
        /// built here.
        /// </summary>
        public int FolderId
        {
            get
            {
                return this.Record.folderid;
            }
            set
            {
                this.Record.folderid = value;
            }
        }

        /// <summary>
        /// Set from the native UID in the first constructor and by OnItemNotify. After a successful
        /// add it decides whether the owner reloads.
        /// </summary>
        public byte[] ItemUID
        {
            get
            {
                return this.Record.itemUID;
            }
            set
            {
                this.Record.itemUID = value;
            }
        }

        #endregion IPIMItem Members

        /// <summary>
        /// Holds all scalar contact data, so cloning the contact means cloning this record plus the
        /// lists.
        /// </summary>
        internal class ContactRecord : DataRecord
        {
            public int id;
            public int nameid;
            public string accountname;
            public ContactName name;
            public string formalName;
            public string picture;
            public byte[] pictureData;
            public string ringTone;
            public DateTime createTime;
            public DateTime modifyTime;
            public string prefix;
            public string suffix;
            public string givenPronunciation;
            public string familyPronunciation;
            public string middlePronunciation;
            public bool favorited;
            public string accountType;

            
            public ContactRecord()
            {
                // Each new record gets a pseudo-random id from Random.Next in the range 0 to
                // Int32.MaxValue - 1. The generator is seeded from the hash of a new Guid.
                Random rand = new Random(Guid.NewGuid().GetHashCode());
                id = rand.Next();
            }
            
            public override object Clone()
            {
                return (ContactRecord)base.Clone();
            }

            public int folderid;
            public byte[] itemUID;
        }

        /// <summary>
        /// Generic base for the contact's lists. T is the concrete item class and TI is the
        /// interface callers see, and explicit interface members forward to the typed versions.
        /// </summary>
        internal class PropertyList<T, TI> : DataItemList<T, TI>, IContactPropertyList<TI>
            where T : class, TI, IDataItem, new()
            where TI : class, IContactProperty
        {
            /// <summary>
            /// Set only through the owner constructor and by GroupPropertyList. The other lists
            /// leave it null.
            /// </summary>
            protected Contact owner;

            public PropertyList()
            {
            }

            public PropertyList(Contact owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// A copy of the list: each item is cloned and kept in the state it had.
            /// </summary>
            public PropertyList(IEnumerable<TI> collection)
            {
                // Each item must implement ICloneable and clone to T, or the casts throw
                // InvalidCastException. ListAdd is used instead of Add.
                foreach (TI item in collection)
                {
                    ListAdd((T)((ICloneable)item).Clone());
                }
            }

            /// <summary>
            /// Linear search that returns the first item with the given Id, or null when none
            /// matches.
            /// </summary>
            public T Find(int id)
            {
                foreach (T item in this)
                {
                    if (((IIntIdKeyDataItem)item).Id == id)
                    {
                        return item;
                    }
                }
                return null;
            }

            #region IContactPropertyList<TI> Members

            /// <summary>
            /// Creates a default item and adds it through the list's Add, so the change is reported
            /// like any other addition.
            /// </summary>
            public virtual T Add()
            {
                T item = new T();
                this.Add(item);
                return item;
            }
            #endregion

            #region IContactPropertyList<T> Members

            TI IContactPropertyList<TI>.Add()
            {
                return this.Add();
            }

            TI IContactPropertyList<TI>.Find(int id)
            {
                return this.Find(id);
            }

            void IContactPropertyList<TI>.RejectChanges()
            {
                base.RejectChanges();
            }

            #endregion
        }

        /// <summary>
        /// A list of items that have a Name, which for native-derived items holds the subtype
        /// number as a string.
        /// </summary>
        internal class NamedPropertyList<T, TI> : PropertyList<T, TI>, INamedPropertyList<TI>
            where T : class, TI, IDataItem, new()
            where TI : class, INamedProperty
        {
            public NamedPropertyList()
            {
            }

            public NamedPropertyList(IEnumerable<TI> collection) : base(collection)
            {
            }

            /// <summary>
            /// Stores the label number as text. For example, Add(5) gives Name "5", which the write
            /// path later parses back into subtype 5.
            /// </summary>
            public TI Add(int labelId)
            {
                return this.Add(labelId.ToString());
            }

            public TI Add(string name)
            {
                TI item = base.Add();
                item.Name = name;
                return item;
            }

            /// <summary>
            /// Returns the first item whose Name equals the given string by ordinal comparison, or
            /// null.
            /// </summary>
            public TI FindByName(string name)
            {
                foreach (T item in this)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        internal class NormalPropertyList<T, TI> : NamedPropertyList<T, TI>
            where T : class,  TI, IDataItem, new()
            where TI : class, IContactNormalProperty
        {
            public NormalPropertyList()
            {
            }

            public NormalPropertyList(IEnumerable<TI> collection) : base(collection)
            {
            }

            /// <summary>
            /// Adds a named item and then sets its value. Both assignments happen after the item is
            /// already in the list.
            /// </summary>
            public TI Add(string name, string value)
            {
                TI item = this.Add(name);
                item.Value = value;
                return item;
            }

            public TI Add(int labelId, string value)
            {
                return this.Add(labelId.ToString(), value);
            }
        }

        /// <summary>
        /// One dated entry such as a birthday. Name holds its native subtype as text and Value
        /// holds the date.
        /// </summary>
        internal class DateProperty : DataItem<DateProperty.ContactDateRecord>, IContactDateProperty, INamedProperty, IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
        {
            public DateProperty()
            {
            }

            public DateProperty(string name, DateTime value)
            {
                Record.name = name;
                Record.value = value;
            }

            /// <summary>
            /// Builds a date from a native item. Id is the native field id and Name is the subtype
            /// as text.
            /// </summary>
            public DateProperty(CA_DATA_ITEM pimData)
            {
                Record.id= pimData.iFieldId;
                Record.name = pimData.iFieldSubType.ToString();

                
                CA_DATA_DATE date = PCSuitFormat.GetDateFromPIMData(pimData);
                DateTime dateTime;
                try
                {
                    // Minute and second are capped at 59 before construction. A year, month or day
                    // the DateTime constructor rejects, such as month 2 with day 30, throws and is
                    // caught below.
                    dateTime = new DateTime(date.wYear, date.bMonth, date.bDay, Math.Min((byte)12, date.bHour),
                        Math.Min((byte)59, date.bMinute), Math.Min((byte)59, date.bSecond));
                }
                catch
                {
                    // DateTime.MinValue marks a date that could not be built, and ToPIMData then
                    // skips it when writing.
                    dateTime = DateTime.MinValue;
                }
                this.Value = dateTime;
            }

            #region ICloneable Members

            public virtual object Clone()
            {
                // MemberwiseClone alone would share the record object, so the record is replaced
                // with its own clone.
                DateProperty obj = (DateProperty)this.MemberwiseClone();
                obj.Record = (DateProperty.ContactDateRecord)Record.Clone();
                return obj;
            }

            #endregion ICloneable Members

            /// <summary>
            /// Converts the date to a native item only when it exists and is not DateTime.MinValue.
            /// Otherwise it returns false with an empty item. The subtype comes from Name with a
            /// default of 0x13, and every date part is written.
            /// </summary>
            public bool ToPIMData(out CA_DATA_ITEM pimData)
            {
                pimData = new CA_DATA_ITEM();
                DateTime value = this.Value;
                if (ItemExists && value != DateTime.MinValue)
                {
                    CA_DATA_DATE addr = new CA_DATA_DATE();
                    addr.iSize = Marshal.SizeOf(addr);
                    addr.wYear = (ushort)value.Year;
                    addr.bMonth = (byte)value.Month;
                    addr.bDay = (byte)value.Day;
                    addr.bHour = (byte)value.Hour;
                    addr.bMinute = (byte)value.Minute;
                    addr.bSecond = (byte)value.Second;
                    return InitDataItem(ref pimData, this.Id, 1, this.Name, 0x13, addr);
                }
                return false;
                
            }

            public DateTime Value
            {
                get
                {
                    return this.Record.value;
                }
                set
                {
                    this.Record.value = value;
                }
            }

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.Record.name;
                }
                set
                {
                    this.Record.name = value;
                }
            }

            /// <summary>
            /// Formats as "[tag]:name date", where the tag is localized and the date uses the long
            /// date pattern of the current culture.
            /// </summary>
            public override string ToString()
            {
                string tag = ML.GetText("INF_Date", "Date");
                return string.Format("[{0}]:{1} {2}", tag, Name, Value.ToLongDateString());
            }

            public class ContactDateRecord : DataRecord
            {
                public int id;
                public string name;
                public DateTime value;
                public bool primary;
                
                public ContactDateRecord()
                {
                    Random rand = new Random(Guid.NewGuid().GetHashCode());
                    id = rand.Next();
                }
            }
        }

        internal class DatePropertyList : NamedPropertyList<DateProperty, IContactDateProperty>, IContactDatePropertyList, IContactPropertyCollection
        {
            public DatePropertyList()
            {
            }

            /// <summary>
            /// Clones each item and adds it with Add, not ListAdd as the base copy constructor
            /// does. It then calls AcceptChanges so the copies form the list's starting content.
            /// </summary>
            public DatePropertyList(IEnumerable<IContactDateProperty> collection)
            {
                foreach (IContactDateProperty item in collection)
                {
                    IContactDateProperty cloned = (IContactDateProperty)((ICloneable)item).Clone();
                    this.Add(cloned);
                }
                this.AcceptChanges();
            }

            /// <summary>
            /// Creates the date item with both values set before it is added, so only the addition
            /// is reported.
            /// </summary>
            public IContactDateProperty Add(string name, DateTime value)
            {
                DateProperty item = new DateProperty(name, value);
                base.Add(item);
                return item;
            }

            public IContactDateProperty Add(int labelId, DateTime value)
            {
                return this.Add(labelId.ToString(), value);
            }

            /// <summary>
            /// Changes the Id of the first item with the old id. When nothing matches it does
            /// nothing.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                DateProperty prop = this.Find(oldid);
                if (prop != null)
                {
                    prop.Id = newid;
                }
            }
        }

        /// <summary>
        /// One postal address. Name holds the native subtype as text, and the other properties map
        /// to the fields of CA_DATA_POSTAL_ADDRESS.
        /// </summary>
        internal class AddressProperty : DataItem<AddressProperty.AddressRecord>, IAddressProperty, INamedProperty, IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
        {
            public AddressProperty()
            {
            }

            public AddressProperty(string name)
            {
                Record.name = name;
            }

            /// <summary>
            /// Fills every part from the native postal structure. Both Address and ExtendedData
            /// receive pstrExtendedData.
            /// </summary>
            public AddressProperty(CA_DATA_ITEM pimData)
            {
                CA_DATA_POSTAL_ADDRESS addr = PCSuitFormat.GetAddressFromPIMData(pimData);
                this.Name = pimData.iFieldSubType.ToString();
                this.Id = pimData.iFieldId;
                this.Country = addr.pstrCountry;
                this.Province = addr.pstrState;
                this.City = addr.pstrCity;
                this.Street = addr.pstrStreet;
                this.POBox = addr.pstrPOBox;
                this.PostalCode = addr.pstrPostalCode;
                this.ExtendedData = addr.pstrExtendedData;
                this.Address = addr.pstrExtendedData;
                
            }

            #region ICloneable Members

            public virtual object Clone()
            {
                AddressProperty obj = (AddressProperty)this.MemberwiseClone();
                obj.Record = (AddressProperty.AddressRecord)Record.Clone();
                return obj;
            }

            #endregion ICloneable Members

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.Record.name;
                }
                set
                {
                    this.Record.name = value;
                }
            }

            public string Address
            {
                get
                {
                    return this.Record.address;
                }
                set
                {
                    this.Record.address = value;
                }
            }

            public string Country
            {
                get
                {
                    return this.Record.country;
                }
                set
                {
                    this.Record.country = value;
                }
            }

            public string Province
            {
                get
                {
                    return this.Record.province;
                }
                set
                {
                    this.Record.province = value;
                }
            }

            public string City
            {
                get
                {
                    return this.Record.city;
                }
                set
                {
                    this.Record.city = value;
                }
            }

            public string Street
            {
                get
                {
                    return this.Record.street;
                }

                set
                {
                    this.Record.street = value;
                }
            }

            public string PostalCode
            {
                get
                {
                    return this.Record.postcode;
                }
                set
                {
                    this.Record.postcode = value;
                }
            }

            public string POBox
            {
                get
                {
                    return this.Record.pobox;
                }
                set
                {
                    this.Record.pobox = value;
                }
            }

            public string ExtendedData
            {
                get
                {
                    return this.Record.extendedData;
                }

                set
                {
                    this.Record.extendedData = value;
                }
            }

            public class AddressRecord : DataRecord
            {
                public int id;
                public string name;
                public string address;
                public string country;
                public string province;
                public string city;
                public string street;
                public string postcode;
                public string pobox;
                public string extendedData;

                public AddressRecord()
                {
                    Random rand = new Random(Guid.NewGuid().GetHashCode());
                    id = rand.Next();
                }
            }
        }

        /// <summary>
        /// UpdateId here works like the one in DatePropertyList.
        /// </summary>
        internal class AddressPropertyList : NamedPropertyList<AddressProperty, IAddressProperty>, IContactAddressPropertyList, IContactPropertyCollection
        {
            public AddressPropertyList()
            {
            }

            public AddressPropertyList(IEnumerable<IAddressProperty> collection) : base(collection)
            {
            }

            public void UpdateId(int oldid, int newid)
            {
                AddressProperty prop = this.Find(oldid);
                if (prop != null)
                {
                    prop.Id = newid;
                }
            }
        }

        /// <summary>
        /// One organization entry. It has no native-data constructor, because the contact builds it
        /// from five separate PI strings. Symbol and OfficeLocation are not exchanged with the
        /// device.
        /// </summary>
        internal class OrganizationProperty : DataItem<OrganizationProperty.OrganizationRecord>, IOrganizationProperty, INamedProperty, IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
        {
            public OrganizationProperty()
            {
            }

            public OrganizationProperty(string name, string company, string title)
            {
                Record.name = name;
                Record.company = company;
                Record.title = title;
            }

             #region ICloneable Members

            public virtual object Clone()
            {
                OrganizationProperty obj = (OrganizationProperty)this.MemberwiseClone();
                obj.Record = (OrganizationProperty.OrganizationRecord)Record.Clone();
                return obj;
            }

            #endregion ICloneable Members

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.Record.name;
                }

                set
                {
                    this.Record.name = value;
                }
            }

            public string Department
            {
                get
                {
                    return this.Record.department;
                }
                set
                {
                    this.Record.department = value;
                }
            }

            public string Company
            {
                get
                {
                    return this.Record.company;
                }
                set
                {
                    this.Record.company = value;
                }
            }

            public string Job
            {
                get
                {
                    return this.Record.job;
                }
                set
                {
                    this.Record.job = value;
                }
            }

            public string Title
            {
                get
                {
                    return this.Record.title;
                }

                set
                {
                    this.Record.title = value;
                }
            }

            public string Symbol
            {
                get
                {
                    return this.Record.symbol;
                }

                set
                {
                    this.Record.symbol = value;
                }
            }

            public string CompanyPronunciation
            {
                get
                {
                    return this.Record.pronunciation;
                }

                set
                {
                    this.Record.pronunciation = value;
                }
            }

            public string OfficeLocation
            {
                get
                {
                    return this.Record.officelocation;
                }

                set
                {
                    this.Record.officelocation = value;
                }
            }

            /// <summary>
            /// Joins title, company, department and job after a localized tag. Null parts appear as
            /// empty text.
            /// </summary>
            public override string ToString()
            {
                string tag = ML.GetText("INF_LabelOrganization", "Organization");
                return string.Format("[{0}]:{1} {2} {3} {4} ", tag, Title, Company, 
                    Department, Job);
            }

            public class OrganizationRecord : DataRecord
            {
                public int id;
                public string name;
                public string company;
                public string department;
                public string job;
                public string title;
                public string symbol;
                public string pronunciation;
                public string officelocation;

                public OrganizationRecord()
                {
                    Random rand = new Random(Guid.NewGuid().GetHashCode());
                    id = rand.Next();
                }
            }
        }

        /// <summary>
        /// The contact writes only the first existing organization in this list to the device.
        /// </summary>
        internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, IOrganizationProperty>, IContactOrganizationPropertyList, IContactPropertyCollection
        {
            public OrganizationPropertyList()
            {
            }

            public OrganizationPropertyList(IEnumerable<IOrganizationProperty> collection) : base(collection)
            {
            }

            public IOrganizationProperty Add(string name, string company, string title)
            {
                OrganizationProperty item = new OrganizationProperty(name, company, title);
                base.Add(item);
                return item;
            }

            public IOrganizationProperty Add(int labelId, string company, string title)
            {
                return this.Add(labelId.ToString(), company, title);
            }

            public void UpdateId(int oldid, int newid)
            {
                OrganizationProperty prop = this.Find(oldid);
                if (prop != null)
                {
                    prop.Id = newid;
                }
            }
        }

        /// <summary>
        /// A named string value used for phone numbers, emails, websites and SIP addresses. Primary
        /// is kept in the record but is not written to native data here.
        /// </summary>
        internal class NormalProperty : DataItem<NormalProperty.NormalRecord>, IContactNormalProperty, INamedProperty, IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
        {
            public NormalProperty()
            {
            }

            public NormalProperty(string name, string value)
            {
                Record.name = name;
                Record.value = value;
            }

            /// <summary>
            /// Id is the native field id, Name is the subtype as text, and Value is the string
            /// payload. All three are sent back by String2DataItem.
            /// </summary>
            public NormalProperty(CA_DATA_ITEM pimData)
            {
                Record.id = pimData.iFieldId;
                Record.name = pimData.iFieldSubType.ToString();
                Record.value = PCSuitFormat.GetStringFromPIMData(pimData);
            }

            #region ICloneable Members

            public virtual object Clone()
            {
                NormalProperty obj = (NormalProperty)this.MemberwiseClone();
                obj.Record = (NormalProperty.NormalRecord)Record.Clone();
                return obj;
            }
            #endregion ICloneable Members

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.Record.name;
                }

                set
                {
                    this.Record.name = value;
                }
            }

            public string Value
            {
                get
                {
                    return this.Record.value;
                }

                set
                {
                    this.Record.value = value;
                }
            }

            public int Primary
            {
                get
                {
                    return this.Record.primary;
                }
                set
                {
                    this.Record.primary = value;
                }
            }

            public class NormalRecord : DataRecord
            {
                public int id;
                public string name;
                public string value;
                public int primary;

                public NormalRecord()
                {
                    Random rand = new Random(Guid.NewGuid().GetHashCode());
                    id = rand.Next();
                }
            }
        }

        /// <summary>
        /// The concrete list used for numbers, emails, websites and SIP addresses. Its Add(name,
        /// value) creates a NormalProperty with both values before adding it.
        /// </summary>
        internal class NormalPropertyList : NormalPropertyList<NormalProperty, IContactNormalProperty>, IContactNormalPropertyList, IContactPropertyCollection
        {
            public NormalPropertyList()
            {
            }

            public NormalPropertyList(IEnumerable<IContactNormalProperty> collection) : base(collection)
            {
            }

            public IContactNormalProperty Add(string name, string value)
            {
                NormalProperty item = new NormalProperty(name, value);
                base.Add(item);
                return item;
            }

            public IContactNormalProperty Add(int labelId, string value)
            {
                return this.Add(labelId.ToString(), value);
            }

            public void UpdateId(int oldid, int newid)
            {
                NormalProperty prop = this.Find(oldid);
                if (prop != null)
                {
                    prop.Id = newid;
                }
            }
        }

        /// <summary>
        /// An instant-messaging entry. No code in this class reads IM items from native data or
        /// writes them back, so these live only in memory.
        /// </summary>
        internal class IMProperty : DataItem<IMProperty.NormalRecord>, IContactIMProperty, IContactNormalProperty, INamedProperty, IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
        {
            public IMProperty()
            {
            }

            public IMProperty(string name, string value)
            {
                Record.name = name;
                Record.value = value;
            }

            #region ICloneable Members

            public virtual object Clone()
            {
                IMProperty obj = (IMProperty)this.MemberwiseClone();
                obj.Record = (IMProperty.NormalRecord)Record.Clone();
                return obj;
            }
            #endregion ICloneable Members

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.Record.name;
                }

                set
                {
                    this.Record.name = value;
                }
            }

            /// <summary>
            /// ServiceProvider returns the same record field as Name.
            /// </summary>
            public string ServiceProvider
            {
                get
                {
                    return this.Record.name;
                }

                set
                {
                }
            }

            public string Value
            {
                get
                {
                    return this.Record.value;
                }

                set
                {
                    this.Record.value = value;
                }
            }

            public int Primary
            {
                get
                {
                    return this.Record.primary;
                }
                set
                {
                    this.Record.primary = value;
                }
            }

            public override string ToString()
            {
                string tag = ML.GetText("INF_IM", "IM");
                return string.Format("[{0}]:{1} {2}", tag, Name, Value);
            }

            public class NormalRecord : DataRecord
            {
                public int id;
                public string name;
                public string value;
                public int primary;

                public NormalRecord()
                {
                    Random rand = new Random(Guid.NewGuid().GetHashCode());
                    id = rand.Next();
                }
            }
        }

        /// <summary>
        /// The explicit interface members forward to the inherited generic Add overloads, so
        /// callers get IContactIMProperty results through IContactNormalPropertyList.
        /// </summary>
        internal class IMPropertyList : NormalPropertyList<IMProperty, IContactIMProperty>, IContactIMPropertyList, IContactPropertyCollection, IContactNormalPropertyList<IContactIMProperty>
        {
            public IMPropertyList()
            {
            }

            public IMPropertyList(IEnumerable<IContactIMProperty> collection) : base(collection)
            {
            }

            public void UpdateId(int oldid, int newid)
            {
                IMProperty prop = this.Find(oldid);
                if (prop != null)
                {
                    prop.Id = newid;
                }
            }


            #region IContactNormalPropertyList<IContactIMProperty> Members

            IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(string name, string value)
            {
                return Add(name, value);
            }

            IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(int labelId, string value)
            {
                return Add(labelId, value);
            }

            #endregion
        }

        /// <summary>
        /// Links the contact to a group by GroupId. Its owner is needed to turn that id into a name
        /// through the contact manager's groups.
        /// </summary>
        internal class GroupProperty : DataItem<GroupProperty.ContactGroupRecord>, IContactGroupProperty, IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
        {
            internal Contact owner;

            public GroupProperty()
            {
            }

            public GroupProperty(Contact owner, int groupId)
            {
                Record.groupid = groupId;
                this.owner = owner;
            }

            #region ICloneable Members

            public virtual object Clone()
            {
                GroupProperty obj = (GroupProperty)this.MemberwiseClone();
                obj.Record = (GroupProperty.ContactGroupRecord)Record.Clone();
                return obj;
            }
            #endregion ICloneable Members

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }

            public int GroupId
            {
                get
                {
                    return this.Record.groupid;
                }
                set
                {
                    this.Record.groupid = value;
                }
            }

            /// <summary>
            /// Looks up the group by GroupId through owner.Owner.Groups and returns its name, or
            /// null when no such group exists. Owner must be set, which happens through the
            /// two-argument constructor or GroupPropertyList.Add.
            /// </summary>
            public string Name
            {
                get
                {
                    IContactGroup group = this.owner.Owner.Groups.Find(GroupId);
                    if (group != null)
                    {
                        return group.Name;
                    }
                    return null;
                }
            }

            public class ContactGroupRecord : DataRecord
            {
                public int id;
                public int groupid;

                public ContactGroupRecord()
                {
                    Random rand = new Random(Guid.NewGuid().GetHashCode());
                    id = rand.Next();
                }
            }
        }
        
        internal class GroupPropertyList : PropertyList<GroupProperty, IContactGroupProperty>, IContactGroupPropertyList, IContactPropertyCollection
        {
            public GroupPropertyList(Contact owner)
                : base(owner)
            {
            }

            /// <summary>
            /// The base copy constructor clones the items first, and the owner is assigned only
            /// afterwards. The cloned items keep the owner they had before.
            /// </summary>
            public GroupPropertyList(Contact owner, IEnumerable<IContactGroupProperty> collection)
                : base(collection)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Sets the item's owner to this list's contact before adding, so Name can be resolved
            /// for items created with the parameterless constructor.
            /// </summary>
            public override void Add(GroupProperty item)
            {
                item.owner = this.owner;
                base.Add(item);
            }

            /// <summary>
            /// The item gets its owner from its constructor, so the owner assignment in the
            /// override is not needed for it.
            /// </summary>
            public IContactGroupProperty Add(int groupid)
            {
                IContactGroupProperty prop = new GroupProperty(owner, groupid);
                base.Add(prop);
                return prop;
            }

            /// <summary>
            /// Linear check that reports whether any item references the group id.
            /// </summary>
            public bool Contains(int groupid)
            {
                foreach (GroupProperty property in this)
                {
                    if (property.GroupId == groupid)
                    {
                        return true;
                    }
                }
                return false;
            }

            public void UpdateId(int oldid, int newid)
            {
                GroupProperty prop = this.Find(oldid);
                if (prop != null)
                {
                    prop.Id = newid;
                }
            }
        }

        /// <summary>
        /// A plain string value used for nicknames and notes. It has an Id but no Name, so the
        /// native subtype is not kept.
        /// </summary>
        internal class StringProperty : DataItem<StringProperty.StringRecord>, IContactStringProperty, IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
        {
            public StringProperty()
            {
            }

            public StringProperty(string value)
            {
                Record.value = value;
            }

            /// <summary>
            /// Only the field id and the string are taken from the native item.
            /// </summary>
            public StringProperty(CA_DATA_ITEM pimData)
            {
                Record.id = pimData.iFieldId;
                
                Record.value = PCSuitFormat.GetStringFromPIMData(pimData);
            }
            #region ICloneable Members

            public virtual object Clone()
            {
                StringProperty obj = (StringProperty)this.MemberwiseClone();
                obj.Record = (StringProperty.StringRecord)Record.Clone();
                return obj;
            }
            #endregion ICloneable Members

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }

            public string Value
            {
                get
                {
                    return this.Record.value;
                }

                set
                {
                    this.Record.value = value;
                }
            }

            public class StringRecord : DataRecord
            {
                public int id;
                public string value;

                public StringRecord()
                {
                    Random rand = new Random(Guid.NewGuid().GetHashCode());
                    id = rand.Next();
                }
            }
        }

        internal class StringPropertyList : PropertyList<StringProperty, IContactStringProperty>, IContactStringPropertyList, IContactPropertyCollection
        {
            public StringPropertyList()
            {
            }

            /// <summary>
            /// Like the DatePropertyList copy constructor, it clones each item, adds it with Add,
            /// and then accepts the changes.
            /// </summary>
            public StringPropertyList(IEnumerable<IContactStringProperty> collection)
            {
                foreach (IContactStringProperty item in collection)
                {
                    IContactStringProperty cloned = (IContactStringProperty)((ICloneable)item).Clone();
                    this.Add(cloned);
                }
                this.AcceptChanges();
            }


            /// <summary>
            /// Wraps the value in a new StringProperty and adds it, so the addition reaches the
            /// owning contact's SubItemChanged.
            /// </summary>
            public IContactStringProperty Add(string value)
            {
                StringProperty prop = new StringProperty(value);
                base.Add(prop);
                return prop;
            }

            public void UpdateId(int oldid, int newid)
            {
                StringProperty prop = this.Find(oldid);
                if (prop != null)
                {
                    prop.Id = newid;
                }
            }
        }

        /// <summary>
        /// Every list on the contact implements this interface, so ids can be swapped on any list
        /// without knowing its item type.
        /// </summary>
        internal interface IContactPropertyCollection
        {
            void UpdateId(int oldid, int newid);
        }
    }
}
