using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace BlackBerryBackup10Device
{
    /// <summary>
    /// Group view over an HCC record reached through BT. The id, the name and three string
    /// properties read and write that record, while position lives only in this object.
    /// </summary>
    internal class ContactGroup : GTB<HCC>, BAI, IDeviceItem, IIntIdentifiable, GZH, ISyncItem
    {
        /// <summary>
        /// Device whose KQ list QI scans for members; LG also hands it to every copy it makes.
        /// </summary>
        private VAC owner;

        /// <summary>
        /// Kept outside the HCC record, so changing SI does not touch BT; LG carries it into the
        /// copy.
        /// </summary>
        private int position;

        internal ContactGroup(VAC owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Stores the name in BT.hq, the same field BE reads and writes.
        /// </summary>
        internal ContactGroup(VAC owner, string name)
        {
            this.owner = owner;
            BT.hq = name;
        }

        /// <summary>
        /// Builds a new group under the same owner and copies the name, id, position, MG and NG
        /// into it. RI is not copied, so the copy keeps whatever its own record holds there.
        /// </summary>
        public object LG()
        {
            ContactGroup copy = new ContactGroup(owner, BE);
            copy.TB = TB;
            copy.SI = position;
            copy.MG = MG;
            copy.NG = NG;
            return copy;
        }

        /// <summary>
        /// Members are found by search, not stored: each contact in owner.KQ is checked for an EH
        /// entry whose VH equals this group's id. For example, with id 7, a contact whose EH holds
        /// VH values 3, 7 and 7 is added once, because the break ends the inner loop at the first
        /// match. Each call returns a new array in KQ order.
        /// </summary>
        public PZH[] QI
        {
            get
            {
                // The id is read once before the loop, so every comparison uses the same value.
                int groupId = TB;
                List<PZH> members = new List<PZH>();
                foreach (PZH item in (IEnumerable<PZH>)owner.KQ)
                {
                    // Every item in the owner's list is cast to Contact; an item of any other type
                    // throws an InvalidCastException here.
                    Contact contact = (Contact)item;
                    foreach (HAI group in (IEnumerable<HAI>)contact.EH)
                    {
                        if (group.VH == groupId)
                        {
                            members.Add(item);
                            break;
                        }
                    }
                }

                return members.ToArray();
            }
        }

        /// <summary>
        /// Identifier stored in BT.I. QI compares each contact's group VH values against it, so
        /// changing it changes which contacts count as members.
        /// </summary>
        public int TB
        {
            get
            {
                return BT.I;
            }

            set
            {
                BT.I = value;
            }
        }

        /// <summary>
        /// Group name, held in the same field the two-argument constructor sets.
        /// </summary>
        public string BE
        {
            get
            {
                return BT.hq;
            }

            set
            {
                BT.hq = value;
            }
        }

        /// <summary>
        /// RI, MG and NG map onto BT.Z, BT.AB and BT.BB in turn.
        /// </summary>
        public string RI
        {
            get
            {
                return BT.Z;
            }

            set
            {
                BT.Z = value;
            }
        }

        public string MG
        {
            get
            {
                return BT.AB;
            }

            set
            {
                BT.AB = value;
            }
        }

        public string NG
        {
            get
            {
                return BT.BB;
            }

            set
            {
                BT.BB = value;
            }
        }

        /// <summary>
        /// Backed by the position field rather than by BT.
        /// </summary>
        public int SI
        {
            get
            {
                return position;
            }

            set
            {
                position = value;
            }
        }
    }

    /// <summary>
    /// Read-only label descriptor: the constructor writes all five values into its ICC record once,
    /// and every property only reads them back. The name goes to hr and the key to Z, so BE returns
    /// the name and AJ returns the key.
    /// </summary>
    internal class ContactPropertyLabel : GTB<ICC>, IZH
    {
        /// <summary>
        /// The argument order (id, key, name) differs from the field order in which BT stores them,
        /// so callers must pass the key before the name.
        /// </summary>
        public ContactPropertyLabel(int id, string key, string name, KZH kinds, JZH origin)
        {
            BT.I = id;
            BT.hr = name;
            BT.Z = key;
            BT.hs = kinds;
            BT.ht = origin;
        }

        public int TB
        {
            get
            {
                return BT.I;
            }
        }

        public string BE
        {
            get
            {
                return BT.hr;
            }
        }

        public string AJ
        {
            get
            {
                return BT.Z;
            }
        }

        public KZH BJ
        {
            get
            {
                return BT.hs;
            }
        }

        public JZH VI
        {
            get
            {
                return BT.ht;
            }
        }
    }

    internal class WBC : HTB
    {
        public int I;

        public string he;

        public int Z;

        public int AB;

        public int BB;

        public string hf;

        public string hg;

        public string hh;

        public string CB;

        public string DB;

        public string EB;

        public bool hi;

        public string FB;

        public string GB;

        public byte[] hj;

        public string HB;

        public System.DateTime hk;

        public System.DateTime hl;

        public string IB;

        public string JB;

        public string KB;

        public string LB;

        public string MB;

        public bool hm;

        public WBC()
        {
            // Seeding from a new Guid's hash gives each instance its own seed, so two records
            // built at the same moment do not draw from the same sequence. Next() returns a
            // non-negative int below int.MaxValue, and the value is not checked against other
            // records.
            System.Random random = new System.Random(System.Guid.NewGuid().GetHashCode());
            I = random.Next();
        }

        public override object Clone()
        {
            // The cast requires HTB.Clone to return a WBC at run time; any other type makes it
            // throw InvalidCastException.
            WBC copy = (WBC)base.Clone();
            return copy;
        }
    }

    /// <summary>
    /// Root of a small record hierarchy. Each subclass below declares its own field named I, which
    /// hides the inherited field rather than replacing it.
    /// </summary>
    internal class XBC : HTB
    {
        public int I;

        public XBC()
        {
        }
    }

    /// <summary>
    /// YBC.I is a separate field from XBC.I. Code that holds the object as an XBC reads and writes
    /// XBC's field, and code that holds it as a YBC uses this one.
    /// </summary>
    internal class YBC : XBC
    {
        public int I;

        public YBC()
        {
        }
    }

    internal class ZBC : XBC
    {
        public string I;

        public ZBC()
        {
        }
    }

    internal class ACC : XBC
    {
        public string I;

        public ACC()
        {
        }
    }

    internal class BCC : ACC
    {
        public string I;

        public string Z;

        public int hn;

        public BCC()
        {
        }
    }

    internal class CCC : BCC
    {
        public string I;

        public CCC()
        {
        }
    }

    /// <summary>
    /// Declares its own Z as well as I, so both hide BCC's fields of those names.
    /// </summary>
    internal class DCC : BCC
    {
        public string I;

        public string Z;

        public string AB;

        public string BB;

        public string CB;

        public string DB;

        public string EB;

        public string FB;

        public DCC()
        {
        }
    }

    internal class ECC : BCC
    {
        public string I;

        public string Z;

        public string AB;

        public string BB;

        public string CB;

        public string DB;

        public string EB;

        public ECC()
        {
        }
    }

    internal class FCC : ACC
    {
        public System.DateTime I;

        public FCC()
        {
        }
    }

    internal class GCC : HTB
    {
        public string I;

        public string Z;

        public DAI ho;

        public bool hp;

        public GCC()
        {
        }
    }

    /// <summary>
    /// Holds the data of a contact group.
    /// </summary>
    public class HCC : HTB
    {
        /// <summary>
        /// Gets the identifier of the group.
        /// </summary>
        /// <value>The identifier.</value>
        public int I;

        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        /// <value>The name.</value>
        public string hq;

        /// <summary>
        /// Z, AB and BB back ContactGroup's RI, MG and NG properties.
        /// </summary>
        public string Z;

        public string AB;

        public string BB;

        /// <summary>
        /// Uses the same random id scheme as WBC: a seed from a Guid hash and a non-negative Next()
        /// value. ContactGroup exposes that value as TB and QI matches against it.
        /// </summary>
        public HCC()
        {
            System.Random random = new System.Random(System.Guid.NewGuid().GetHashCode());
            I = random.Next();
        }
    }

    /// <summary>
    /// Backing record for ContactPropertyLabel, whose constructor fills every field.
    /// </summary>
    internal class ICC : HTB
    {
        public int I;

        public string hr;

        public string Z;

        public KZH hs;

        public JZH ht;

        public ICC()
        {
        }
    }

    internal class MCC : ITK
    {
        private const string SystemDatabaseFolder = @"S/settings/accounts/1000/sysdata/pim/db";

        private const string StartupDatabaseFolder = @"S/settings/accounts/1000/_startup_data/sysdata/pim/db";

        private const string StartupContactsFolder = @"S/settings/accounts/1000/_startup_data/pimdata/contacts/2";

        private const string ContactsFolder = @"S/settings/accounts/1000/pimdata/contacts/2";

        private const string DatabaseFileName = "2-pim.db";

        /// <summary>
        /// Device whose collections LoadContacts clears and refills.
        /// </summary>
        private VAC device;

        /// <summary>
        /// Full path built once in the constructor; VF exposes it and ContactReader opens it.
        /// </summary>
        private string databasePath;

        /// <summary>
        /// Selects which folder the database path goes through.
        /// </summary>
        private VersionKind location;

        /// <summary>
        /// Root of the device's file tree; ReadPicture also looks for picture files under it.
        /// </summary>
        private string fileSystemPath;

        /// <summary>
        /// Chooses a folder by version: VersionKind.V10_3_1 selects one folder and every other
        /// value selects the other. The path is root, then folder, then database file name. The
        /// completion handler and state go to the base constructor.
        /// </summary>
        public MCC(VAC device, string fileSystemPath, VersionKind location, ZALRELIN.Device.SyncCompletedHandler completed, object state) : base(completed, state)
        {
            this.device = device;
            this.location = location;
            this.fileSystemPath = fileSystemPath;
            string folder = string.Empty;
            if (location == VersionKind.V10_3_1)
            {
                folder = LFC.I(4440);
            }
            else
            {
                folder = LFC.I(4344);
            }

            databasePath = Path.Combine(this.fileSystemPath, Path.Combine(folder, LFC.I(7123)));
            // When SOK.BB is false, each backslash in the combined path becomes the platform
            // separator, so folder names written with backslashes still resolve where the
            // separator is a slash.
            if (!SOK.BB)
            {
                databasePath = databasePath.Replace('\\', Path.DirectorySeparatorChar);
            }
        }

        /// <summary>
        /// Returns false without touching the device when the database file is missing; otherwise
        /// it returns LoadContacts' result.
        /// </summary>
        protected override bool I(object state)
        {
            bool exists = File.Exists(databasePath);
            if (exists)
            {
                return LoadContacts();
            }

            return false;
        }

        /// <summary>
        /// Gets the path to the database.
        /// </summary>
        /// <value>The path to the database.</value>
        public string VF
        {
            get
            {
                return databasePath;
            }
        }

        /// <summary>
        /// Gets the path to the file system of the device.
        /// </summary>
        /// <value>The path to the file system of the device.</value>
        public string WF
        {
            get
            {
                return fileSystemPath;
            }
        }

        /// <summary>
        /// Returns true after every contact is added and both KQ and the device are marked
        /// synchronized. The lists are cleared only after the ContactReader has been constructed,
        /// so if that constructor throws, the existing lists stay intact. Contacts are added only
        /// after ReadContacts returns the complete list, so a failure while reading leaves KQ empty
        /// rather than partly filled. In that case the catch still marks the device synchronized
        /// and returns false.
        /// </summary>
        private bool LoadContacts()
        {
            try
            {
                using (ContactReader reader = new ContactReader(this, device))
                {
                    device.KQ.ListClear();
                    device.EH.ListClear();
                    // YT and EH are marked synchronized straight after clearing, before any
                    // contact is read.
                    device.YT.Clear();
                    device.YT.SyncState = ZGK.Synchronized;
                    device.EH.SyncState = ZGK.Synchronized;
                    List<Contact> contacts = reader.ReadContacts();
                    foreach (Contact contact in contacts)
                    {
                        device.KQ.ListAdd(contact);
                        contact.AU();
                    }
                }

                device.KQ.SyncState = ZGK.Synchronized;
                device.SyncState = ZGK.Synchronized;
                return true;
            }
            catch
            {
                device.SyncState = ZGK.Synchronized;
                return false;
            }
        }

        /// <summary>
        /// Holds the open ZKK database for one load and releases it on Dispose. ReadContacts builds
        /// each Contact from a row plus a series of per-contact queries keyed on the contact id.
        /// </summary>
        private class ContactReader : IDisposable
        {
            private ZKK database;

            private VAC device;

            private List<GCC> groups;

            private MCC owner;

            private List<string> names;

            private int count;

            /// <summary>
            /// Checks again for the file, even though MCC.I already did, and throws
            /// ArgumentException if it is gone by now, before any field is set.
            /// </summary>
            public ContactReader(MCC owner, VAC device)
            {
                if (!File.Exists(owner.VF))
                {
                    throw new ArgumentException(LFC.I(7587));
                }

                this.device = device;
                this.owner = owner;
                database = new ZKK(owner.VF);
                names = new List<string>();
            }

            ~ContactReader()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Releases the database only once: the null check and the reset make any later call,
            /// from Dispose or from the finalizer, do nothing. The disposing flag is not consulted.
            /// </summary>
            public void Dispose(bool disposing)
            {
                if (database != null)
                {
                    database.I();
                    database = null;
                }
            }

            /// <summary>
            /// Gets the contacts from the database.
            /// </summary>
            /// <returns>The contacts</returns>
            public List<Contact> ReadContacts()
            {
                List<Contact> contacts = new List<Contact>();
                // An empty result or a null row collection gives an empty list. Any exception
                // raised while reading a row propagates, so one failing contact aborts the whole
                // read and LoadContacts reports false.
                try
                {
                    DataRowCollection rows = QueryRunner.GetRows(database, Queries.Contacts);
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            Contact contact = ReadContact(row);
                            contacts.Add(contact);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }

                return contacts;
            }

            /// <summary>
            /// Gets the name of the contact.
            /// </summary>
            /// <param name="contact">The contact.</param>
            /// <param name="kind">The type of the item.</param>
            private void ReadName(Contact contact, PropertyKind kind)
            {
                // Binds the contact id and the kind's enum name as text, for example "name" for
                // PropertyKind.name, so the text sent is exactly the member name.
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(new SQLiteParameter(LFC.I(4337), contact.TB));
                parameters.Add(new SQLiteParameter(LFC.I(7140), kind.ToString()));
                DataRowCollection rows = QueryRunner.GetRows(database, Queries.NameProperties, parameters.ToArray());
                if (rows != null)
                {
                    foreach (DataRow row in rows)
                    {
                        // Each row is handled inside its own try, so an error in one row is
                        // swallowed and the remaining rows are still read.
                        try
                        {
                            SubKind subKind = GetSubKind(row);
                            string value = CFC.qz(row, LFC.I(2739));
                            string label = CFC.qz(row, LFC.I(7149));
                            // Rows with the same sub-kind overwrite each other, so the last
                            // surname row wins. Nicknames instead accumulate through LH.I, and
                            // empty ones are skipped. Rows whose sub-kind did not parse come back
                            // as none and are ignored.
                            switch (subKind)
                            {
                                case SubKind.surname:
                                    contact.RG = value;
                                    break;
                                case SubKind.given:
                                    contact.OG = value;
                                    break;
                                case SubKind.middle:
                                    contact.QG = value;
                                    break;
                                case SubKind.prefix:
                                    contact.YG = value;
                                    break;
                                case SubKind.suffix:
                                    contact.ZG = value;
                                    break;
                                case SubKind.nickname:
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        contact.LH.I(value);
                                    }

                                    break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// Gets the dates of the contact.
            /// </summary>
            /// <param name="contact">The contact.</param>
            private void ReadDates(Contact contact)
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(new SQLiteParameter(LFC.I(4337), contact.TB));
                DataRowCollection rows = QueryRunner.GetRows(database, Queries.Dates, parameters.ToArray());
                if (rows != null)
                {
                    foreach (DataRow row in rows)
                    {
                        // The type column goes through ResolveLabel, so a row with no type gets
                        // the fallback label.
                        string type = CFC.qz(row, LFC.I(7176));
                        string label = ResolveLabel(type);
                        // The value is converted to local time and then back to UTC, which leaves
                        // a universal DateTime. A value with Kind Unspecified is treated as UTC by
                        // ToLocalTime, so an unspecified midnight goes to local time and comes
                        // back as midnight UTC. A value with Kind Local is not shifted by
                        // ToLocalTime and is converted to UTC once.
                        DateTime localDate = Convert.ToDateTime(row[LFC.I(7191)]).ToLocalTime();
                        DateTime date = localDate.ToUniversalTime();
                        Contact.DateProperty entry = new Contact.DateProperty(label, date);
                        ((ICollection<GAI>)contact.NH).Add(entry);
                    }
                }
            }

            /// <summary>
            /// A null or empty type is replaced by the value from BJN.I. Every resolved label,
            /// fallback or not, is passed to device.ZT.NHB with KZH.All before it is returned.
            /// </summary>
            private string ResolveLabel(string type)
            {
                string label = string.Empty;
                if (string.IsNullOrEmpty(type))
                {
                    label = BJN.I(LFC.I(6248), LFC.I(6237));
                }
                else
                {
                    label = type;
                }

                device.ZT.NHB(label, KZH.All);
                return label;
            }

            /// <summary>
            /// The label comes from one column, except for websites and email, which take it from
            /// the same column GetSubKind parses. T must have a public constructor taking two
            /// strings, label then value; otherwise Activator.CreateInstance throws at run time.
            /// </summary>
            private T CreateItem<T>(DataRow row, PropertyKind kind)
            {
                string label = CFC.qz(row, LFC.I(7208));
                if (kind == PropertyKind.website || kind == PropertyKind.email)
                {
                    label = CFC.qz(row, LFC.I(7176));
                }

                label = ResolveLabel(label);
                string value = CFC.qz(row, LFC.I(2748));
                return (T)Activator.CreateInstance(typeof(T), new object[] { label, value });
            }

            /// <summary>
            /// Enum.Parse is case-sensitive here, so only exact member names match. Any failure,
            /// such as unknown text or a null value, leaves SubKind.none. A numeric string is also
            /// accepted and maps by value, so "3" gives bbm_pin under the current member order.
            /// </summary>
            private SubKind GetSubKind(DataRow row)
            {
                SubKind subKind = SubKind.none;
                try
                {
                    subKind = (SubKind)Enum.Parse(typeof(SubKind), CFC.qz(row, LFC.I(7176)));
                }
                catch (Exception)
                {
                }

                return subKind;
            }

            /// <summary>
            /// Gets the phone numbers, e-mail addresses, websites and messaging accounts.
            /// </summary>
            /// <param name="contact">The contact to add the items to.</param>
            /// <param name="kind">The type of the items.</param>
            private void ReadProperties(Contact contact, PropertyKind kind)
            {
                // Runs once per kind. Rows are routed by the kind that was asked for, not by the
                // row's own sub-kind.
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(new SQLiteParameter(LFC.I(4337), contact.TB));
                parameters.Add(new SQLiteParameter(LFC.I(7219), kind.ToString()));
                DataRowCollection rows = QueryRunner.GetRows(database, Queries.Properties, parameters.ToArray());
                if (rows != null)
                {
                    foreach (DataRow row in rows)
                    {
                        SubKind subKind = GetSubKind(row);
                        // Phone and fax rows both land in GH, and profile rows share HH with
                        // messaging accounts. Messaging rows whose sub-kind is bbm_pin are
                        // dropped. Kinds with no case here, such as note or date, fetch rows but
                        // add nothing.
                        switch (kind)
                        {
                            case PropertyKind.phone:
                            case PropertyKind.fax:
                            {
                                Contact.NormalProperty phone = CreateItem<Contact.NormalProperty>(row, kind);
                                ((ICollection<IAI>)contact.GH).Add(phone);
                                break;
                            }

                            case PropertyKind.email:
                            {
                                Contact.NormalProperty email = CreateItem<Contact.NormalProperty>(row, kind);
                                ((ICollection<IAI>)contact.FH).Add(email);
                                break;
                            }

                            case PropertyKind.instant_messaging:
                                if (subKind != SubKind.bbm_pin)
                                {
                                    Contact.IMAddressProperty account = CreateItem<Contact.IMAddressProperty>(row, kind);
                                    ((ICollection<JAI>)contact.HH).Add(account);
                                }

                                break;
                            case PropertyKind.profile:
                            {
                                Contact.IMAddressProperty profile = CreateItem<Contact.IMAddressProperty>(row, kind);
                                ((ICollection<JAI>)contact.HH).Add(profile);
                                break;
                            }

                            case PropertyKind.website:
                            {
                                Contact.NormalProperty website = CreateItem<Contact.NormalProperty>(row, kind);
                                ((ICollection<IAI>)contact.KH).Add(website);
                                break;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Gets the organization.
            /// </summary>
            /// <param name="contact">The contact.</param>
            private void ReadOrganization(Contact contact)
            {
                // Keeps the last value seen for each of company, department and title across all
                // rows. It then adds a single organization, and only if at least one of the three
                // is non-empty. The organization gets its label from BJN.I and an empty third
                // argument; title and department are set afterwards through MI and JI.
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(new SQLiteParameter(LFC.I(4337), contact.TB));
                DataRowCollection rows = QueryRunner.GetRows(database, Queries.Organization, parameters.ToArray());
                if (rows != null)
                {
                    string company = string.Empty;
                    string department = string.Empty;
                    string title = string.Empty;
                    foreach (DataRow row in rows)
                    {
                        SubKind subKind = GetSubKind(row);
                        string value = CFC.qz(row, LFC.I(2748));
                        switch (subKind)
                        {
                            case SubKind.org_name:
                                company = value;
                                break;
                            case SubKind.department:
                                department = value;
                                break;
                            case SubKind.title:
                                title = value;
                                break;
                        }
                    }

                    if (!string.IsNullOrEmpty(company) || (!string.IsNullOrEmpty(department) || !string.IsNullOrEmpty(title)))
                    {
                        Contact.OrganizationProperty organization = new Contact.OrganizationProperty(BJN.I(LFC.I(6110), LFC.I(6101)), company, string.Empty);
                        organization.MI = title;
                        organization.JI = department;
                        ((ICollection<MAI>)contact.JH).Add(organization);
                    }
                }
            }

            /// <summary>
            /// Adds one address per row. Unlike the other readers, it uses the label column
            /// directly without ResolveLabel, so an empty label stays empty and is never passed to
            /// device.ZT. EI is built by NFC.I from two columns.
            /// </summary>
            private void ReadAddresses(Contact contact)
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(new SQLiteParameter(LFC.I(4337), contact.TB));
                DataRowCollection rows = QueryRunner.GetRows(database, Queries.Addresses, parameters.ToArray());
                if (rows != null)
                {
                    foreach (DataRow row in rows)
                    {
                        string label = CFC.qz(row, LFC.I(7208));
                        Contact.AddressProperty address = new Contact.AddressProperty(label);
                        address.AI = CFC.qz(row, LFC.I(7230));
                        address.CI = CFC.qz(row, LFC.I(7245));
                        address.DI = CFC.qz(row, LFC.I(7258));
                        address.EI = NFC.I(CFC.qz(row, LFC.I(7267)), CFC.qz(row, LFC.I(7282)));
                        address.FI = CFC.qz(row, LFC.I(7299));
                        ((ICollection<LAI>)contact.IH).Add(address);
                    }
                }
            }

            /// <summary>
            /// Gets the picture.
            /// </summary>
            /// <param name="contact">The contact.</param>
            private void ReadPicture(Contact contact)
            {
                // Only the last returned row is used. Its stored path is converted to the local
                // separator style, cut down to a file name, and looked up in a first folder under
                // the file-system root, then in a second folder if the first has no such file. If
                // neither file exists, or the stored path has no file name, VG is left unchanged.
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(new SQLiteParameter(LFC.I(4337), contact.TB));
                DataRowCollection rows = QueryRunner.GetRows(database, Queries.Picture, parameters.ToArray());
                if (rows != null)
                {
                    if (rows.Count > 0)
                    {
                        DataRow row = rows[rows.Count - 1];
                        if (row != null)
                        {
                            string storedPath = CFC.qz(row, LFC.I(7320));
                            if (!SOK.BB)
                            {
                                storedPath = storedPath.Replace(LFC.I(987), LFC.I(990));
                            }
                            else
                            {
                                storedPath = storedPath.Replace('/', '\\');
                            }

                            string fileName = Path.GetFileName(storedPath);
                            string picturePath = string.Empty;
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                picturePath = Path.Combine(owner.fileSystemPath, Path.Combine(LFC.I(7329), fileName));
                                if (!SOK.BB)
                                {
                                    picturePath = picturePath.Replace(LFC.I(987), LFC.I(990));
                                }

                                if (!File.Exists(picturePath))
                                {
                                    picturePath = Path.Combine(owner.fileSystemPath, Path.Combine(LFC.I(7444), fileName));
                                }

                                // Applied again so that the fallback path in the second folder
                                // gets the same separator conversion.
                                if (!SOK.BB)
                                {
                                    picturePath = picturePath.Replace(LFC.I(987), LFC.I(990));
                                }

                                if (File.Exists(picturePath))
                                {
                                    // FileShare.ReadWrite lets the file open even while another
                                    // handle has it open for writing; the whole file is read into
                                    // VG.
                                    using (FileStream stream = File.Open(picturePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    {
                                        contact.VG = new byte[stream.Length];
                                        stream.Read(contact.VG, 0, (int)stream.Length);
                                        stream.Close();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Gets the notes.
            /// </summary>
            /// <param name="contact">The contact.</param>
            /// <param name="kind">The type of the item.</param>
            private void ReadNotes(Contact contact, PropertyKind kind)
            {
                // Each non-empty note row is appended through MH.I, so several notes accumulate in
                // the order the query returns them.
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(new SQLiteParameter(LFC.I(4337), contact.TB));
                parameters.Add(new SQLiteParameter(LFC.I(7219), kind.ToString()));
                DataRowCollection rows = QueryRunner.GetRows(database, Queries.Notes, parameters.ToArray());
                if (rows != null)
                {
                    foreach (DataRow row in rows)
                    {
                        string note = CFC.qz(row, LFC.I(7531));
                        if (!string.IsNullOrEmpty(note))
                        {
                            contact.MH.I(note);
                        }
                    }
                }
            }

            /// <summary>
            /// Meaningful only after ReadName has filled the name parts. The first argument is the
            /// contact's current SG, which ReadContact then overwrites with the result.
            /// </summary>
            private string BuildDisplayName(Contact contact)
            {
                return ETB.Z(contact.SG, contact.OG, contact.QG, contact.RG, contact.YG, contact.ZG, true, NAI.None);
            }

            /// <summary>
            /// The id is set first because every per-contact query binds contact.TB. A null date
            /// column becomes DateTime.MinValue, while any other non-DateTime value makes the cast
            /// throw and aborts the whole read. Each contact costs twelve queries: one each for
            /// names, dates, organization, notes, addresses and picture, and six for the property
            /// kinds.
            /// </summary>
            private Contact ReadContact(DataRow row)
            {
                Contact contact = new Contact(device);
                contact.TB = CFC.I(row, LFC.I(7540));
                contact.XG = row[LFC.I(7545)] is DBNull ? DateTime.MinValue : (DateTime)row[LFC.I(7545)];
                contact.SB = row[LFC.I(7566)] is DBNull ? DateTime.MinValue : (DateTime)row[LFC.I(7566)];
                ReadName(contact, PropertyKind.name);
                // Must follow ReadName, since the display name is built from the name parts that
                // ReadName sets.
                contact.SG = BuildDisplayName(contact);
                ReadDates(contact);
                ReadOrganization(contact);
                ReadNotes(contact, PropertyKind.note);
                ReadProperties(contact, PropertyKind.phone);
                ReadProperties(contact, PropertyKind.fax);
                ReadProperties(contact, PropertyKind.email);
                ReadProperties(contact, PropertyKind.website);
                ReadAddresses(contact);
                ReadProperties(contact, PropertyKind.instant_messaging);
                ReadProperties(contact, PropertyKind.profile);
                ReadPicture(contact);
                contact.AU();
                return contact;
            }
        }

        /// <summary>
        /// Static helpers that run a query on ZKK, with or without parameters, and shape the
        /// result.
        /// </summary>
        private class QueryRunner
        {
            public QueryRunner()
            {
            }

            public static List<object> GetColumnValues(ZKK database, string query, string column)
            {
                return GetColumnValues(database, query, null, column);
            }

            /// <summary>
            /// A null parameter array selects the parameterless call. A null table throws
            /// ArgumentException with a message built from the query, while a table with no rows
            /// gives an empty list. The named column must exist in the result, or row[column]
            /// throws.
            /// </summary>
            public static List<object> GetColumnValues(ZKK database, string query, SQLiteParameter[] parameters, string column)
            {
                List<object> values = new List<object>();
                DataTable table;
                if (parameters != null)
                {
                    table = database.I(query, parameters);
                }
                else
                {
                    table = database.I(query);
                }

                if (table != null)
                {
                    if (table.Rows != null)
                    {
                        if (table.Rows.Count > 0)
                        {
                            foreach (DataRow row in table.Rows)
                            {
                                values.Add(row[column]);
                            }
                        }
                    }

                    return values;
                }

                throw new ArgumentException(NFC.I(LFC.I(7656), query));
            }

            public static DataRowCollection GetRows(ZKK database, string query)
            {
                return GetRows(database, query, null);
            }

            /// <summary>
            /// Unlike GetColumnValues, a null table yields null instead of an exception, which is
            /// why every caller checks the result for null.
            /// </summary>
            public static DataRowCollection GetRows(ZKK database, string query, SQLiteParameter[] parameters)
            {
                DataTable table;
                if (parameters != null)
                {
                    table = database.I(query, parameters);
                }
                else
                {
                    table = database.I(query);
                }

                if (table != null)
                {
                    if (table.Rows != null)
                    {
                        return table.Rows;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// The SQL texts are produced by LFC.I once, when Queries is first used, and are then
        /// shared by every reader.
        /// </summary>
        private static class Queries
        {
            public static readonly string Contacts = LFC.I(7675);

            public static readonly string NameProperties = LFC.I(7911);

            public static readonly string Dates = LFC.I(8159);

            public static readonly string Organization = LFC.I(8349);

            public static readonly string Properties = LFC.I(8537);

            public static readonly string Addresses = LFC.I(8713);

            public static readonly string Picture = LFC.I(9025);

            public static readonly string Notes = LFC.I(9167);
        }

        /// <summary>
        /// Member names are sent as query parameter text through ToString(), so renaming a member
        /// changes the value the database is asked for.
        /// </summary>
        private enum PropertyKind
        {
            date,

            email,

            fax,

            instant_messaging,

            name,

            org_affiliation,

            phone,

            profile,

            note,

            website
        }

        /// <summary>
        /// Matched against row text by exact name in GetSubKind. none must stay the fallback, and
        /// because numeric strings parse by value, reordering members changes what such strings map
        /// to.
        /// </summary>
        private enum SubKind
        {
            none,

            aim,

            anniversary,

            bbm_pin,

            birthday,

            department,

            detail,

            facebook,

            given,

            google_talk,

            home,

            jobber,

            middle,

            mobile,

            msn,

            nickname,

            org_name,

            other,

            personal,

            prefix,

            skype,

            suffix,

            surname,

            title,

            tsx,

            twitter,

            work,

            yahoo_messenger
        }
    }
}
