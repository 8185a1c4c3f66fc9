/*
 * Represents one device contact and converts it between device field records and managed
 * collections. Reading dispatches each ContactField by category and field type, either into a
 * scalar property or into one of the eleven typed sub-lists that Init creates. Writing goes the
 * other way, turning valid sub-list items into ContactField arrays copied into unmanaged memory.
 * Every sub-list reports collection changes to one handler that marks the contact modified.
 * Synchronization maps the resulting FileAction to an add, delete or overwrite on the client's
 * ContactOperation, then accepts or rejects pending changes on all lists together.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ZALRELIN.Device;

namespace SymbianDevice.Contacts
{
		partial class S60SyncItem : DataItemBase<S60SyncItem.ContactData>, IContact, ISyncData, IStatefulItem, IUniqueID, IWritableContact, ISyncItem
    {
				/// <summary>
				/// Client whose Operation performs device writes and whose Groups resolve group
				/// labels.
				/// </summary>
				private Client _Client;
				/// <summary>
				/// Group links. This is the only sub-list that knows its owning contact.
				/// </summary>
				private GroupRelItemList m_Accounts;
				private StringItemList m_Email2Addresses;
				private StringItemList m_Email3Addresses;
				private WebsiteItemList m_Buddys;
				private StringItemList m_Jobs;
				private AddressItemList m_Addresses;
				private AccessCodeItemList m_AccessCodes;
				private DateItemList m_DateTimes;
				private StringItemList m_NotesOfAddresses;
				private TextItemList m_Telephones;
				private TextItemList m_IMAddresses;
				/// <summary>
				/// ReadGeneralField stores general fields of types 7, 20, 5, 8 and 15 only in these
				/// private strings. None of them has a public property.
				/// </summary>
				private string _extraText7;
				private string _extraText20;
				private string _extraText5;
				private string _extraText8;
				private string _extraText15;
				/// <summary>
				/// Id of the device field the photo was read from.
				/// </summary>
				private int _photoFieldId;

				/// <summary>
				/// This is the only constructor. Every contact therefore starts with empty
				/// sub-lists already wired to the modification handler.
				/// </summary>
				internal S60SyncItem(Client client)
				{
						_Client = client;
						LastModified = System.DateTime.Now;
						Init();
				}
				/// <summary>
				/// Routes a field by category: 1 goes to general fields, 2 to the string list, 3 to
				/// the address group, and 4 to attributes. Any other category is ignored.
				/// </summary>
				private void ReadField(ContactField field)
				{
						switch (field.Category)
						{
								case 1:
										ReadGeneralField(field);
										break;
								case 2:
										ReadStringField(field);
										break;
								case 3:
										ReadAddressField(field);
										break;
								case 4:
										ReadAttributeField(field);
										break;
						}
				}
				/// <summary>
				/// Scalar types overwrite the matching property, so a repeated type keeps the last
				/// value read. Types 11, 9 and 19 append list items instead, and unknown types are
				/// dropped.
				/// </summary>
				private void ReadGeneralField(ContactField field)
				{
						switch (field.FieldType)
						{
								case 2:
										First = FieldReader.ReadString(field);
										break;
								case 3:
										Last = FieldReader.ReadString(field);
										break;
								case 4:
										Middle = FieldReader.ReadString(field);
										break;
								case 5:
										_extraText5 = FieldReader.ReadString(field);
										break;
								case 6:
										ContactStore = FieldReader.ReadString(field);
										break;
								case 7:
										_extraText7 = FieldReader.ReadString(field);
										break;
								case 8:
										_extraText8 = FieldReader.ReadString(field);
										break;
								case 10:
										// Copies the unmanaged photo bytes into a new managed
										// array of the reported length. A length of 0 gives an
										// empty array.
										BinaryField photo = FieldReader.ReadBinary(field);
										Photo = new byte[photo.Length];
										Marshal.Copy(photo.Pointer, Photo, 0, photo.Length);
										_photoFieldId = field.Id;
										break;
								case 11:
										TextItem telephone = new TextItem(field);
										m_Telephones.Add(telephone);
										break;
								case 12:
										Note = FieldReader.ReadString(field);
										break;
								case 15:
										_extraText15 = FieldReader.ReadString(field);
										break;
								case 13:
										DsPushUri = FieldReader.ReadString(field);
										break;
								case 14:
										DmPushUri = FieldReader.ReadString(field);
										break;
								case 20:
										_extraText20 = FieldReader.ReadString(field);
										break;
								case 9:
								case 19:
										DateItem date = new DateItem(field);
										m_DateTimes.Add(date);
										break;
						}
				}
				/// <summary>
				/// Every category 2 field goes to Email3Addresses, with its type kept as the item's
				/// Label so GetNumberFields can write it back.
				/// </summary>
				private void ReadStringField(ContactField field)
				{
						StringItem item = new StringItem(field);
						m_Email3Addresses.Add(item);
				}
				/// <summary>
				/// Types fall into four lists. Each StringItem keeps its own type as Label, so a
				/// 260 field is written back as 260 rather than the list default of 259.
				/// </summary>
				private void ReadAddressField(ContactField field)
				{
						switch (field.FieldType)
						{
								case 256:
								case 257:
								case 258:
										AddressItem address = new AddressItem(field);
										m_Addresses.Add(address);
										break;
								case 259:
								case 260:
								case 261:
										StringItem email = new StringItem(field);
										m_Email2Addresses.Add(email);
										break;
								case 272:
								case 273:
								case 274:
										StringItem note = new StringItem(field);
										m_NotesOfAddresses.Add(note);
										break;
								case 288:
								case 289:
								case 304:
										StringItem job = new StringItem(field);
										m_Jobs.Add(job);
										break;
						}
				}
				/// <summary>
				/// Only type 512 is kept, which is the single type GetTextFields writes. Other
				/// attribute fields are ignored.
				/// </summary>
				private void ReadAttributeField(ContactField field)
				{
						if (field.FieldType == 512)
						{
								TextItem item = new TextItem(field);
								m_IMAddresses.Add(item);
						}
				}
				public ContactRecord ToRecord()
				{
						return BuildRecord(this);
				}
				/// <summary>
				/// Only items that are IsValid and have a non-empty Value produce a field. count
				/// receives the number of fields, and buffer receives the unmanaged array, or
				/// IntPtr.Zero when there are none.
				/// </summary>
				private void GetNumberFields(ref byte count, ref IntPtr buffer)
				{
						List<ContactField> fields = new List<ContactField>();
						foreach (IWritableStringItem t in m_Email3Addresses)
						{
								StringItem item = (StringItem)t;
								if (item.IsValid)
										AddStringField(fields, 2, 32, item);
						}
						count = (byte)fields.Count;
						CopyFields(fields.ToArray(), ref buffer);
				}
				/// <summary>
				/// Collects addresses first, then the email, note and job lists in that order, into
				/// one array. Each string field uses category 3, and takes the list's default type
				/// when its Label is not numeric.
				/// </summary>
				private void GetAddressFields(ref byte count, ref IntPtr buffer)
				{
						List<ContactField> fields = new List<ContactField>();
						foreach (IWritableAddressItem t in m_Addresses)
						{
								AddressItem item = (AddressItem)t;
								if (item.IsValid)
										AddAddressField(fields, item);
						}
						foreach (IWritableStringItem t in m_Email2Addresses)
						{
								StringItem item = (StringItem)t;
								if (item.IsValid)
										AddStringField(fields, 3, 259, item);
						}
						foreach (IWritableStringItem t in m_NotesOfAddresses)
						{
								StringItem item = (StringItem)t;
								if (item.IsValid)
										AddStringField(fields, 3, 272, item);
						}
						foreach (IWritableStringItem t in m_Jobs)
						{
								StringItem item = (StringItem)t;
								if (item.IsValid)
										AddStringField(fields, 3, 288, item);
						}
						count = (byte)fields.Count;
						CopyFields(fields.ToArray(), ref buffer);
				}
				/// <summary>
				/// IM entries are written with field id 0, and their type does not come from a
				/// Label, so every output field has type 512.
				/// </summary>
				private void GetTextFields(ref byte count, ref IntPtr buffer)
				{
						List<ContactField> fields = new List<ContactField>();
						foreach (ITypeAttr t in m_IMAddresses)
						{
								TextItem item = (TextItem)t;
								if (item.IsValid)
										AddTextField(fields, 4, 512, item.Value);
						}
						count = (byte)fields.Count;
						CopyFields(fields.ToArray(), ref buffer);
				}
				/// <summary>
				/// Null or empty values are skipped. Longer values are cut to their first 512
				/// characters before being copied into unmanaged UTF-16 memory.
				/// </summary>
				private bool AddTextField(List<ContactField> fields, int category, int type, string value)
				{
						ContactField field = default(ContactField);
						if (!string.IsNullOrEmpty(value))
						{
								if (value.Length > 512)
										value = value.Substring(0, 512);
								SetField(ref field, 0, category, type, Marshal.StringToCoTaskMemUni(value));
								fields.Add(field);
								return true;
						}
						return true;
				}
				/// <summary>
				/// The field type comes from the item's Label when it parses as an integer,
				/// otherwise from defaultType, so Label "260" gives 260 and Label "home" gives the
				/// default. The item's ID becomes the field id, and an empty value adds nothing and
				/// returns false.
				/// </summary>
				private bool AddStringField(List<ContactField> fields, int category, int defaultType, IWritableStringItem item)
				{
						string value = item.Value;
						ContactField field = default(ContactField);
						if (!string.IsNullOrEmpty(value))
						{
								int type;
								if (!int.TryParse(((IDataItem)item).Label, out type))
										type = defaultType;
								SetField(ref field, ((IUniqueID)item).ID, category, type, Marshal.StringToCoTaskMemUni(value));
								fields.Add(field);
								return true;
						}
						return false;
				}
				/// <summary>
				/// Marshals any structure into freshly allocated co-task memory sized by
				/// Marshal.SizeOf and passes that pointer as the field data. type is parsed like a
				/// Label, falling back to defaultType.
				/// </summary>
				public static bool SetField(ref ContactField field, int id, int category, string type, int defaultType, object data)
				{
						IntPtr buffer = Marshal.AllocCoTaskMem(Marshal.SizeOf(data));
						Marshal.StructureToPtr(data, buffer, false);
						int fieldType;
						if (!int.TryParse(type, out fieldType))
								fieldType = defaultType;
						SetField(ref field, id, category, fieldType, buffer);
						return true;
				}
				/// <summary>
				/// With no fields the buffer is IntPtr.Zero. Otherwise one block of fields.Length
				/// times the ContactField size is allocated and the structs are written back to
				/// back, so three fields fill three consecutive slots.
				/// </summary>
				private unsafe void CopyFields(ContactField[] fields, ref IntPtr buffer)
				{
						if (fields.Length == 0)
						{
								buffer = IntPtr.Zero;
						}
						else
						{
								int size = fields.Length * Marshal.SizeOf(typeof(ContactField));
								buffer = Marshal.AllocCoTaskMem(size);
								ContactField* p = (ContactField*)buffer.ToPointer();
								for (int i = 0; i < fields.Length; i++)
								{
										*p = fields[i];
										p++;
								}
						}
				}
				/// <summary>
				/// Events are wired only after every list exists, since AttachEventsOfCollections
				/// subscribes to each one.
				/// </summary>
				private void Init()
				{
						m_Accounts = new GroupRelItemList(this);
						m_Email2Addresses = new StringItemList();
						m_Email3Addresses = new StringItemList();
						m_Buddys = new WebsiteItemList();
						m_Jobs = new StringItemList();
						m_Addresses = new AddressItemList();
						m_AccessCodes = new AccessCodeItemList();
						m_NotesOfAddresses = new StringItemList();
						m_Telephones = new TextItemList();
						m_IMAddresses = new TextItemList();
						m_DateTimes = new DateItemList();
						AttachEventsOfCollections();
				}
				/// <summary>
				/// Each list must be subscribed here. A list left out could change without the
				/// contact being marked modified.
				/// </summary>
				private void AttachEventsOfCollections()
				{
          m_Accounts.OnIDataItemCollectionAction += new IDataItemCollectionActionEventHandler(_this_OnIDataItemCollectionAction);
          m_Email2Addresses.OnIDataItemCollectionAction += new IDataItemCollectionActionEventHandler(_this_OnIDataItemCollectionAction);
          m_Email3Addresses.OnIDataItemCollectionAction += new IDataItemCollectionActionEventHandler(_this_OnIDataItemCollectionAction);
          m_Buddys.OnIDataItemCollectionAction += new IDataItemCollectionActionEventHandler(_this_OnIDataItemCollectionAction);
          m_Jobs.OnIDataItemCollectionAction += new IDataItemCollectionActionEventHandler(_this_OnIDataItemCollectionAction);
          m_Addresses.OnIDataItemCollectionAction += new IDataItemCollectionActionEventHandler(_this_OnIDataItemCollectionAction);
          m_AccessCodes.OnIDataItemCollectionAction += new IDataItemCollectionActionEventHandler(_this_OnIDataItemCollectionAction);
          m_NotesOfAddresses.OnIDataItemCollectionAction += new IDataItemCollectionActionEventHandler(_this_OnIDataItemCollectionAction);
          m_Telephones.OnIDataItemCollectionAction += new IDataItemCollectionActionEventHandler(_this_OnIDataItemCollectionAction);
          m_IMAddresses.OnIDataItemCollectionAction += new IDataItemCollectionActionEventHandler(_this_OnIDataItemCollectionAction);
          m_DateTimes.OnIDataItemCollectionAction += new IDataItemCollectionActionEventHandler(_this_OnIDataItemCollectionAction);
				}
				/// <summary>
				/// Only an Unchanged contact is marked modified. A contact already in another
				/// state, such as Add or Delete, keeps it, so a new contact is still written as
				/// new.
				/// </summary>
				void _this_OnIDataItemCollectionAction(object sender, IDataItemCollectionActionEventArgs args)
				{
						switch (args.Action)
						{
								case DataItemCollectionAction.Add:
								case DataItemCollectionAction.Remove:
								case DataItemCollectionAction.Change:
										if (FileAction == FileAction.Unchanged)
												SetModified();
										break;
						}
				}
				/// <summary>
				/// Object must implement Clone Method.
				/// </summary>
				/// <returns>
				/// A clone object of the implement object.
				/// </returns>
				public virtual Object Clone()
        {
						// The constructor runs Init, so the copy first gets empty lists. Those
						// lists are then replaced by copies of this contact's lists.
						S60SyncItem ret = new S60SyncItem(_Client);
						ret.Data = (ContactData)Data.Clone();
						// The group list is built with ret as owner, so the clone's
						// GroupRelItems point to the copy.
						ret.m_Accounts = new GroupRelItemList(ret, m_Accounts);
						ret.m_Email2Addresses = new StringItemList(m_Email2Addresses);
						ret.m_Addresses = new AddressItemList(m_Addresses);
						ret.m_Email3Addresses = new StringItemList(m_Email3Addresses);
						ret.m_Buddys = new WebsiteItemList(m_Buddys);
						ret.m_AccessCodes = new AccessCodeItemList(m_AccessCodes);
						ret.m_NotesOfAddresses = new StringItemList(m_NotesOfAddresses);
						ret.m_Telephones = new TextItemList(m_Telephones);
						ret.m_IMAddresses = new TextItemList(m_IMAddresses);
						ret.m_DateTimes = new DateItemList(m_DateTimes);
						ret.m_Jobs = new StringItemList(m_Jobs);
						// Events are wired again because the handlers attached in the constructor
						// belong to the lists that were just replaced.
						ret.AttachEventsOfCollections();
            return ret;
        }
				/// <summary>
				/// Maps FileAction to a SyncAction: Add becomes WriteNew, Delete becomes Delete,
				/// Modify becomes WriteOver, and anything else, such as Unchanged, becomes None.
				/// The returned result runs _Synchronize when started.
				/// </summary>
				public ISyncItemInternal OnSynchronize(SyncItemCompletedHandler handler, Object arg)
				{
						SyncAction syncAction = SyncAction.None;

						switch (FileAction)
						{
								case FileAction.Add:
										syncAction = SyncAction.WriteNew;
										break;
								case FileAction.Delete:
										syncAction = SyncAction.Delete;
										break;
								case FileAction.Modify:
										syncAction = SyncAction.WriteOver;
										break;
						}
						SResult ret = new SResult(syncAction, new SynchronizeItem(this._Synchronize), null, handler, arg);
						return ret;
				}
				/// <summary>
				/// The result is false when the client has no operation. On false, every list and
				/// then the contact roll back pending changes; on true, all of them accept their
				/// changes, lists before the contact itself.
				/// </summary>
				internal Boolean _Synchronize(ISyncItemInternal sitem, object arg)
				{
						Boolean ret = false;
						ContactOperation dev = _Client.Operation;
						if (dev != null)
						{
								ret = Synchronize(((SResult)sitem).Action, dev);
								// OperationEnd is skipped when the operation was disposed during
								// the call.
								if(!dev.isDisposed)
										dev.OperationEnd();
						}
						if (ret)
						{
								m_Accounts.AcceptChanges();
								m_Email2Addresses.AcceptChanges();
								m_Email3Addresses.AcceptChanges();
								m_Buddys.AcceptChanges();
								m_Jobs.AcceptChanges();
								m_Addresses.AcceptChanges();
								m_AccessCodes.AcceptChanges();
								m_NotesOfAddresses.AcceptChanges();
								m_Telephones.AcceptChanges();
								m_IMAddresses.AcceptChanges();
								m_DateTimes.AcceptChanges();
								AcceptChanges();
						}
						else
						{
								m_Accounts.RejectChanges();
								m_Email2Addresses.RejectChanges();
								m_Email3Addresses.RejectChanges();
								m_Buddys.RejectChanges();
								m_Jobs.RejectChanges();
								m_Addresses.RejectChanges();
								m_AccessCodes.RejectChanges();
								m_NotesOfAddresses.RejectChanges();
								m_Telephones.RejectChanges();
								m_IMAddresses.RejectChanges();
								m_DateTimes.RejectChanges();
								base.RejectChanges();
						}
						return ret;
				}
				/// <summary>
				/// The completion handler is attached before the device call, so the ids it reports
				/// reach this contact. SyncAction.None matches no case and returns false, which
				/// makes _Synchronize reject all changes.
				/// </summary>
				private Boolean Synchronize(SyncAction action, ContactOperation operation)
				{
						Boolean ret = false;
						operation.Completed = new OperationCompletedHandler(OnOperationCompleted);
						switch (action)
						{
								case SyncAction.WriteNew:
										ret = operation.AddContact(this);
										// The client is reloaded only when a new contact was added
										// and no delta data is present.
										if (ret && DeltaData == null)
												_Client.Reload();
										break;
								case SyncAction.Delete:
										ret = operation.DeleteItem(this);
										break;
								case SyncAction.WriteOver:
										ret = operation.UpdateContact(this);
										break;
						}
						return ret;
				}
				/// <summary>
				/// Added, updated or replaced results store the device id and listener id. Delta
				/// bytes are copied only when the length is positive and the pointer non-zero;
				/// otherwise the previous DeltaData stays.
				/// </summary>
				private void OnOperationCompleted(OperationResult result, OperationResultData data)
				{
						switch (result)
						{
								case OperationResult.Added:
								case OperationResult.Updated:
								case OperationResult.Replaced:
										PackageID = data.Id;
										ListenerID = data.ListenerId;
										if (data.DataLength > 0 && data.Data != IntPtr.Zero)
										{
												byte[] buffer = new byte[data.DataLength];
												Marshal.Copy(data.Data, buffer, 0, buffer.Length);
												DeltaData = buffer;
										}
										break;
						}
				}
				/// <summary>
				/// Starts the work right away and returns the same object as the sync result.
				/// </summary>
				public ISyncResult Synchronize(SyncItemCompletedHandler handler, object arg)
				{
						ISyncItemInternal item = OnSynchronize(handler, arg);
						item.Start();
						return item;
				}

        public Client Client
        {
            get { return _Client; }
        }

        public int ID
        {
            get { return Data.ID; }
            set { Data.ID = value; }
        }

        public string Name
        {
            get { return Data.Name; }
            set { Data.Name = value; }
        }

        public int UID
        {
            get { return Data.UID; }
            set { Data.UID = value; }
        }

        /// <summary>
        /// First, Last, Middle and Suffix read and write the NameFields member Data.Fields rather
        /// than ContactData directly.
        /// </summary>
        public string First
        {
            get { return Data.Fields.First; }
            set { Data.Fields.First = value; }
        }

        public string Last
        {
            get { return Data.Fields.Last; }
            set { Data.Fields.Last = value; }
        }

        public string Middle
        {
            get { return Data.Fields.Middle; }
            set { Data.Fields.Middle = value; }
        }

        public string Suffix
        {
            get { return Data.Fields.Suffix; }
            set { Data.Fields.Suffix = value; }
        }

        public string Note
        {
            get { return Data.Note; }
            set { Data.Note = value; }
        }

        public string Prefix
        {
            get { return Data.Prefix; }
            set { Data.Prefix = value; }
        }

        public byte[] Photo
        {
            get { return Data.Photo; }
            set { Data.Photo = value; }
        }

        public string Photo_FullPath
        {
            get { return Data.PhotoFullPath; }
            set { Data.PhotoFullPath = value; }
        }

        public DateTime LastModified
        {
            get { return Data.LastModified; }
            set { Data.LastModified = value; }
        }

        public DateTime LastSynchronized
        {
            get { return Data.LastSynchronized; }
            set { Data.LastSynchronized = value; }
        }

        public string Type
        {
            get { return Data.Type; }
            set { Data.Type = value; }
        }

        public string ContactStore
        {
            get { return Data.ContactStore; }
            set { Data.ContactStore = value; }
        }

        public string DsPushUri
        {
            get { return Data.DsPushUri; }
            set { Data.DsPushUri = value; }
        }

        public string DmPushUri
        {
            get { return Data.DmPushUri; }
            set { Data.DmPushUri = value; }
        }

        public string DesktopId
        {
            get { return Data.DesktopId; }
            set { Data.DesktopId = value; }
        }

        public Boolean NeedSync
        {
            get { return Data.NeedSync; }
            set { Data.NeedSync = value; }
        }

        public string CId
        {
            get { return Data.CId; }
            set { Data.CId = value; }
        }

        /// <summary>
        /// These list properties expose the same objects that AttachEventsOfCollections subscribed
        /// to, so changes made through them reach the modification handler.
        /// </summary>
        public IGroupRelList Accounts { get { return m_Accounts; } }


        public IStringItemList Email2Addresses { get { return m_Email2Addresses; } }


        public IStringItemList Email3Addresses { get { return m_Email3Addresses; } }


        public IWebsiteItemList Buddys { get { return m_Buddys; } }
        

        public IAddressItemList Addresses { get { return m_Addresses; } }


        public IAccessCodeList AccessCodes { get { return m_AccessCodes; } }


        public IStringItemList NotesOfAddresses { get { return m_NotesOfAddresses; } }


        public ITypeAttrList Telephones { get { return m_Telephones; } }


        public ITypeAttrList IMAddresses { get { return m_IMAddresses; } }


        public IDateTimeItemList DateTimes { get { return m_DateTimes; } }


        public IStringItemList Jobs { get { return m_Jobs; } }

        /// <summary>
        /// PackageID and ID share Data.ID, so the device id that OnOperationCompleted writes also
        /// changes ID.
        /// </summary>
        public int PackageID
        {
            get
            {
                return Data.ID;
            }
            set
            {
                Data.ID = value;
            }
        }

        public int ListenerID
        {
            get
            {
                return Data.ListenerID;
            }
            set
            {
                Data.ListenerID = value;
            }
        }

        public byte[] DeltaData
        {
            get
            {
                return Data.DeltaData;
            }
            set
            {
                Data.DeltaData = value;
            }
        }

        /// <summary>
        /// Backing data of a contact. Its ID starts random, as in the sub-item data classes, until
        /// the device assigns one.
        /// </summary>
        internal class ContactData : ItemData
        {
            public int ID;
            public int UID;
            public string Name;
            public NameFields Fields;
            public string Note;
            public string Prefix;
            public byte[] Photo;
            public string PhotoFullPath;
            public DateTime LastModified;
            public DateTime LastSynchronized;
            public string Type;
            public string ContactStore;
            public string DsPushUri;
            public string DmPushUri;
            public string DesktopId;
            public bool NeedSync;
            public string CId;
            public int ListenerID;
            public byte[] DeltaData;

            public ContactData()
            {
                Random r = new Random(Guid.NewGuid().GetHashCode());
                ID = r.Next();
            }

            /// <summary>
            /// Adds only a cast to the base clone. The sub-lists live outside this class and are
            /// copied by S60SyncItem.Clone.
            /// </summary>
            public override object Clone()
            {
                ContactData ret = (ContactData)base.Clone();
                return ret;
            }
        }
    }
}
