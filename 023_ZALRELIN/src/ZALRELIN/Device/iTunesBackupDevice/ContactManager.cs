/*
 * Reads the address book of an iOS backup from its SQLite databases and exposes it as account,
 * group, contact and label lists. Load queues a single reusable LoadDBTask on the thread pool.
 * That task clears the manager's lists, has a ContactOperation query accounts, then contacts, then
 * groups, refills the lists and then fires the completion callbacks. ContactOperation turns each
 * database row into model objects and runs further queries per contact for multi-value properties,
 * group membership and pictures. An account cache lets it tag contacts and groups with their
 * account's name and type. The lists, the labels and syncState live on the manager and are written
 * from the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using SqliteParameter = System.Data.SQLite.SQLiteParameter;
using ContactLabelType = ZALRELIN.Device.iTunesBackup.Common.PropertyLabelId;
using System.IO;

using DORLAVIO.Localization;

using ZALRELIN.Device;

using ZALRELIN.Device.iTunesBackupDevice;
using ZALRELIN.Device.iTunesBackupDevice.Utility;
using ZALRELIN.Device.iTunesBackupDevice.Common;
using System.ComponentModel;
using System.Data;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// Owns one instance each of the account, group, contact and label lists for a device. It hands
    /// them out through both the explicit IContactManager properties and the public typed
    /// properties, so both views refer to the same objects. ClearAll and LoadCount return null
    /// rather than a task.
    /// </summary>
    class ContactManager : IContactManager, IMobileReadSync, IMobileClearAll
    {
        #region Const
        public const int DOWN_DELAY_UPDATETIME = 500;
        #endregion

        #region Fields
        ContactList contacts;
        ContactGroupList groups;
        ContactAccountList accounts;
        ContactPropertyLabelList labels;
        iTunesBackupDevice device;
        SyncState syncState;
        
        internal int lastDownLoadTime;
        #endregion
        
        #region Constructors and Destructors
        /// <summary>
        /// The lists start empty and are filled only when a load runs. Groups and contacts receive
        /// the manager itself, matching how ContactOperation later creates ContactGroup and Contact
        /// items with the manager.
        /// </summary>
        public ContactManager(iTunesBackupDevice device)
        {
            this.device = device;

            accounts = new ContactAccountList(device);
            groups = new ContactGroupList(this);
            contacts = new ContactList(this, device);
            labels = new ContactPropertyLabelList();
        }
        /// <summary>
        /// The finalizer calls Dispose(false), so anything placed under the disposing branch does
        /// not run from here.
        /// </summary>
        ~ContactManager()
        {
            Dispose(false);
        }
        public void Close()
        {           
 
        }
        /// <summary>
        /// Calling SuppressFinalize after Dispose(true) keeps the finalizer from running
        /// Dispose(false) again later.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        void Dispose(bool disposing)
        {
            if (disposing)
            {
     
            }
        }
        #endregion
        
        #region Properties
        IContactAccountList IContactManager.Accounts
        { get { return accounts; } }
        IContactGroupList IContactManager.Groups
        { get { return groups; } }
        IContactList IContactManager.Contacts
        { get { return contacts; } }
        IContactPropertyLabelList IContactManager.Labels
        { get { return labels; } }
        #endregion
             
        #region InternalProperties
        public iTunesBackupDevice Device
        {
            get
            {
                return device;
            }
        }
        /// <summary>
        /// Load sets this to Loading, and LoadDBTask sets it to Loaded or LoadFailed on the worker
        /// thread, so readers on other threads may see it change while a load is running.
        /// </summary>
        public SyncState SyncState
        {
            get
            {
                return syncState;
            }
        }
        /// <summary>
        /// Sum of the three list versions. A change in any of accounts, groups or contacts changes
        /// the total, but the sum alone cannot tell which list moved.
        /// </summary>
        public int SyncVersion
        {
            get
            {
                return accounts.SyncVersion + groups.SyncVersion + contacts.SyncVersion;
            }
        }
        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.WriteToPhone | MobileSyncSupports.ReadFromPhone;
            }
        }
        /// <summary>
        /// Flags combined with bitwise OR; callers test individual capabilities against this value.
        /// </summary>
        public ContactCapacitabilities Capacitabibities
        {
            get
            {
                return ContactCapacitabilities.Clear
                    | ContactCapacitabilities.Count
                    | ContactCapacitabilities.CountByCategory
                    | ContactCapacitabilities.HasTeleName;
            }
        }
        public ContactAccountList Accounts
        {
            get
            {
                return accounts;
            }
        }
        public ContactGroupList Groups
        {
            get
            {
                return groups;
            }
        }
        public ContactList Contacts
        {
            get
            {
                return contacts;
            }
        }
        public ContactPropertyLabelList Labels
        {
            get
            {
                return labels;
            }
        }
        #endregion

        #region Load
        /// <summary>
        /// 异步加载，可能存在问题
        /// </summary>
        LoadDBTask loadTask = null;
        /// <summary>
        /// 读取联系人
        /// </summary>
        /// <param name="completed">完成回调方法</param>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // syncState becomes Loading before any branch, so every call marks the manager as
            // loading, even one that only attaches to a run already in progress. The first call
            // creates the single LoadDBTask that every later call reuses. Its handlers are cleared
            // after each firing, so each caller's callback fires once for the run it joined.
            syncState = SyncState.Loading;
            if (loadTask == null)
            {
                // The first task is built with this caller's handler and userState. Later calls
                // only attach their handler, so the task keeps the userState given here.
                loadTask = new LoadDBTask(this, device, completed, userState);
                ThreadPool.QueueUserWorkItem(state => { loadTask.Execute(); }, null);
                return loadTask;
            }

            if (this.syncState == SyncState.Loading)
            {
                // While the earlier run has not completed, the new callback is attached to it and
                // no second execution is queued.
                if (!loadTask.IsCompleted)
                {
                    loadTask.SyncComplete += completed;
                    return loadTask;
                }
            }
            // Once the previous run has completed, the same task object is executed again with the
            // new callback attached, and the lists are cleared and refilled from the database.
            loadTask.SyncComplete += completed;
            ThreadPool.QueueUserWorkItem(state => { loadTask.Execute(); });
            return loadTask;
        }
        /// <summary>
        /// Returns null, so callers get no task and no callback from this method.
        /// </summary>
        public IAsyncTask LoadCount(SyncCompletedHandler callback)
        {
            return null;
        }
        #endregion

        /// <summary>
        /// task
        /// </summary>
        /// <remarks> 
        /// fix bug about confilict while clicking sync button twice.</remarks>
        private class LoadDBTask : AsyncExecuteTask
        {
            #region private field
            /// <summary>
            /// manager and device come from Load. The three lists receive the query results inside
            /// OnExecute and are then copied into the manager's lists. operation is rebuilt on
            /// every execution.
            /// </summary>
            ContactManager manager;
            iTunesBackupDevice device;
            List<Contact> contacts;
            List<ContactGroup> groups;
            List<ContactAccount> accounts;
            ContactOperation operation;
            bool isLoad = false;
            bool isReDownLoad = false;
            /// <summary>
            /// Lock object private to this task. Because Load may queue the same task again, it
            /// keeps two executions from overlapping while they clear the lists and query the
            /// databases.
            /// </summary>
            private object syncObj = new object();
            #endregion

            #region Constructors and Destructors
            /// <summary>
            /// Passes null for the first base argument together with userState and the completion
            /// handler; the lists start empty until OnExecute replaces them.
            /// </summary>
            public LoadDBTask(ContactManager mananger, iTunesBackupDevice device, SyncCompletedHandler complete, object userState)
                : base(null, userState, complete)
            {
                this.manager = mananger;
                this.device = device;
                this.contacts = new List<Contact>();
                this.groups = new List<ContactGroup>();
                this.accounts = new List<ContactAccount>();
            }
            #endregion

            #region event
            /// <summary>
            /// Forwards subscriptions to the base class's complete delegate, which FireComplete
            /// invokes; Load uses it to attach callbacks to an existing task.
            /// </summary>
            public event SyncCompletedHandler SyncComplete
            {
                add{complete += value;}
                remove{complete -= value;}
            }
            #endregion

            #region destructor
            /// <summary>
            /// Drops this task's own list references when it is finalized; the manager's lists are
            /// not touched.
            /// </summary>
            ~LoadDBTask()
            {
                groups = null;
                accounts = null;
                contacts = null;
            }
            #endregion

            #region protected methods
            /// <summary>
            /// A run clears the manager's lists and reads accounts, contacts and groups from the
            /// backup databases. It then copies them into the manager's lists and marks each list
            /// Loaded. Any exception from the database layer or the conversions lands in the catch,
            /// which records the failure and sets LoadFailed. In both outcomes FireComplete runs
            /// from the finally block.
            /// </summary>
            protected override void OnExecute()
            {
                try
                {
                    // In music mode the databases are not read: success is reported and the
                    // manager's lists keep whatever they held before.
                    if (device.IsMusicMode)
                    {
                        this.isLoad = true;
                        this.SyncResult = IOSUtils.SyncSucceedResult;
                        manager.syncState = SyncState.Loaded;
                        return;
                    }

                    #region load addressbook from db file.                                                            
                    //use same operation. because of management cost.
                    lock (syncObj)
                    {
                        // The ContactOperation constructor throws ArgumentException when either
                        // backup database file is missing, which sends the run to the catch with
                        // state LoadFailed.
                        this.operation = new ContactOperation(this, manager, device);

                        // Clearing happens before the queries, so if a query fails the manager is
                        // left with empty lists rather than its previous contents.
                        this.manager.Groups.ListClear();
                        this.manager.Contacts.ListClear();
                        this.manager.Accounts.Clear();
                        
                        // Accounts are read first. GetContacts then fills the allAccounts cache
                        // with its own account query, and SelectGroups reuses that cache.
                        this.accounts = this.operation.SelectAccounts(SelectDataKind.All);
                        this.contacts = this.operation.GetContacts(SelectDataKind.All);
                        this.groups = this.operation.SelectGroups(SelectDataKind.All);
                    }

                    // Success is recorded and the manager's state set to Loaded before the results
                    // are copied into the manager's lists.
                    this.isLoad = true;
                    this.SyncResult = IOSUtils.SyncSucceedResult;

                    manager.syncState = SyncState.Loaded;

                    // Accounts go in through Add, while groups and contacts use ListAdd. Each
                    // list's own sync state is set to Loaded once its items are in.
                    foreach (ContactAccount item in accounts)
                    {
                        manager.Accounts.Add(item);
                    }
                    manager.Accounts.SetSyncState(SyncState.Loaded);

                    foreach (ContactGroup item in groups)
                    {
                        manager.Groups.ListAdd(item);
                    }
                    manager.groups.SetSyncState(SyncState.Loaded);

                    foreach (Contact item in contacts)
                    {
                        manager.Contacts.ListAdd(item);
                    }
                    manager.contacts.SetSyncState(SyncState.Loaded);
                    #endregion

                    //close db
                    this.operation.DisconnectDB();                   

                    // in case those events as ItemModified;
                    manager.Groups.AcceptChanges();
                    manager.Contacts.AcceptChanges();                                      
                }
                catch (Exception ex)
                {
                    // ErrorText keeps only the exception message; the same text is also written to
                    // the error log.
                    this.SyncResult = IOSUtils.SyncFailedResult;
                    this.ErrorText = ex.Message;
                    manager.syncState = SyncState.LoadFailed;
                    Loger.WriteLine("Read DB Failed：" + ErrorText, LogerLevel.Error);
                }
                finally
                {
                    // Runs after success, after failure and after the music-mode early return, so
                    // every attached callback is invoked once per execution.
                    this.FireComplete();
                }
            }
 
            /// <summary>
            /// After the base class has raised completion, subtracting the delegate from itself
            /// leaves complete empty. Callbacks from this run are therefore not invoked again when
            /// Load executes the task a second time.
            /// </summary>
            protected override void SyncCompleted(SyncCompletedEventArgs e)
            {
                base.SyncCompleted(e);
                this.complete -= this.complete;
            }
            #endregion
             
            #region class ContactOperation
            /// <summary>
            /// Reader over the two backup databases for one execution: addressHelper serves the
            /// address book queries and imageHelper the picture queries. Its converters build model
            /// objects from rows and fetch each contact's extra properties with one query per
            /// property kind, so a load issues several queries for every contact. DisconnectDB must
            /// come after all conversions, because they keep using the helpers.
            /// </summary>
            class ContactOperation
            {
                #region Fields
                SqliteHelper addressHelper;
                SqliteHelper imageHelper;
                ContactManager manager;
                /// <summary>
                /// Cache of all accounts, looked up by ID when contacts and groups are converted;
                /// GetContacts or SelectGroups fills it on first use.
                /// </summary>
                List<ContactAccount> allAccounts;
                LoadDBTask task;
                List<string> accountNameList;// ||这个字段与后面的GetAccountName()方法有关。
                iTunesBackupDevice device;
                /// <summary>
                /// Number of accounts in the current SelectAccounts pass whose type text is the
                /// localized Other Account label; it marks where that trailing block starts.
                /// </summary>
                int otherAccountCount;
                #endregion

                #region Constructors and Destructors
                /// <summary>
                /// Both database files must exist; otherwise ArgumentException is thrown before any
                /// helper is opened.
                /// </summary>
                public ContactOperation(LoadDBTask task, ContactManager manager, iTunesBackupDevice device)
                {
                    if (!File.Exists(device.BackupDiretoryInfo.ContactDBFullPath)
                        || !File.Exists(device.BackupDiretoryInfo.ContactImageDBFullPath))
                    {
                        throw new ArgumentException("The path of ContactDB does't exit!");
                    }

                    this.addressHelper = new SqliteHelper(device.BackupDiretoryInfo.ContactDBFullPath);
                    this.imageHelper = new SqliteHelper(device.BackupDiretoryInfo.ContactImageDBFullPath);
                    this.manager = manager;
                    this.task = task;
                    this.accountNameList = new List<string>();
                    this.device = device;
                }
                #endregion

                #region operation public methods
                /// <summary>
                /// Picks the ABPerson query for the requested scope, makes sure the account cache
                /// exists, and converts every row with ConvertToContact. Errors are written to
                /// debug output and rethrown, so one failing contact fails the whole load and no
                /// partial list is returned. A null row collection yields an empty list.
                /// </summary>
                public List<Contact> GetContacts(SelectDataKind kind)
                {
                    string sql = string.Empty;
                    switch (kind)
                    {
                        case SelectDataKind.All:
                            sql = ContactSql.GetBaseInfo_ABPerson;
                            break;
                        case SelectDataKind.ExcepectLocal:
                            sql = ContactSql.GetInfoExpLocal_ABPerson;
                            break;
                        case SelectDataKind.OnlyLocal:
                            sql = ContactSql.GetLocalInfo_ABPerson;
                            break;
                    }

                    List<Contact> items = new List<Contact>();
                    try
                    {
                        if (allAccounts == null)
                        {
                            // Like every SelectAccounts call, this resets accountNameList and
                            // otherAccountCount before numbering duplicate account names again.
                            allAccounts = SelectAccounts(SelectDataKind.All, false);
                        }
                        // get all sqlitedata that readed from file.
                        DataRowCollection collection = SqliteMethods.GetDatarows(addressHelper, sql);
                        int j = 0;
                        if (collection != null)
                        {
                            foreach (DataRow item in collection)
                            {
                                j++;
                                Contact contact = ConvertToContact(item);
                                items.Add(contact);
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        Debug.WriteLine("Get Contacts: " + ex.Message);
                        throw;
                    }
                    return items;
                }
                /// <summary>
                /// Public entry used by OnExecute; it passes showProgress as true.
                /// </summary>
                public List<ContactAccount> SelectAccounts(SelectDataKind kind)
                {
                    return SelectAccounts(kind, true);
                }
                /// <summary>
                /// Builds the account list for the requested scope and uses the iOS4 query set when
                /// the OS major version is 4 or lower. The iOS4 queries return null as syncTag, so
                /// the syncTag test in ConvertToAccount never matches their rows.
                /// </summary>
                private List<ContactAccount> SelectAccounts(SelectDataKind kind, bool showProgress)
                {
                    accountNameList.Clear();
                    otherAccountCount = 0;

                    string sql = string.Empty;
                    if (device.DeviceInfo.OSVersionCode.Major <= 4)
                    {
                        switch (kind)
                        {
                            case SelectDataKind.All:
                                sql = ContactSql.iOS4_SelectAllAccount;
                                break;
                            case SelectDataKind.ExcepectLocal:
                                sql = ContactSql.iOS4_SelectOtherAccount;
                                break;
                            case SelectDataKind.OnlyLocal:
                                sql = ContactSql.iOS4_SelectLocalAccount;
                                break;
                        }
                    }
                    else
                    {
                        switch (kind)
                        {
                            case SelectDataKind.All:
                                sql = ContactSql.SelectAllAccount;
                                break;
                            case SelectDataKind.ExcepectLocal:
                                sql = ContactSql.SelectOtherAccount;
                                break;
                            case SelectDataKind.OnlyLocal:
                                sql = ContactSql.SelectLocalAccount;
                                break;
                        }
                    }

                    List<ContactAccount> accounts = new List<ContactAccount>();
                    try
                    {
                        Loger.WriteLine(sql, LogerLevel.Debug);

                        DataRowCollection collection = SqliteMethods.GetDatarows(addressHelper, sql);
                        int j = 0;
                        if (collection != null)
                        {
                            foreach (DataRow item in collection)
                            {
                                j++;
                                ContactAccount account = ConvertToAccount(item);
                                // Accounts whose type text equals the localized Other Account
                                // label are appended at the end. Every other account is inserted
                                // just before that trailing block, which keeps database order
                                // inside each part. Example: rows Phone A, Other B, iCloud C give
                                // [A], then [A, B] with otherAccountCount 1, then C goes to index
                                // 2 - 1 = 1, giving [A, C, B].
                                if (account.Type == ML.GetText("INF_OtherAccount", "Other Account"))
                                {
                                    accounts.Add(account);
                                    otherAccountCount++;
                                }
                                else
                                {
                                    accounts.Insert(accounts.Count - otherAccountCount, account);
                                }                                
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        Loger.WriteLine(ex.Message, LogerLevel.Error);
                        throw;
                    }
                    return accounts;
                }
                /// <summary>
                /// Reads groups for the requested scope after making sure the account cache exists.
                /// Each row is converted with ConvertToGroup, and its id and name are logged at
                /// debug level.
                /// </summary>
                public List<ContactGroup> SelectGroups(SelectDataKind kind)
                {
                    string sql = string.Empty;
                    switch (kind)
                    {
                        case SelectDataKind.All:                            
                            sql = ContactSql.GetGroups_ABGroup;
                            break;
                        case SelectDataKind.ExcepectLocal:
                            sql = ContactSql.SelectExpLocGroups;
                            break;
                        case SelectDataKind.OnlyLocal:
                            sql = ContactSql.SelectLocalGroups;
                            break;
                    }
                    List<ContactGroup> items = new List<ContactGroup>();
                    try
                    {
                        if (allAccounts == null)
                        {
                            allAccounts = SelectAccounts(SelectDataKind.All, false);
                        }
                        
                        DataRowCollection collection = SqliteMethods.GetDatarows(addressHelper, sql);
                        int j = 0;
                        if (collection != null)
                        {
                            foreach (DataRow item in collection)
                            {
                                j++;
                                ContactGroup group = ConvertToGroup(item);
                                Loger.WriteLine(group.Id.ToString() + "---" + group.Name, LogerLevel.Debug);
                                items.Add(group);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.WriteLine(ex.Message, LogerLevel.Error);
                        // As in GetContacts, group errors propagate, so a bad group row makes the
                        // whole load fail.
                        throw ex;
                    }
                    return items;
                }
                /// <summary>
                /// drop datatable
                /// </summary>
                public void DisconnectDB()
                {
                    // Closes each helper once and sets it to null, so a second call does nothing;
                    // any query issued afterwards would find null helpers.
                    if(this.addressHelper != null)
                    {
                        this.addressHelper.Close();
                        this.addressHelper = null;
                    }
                    if(this.imageHelper != null)
                    {
                        this.imageHelper.Close();
                        this.imageHelper = null;
                    }
                }
                #endregion

                #region private methods
                /// <summary>
                /// Builds a group from an ABGroup row, tags it with its account through the cache,
                /// and loads its member ids with one query per group. The lookup expects every
                /// StoreID to be in allAccounts; otherwise Find returns null and reading Name
                /// throws, failing the load.
                /// </summary>
                ContactGroup ConvertToGroup(DataRow row)
                {
                    string tempName = IOSUtils.SafeGetStr(row, "Name");
                    Loger.WriteLine(tempName, LogerLevel.Debug);
                    ContactGroup item = new ContactGroup(manager, tempName);
                    item.Id = IOSUtils.SafeGetInt(row, "id");
                    // KeyModify takes the form Group/<id>, for example Group/7 for row 7.
                    item.Record.KeyModify = "Group/" + item.Id;

                    item.AccountId = IOSUtils.SafeGetInt(row, "StoreID");
                    ContactAccount account = allAccounts.Find(delegate(ContactAccount i) { return i.ID == item.AccountId; });
                    item.AccountName = account.Name;
                    item.AccountType = account.Type;

                    // get member id list by groupid
                    string sqlMembers = string.Format(ContactSql.GetMembersByGroupId_ABGroupMembers, item.Id);
                    List<object> members = SqliteMethods.GetObjList(addressHelper, sqlMembers, "id");
                    // Member ids are stored as decimal strings, so a member_id of 12 becomes "12";
                    // MemberCount counts the same rows.
                    item.Record.members = members.ConvertAll(delegate(object obj) { return Convert.ToInt32(obj).ToString(); });
                    item.MemberCount = members.Count;

                    // Accepting changes marks the freshly built group as unmodified.
                    item.AcceptChanges();
                    return item;
                }
                /// <summary>
                /// Maps an ABStore row to an account. A syncTag holding both "http" and "facebook"
                /// returns early with an account that cannot be added to. Otherwise the numeric
                /// Type decides: 0 is the device's local store, 1 is Exchange, and any other value
                /// is classified from the external identifier. CanAdd is true only for the local
                /// type.
                /// </summary>
                ContactAccount ConvertToAccount(DataRow row)
                {
                    ContactAccount item = new ContactAccount();
                    item.Kind = AccountKind.Address;
                    item.ID = IOSUtils.SafeGetInt(row, "id");
                    Loger.WriteLine(item.ID.ToString(), LogerLevel.Debug);
                    string name = IOSUtils.SafeGetStr(row, "Name");
                    string extIdentify = IOSUtils.SafeGetStr(row, "exIdentify");
                    int type = IOSUtils.SafeGetInt(row, "Type");

                    #region Judge Facebook Account
                    // distinguish facebook account by syncTag.
                    if (!(row["syncTag"] is DBNull))
                    {
                        string stringValue = row["syncTag"].ToString();
                        if(stringValue.Contains("http") && stringValue.Contains("facebook"))
                        {
                            item.Type = GetAccountType(AccountType.Facebook);
                            item.Name = GetAccountName("Facebook");
                            item.CanAdd = false;
                            return item;
                        }
                    }
                    #endregion

                    switch (type)
                    {
                        case 0:
                            item.Type = GetAccountType(AccountType.Phone);
                            item.Kind = AccountKind.iPhone;
                            // The local account is named Local directly and recorded in
                            // accountNameList without going through GetAccountName, so a later
                            // GetAccountName("Local") call would get a suffix.
                            item.Name = "Local";
                            accountNameList.Add(item.Name);
                            break;
                        case 1:
                            item.Type = GetAccountType(AccountType.Exchange);
                            // The store Name gets an _Exchange suffix and is made unique; for
                            // example, two stores named Work give Work_Exchange and
                            // Work_Exchange_1.
                            item.Name = GetAccountName(name + "_Exchange");
                            break;
                        default:
                            string email = string.Empty;
                            AccountType parsedType;
                            try
                            {
                                // Parsing errors, such as Substring failures in the 5.x parser,
                                // are logged and turn the account into Other with no email.
                                parsedType = CutIdentifierStr(extIdentify, out email);
                            }
                            catch (Exception ex)
                            {
                                Loger.WriteLine("ConvertToAccount:" + ex.Message, LogerLevel.Error);
                                email = string.Empty;
                                parsedType = AccountType.Other;
                            }
                            item.Type = GetAccountType(parsedType);
                            // A parsed email becomes the account name as is and is not recorded in
                            // accountNameList. Otherwise the localized type text is the base name,
                            // for example Gmail, then Gmail_1 for the next such account.
                            if (!string.IsNullOrEmpty(email))
                            {
                                item.Name = email;
                            }
                            else
                            {
                                item.Name = GetAccountName(item.Type);
                            }
                            break;
                    }
                    // Compares localized type strings, so CanAdd is true only for accounts
                    // classified as Phone.
                    item.CanAdd = (item.Type == GetAccountType(AccountType.Phone)) ? true : false;
                    return item;
                }
                /// <summary>
                /// Chooses the parser by device major version: 5 uses the 5.x parser, 6 and 7 use
                /// the 6.x parser, and any other version gives Other with an empty email.
                /// </summary>
                AccountType CutIdentifierStr(string identifier,out string email)
                {                    
                    switch (device.Version.Major)
                    {
                        case 5:
                            return CutIdentifierStr5x(identifier, out email);
                        case 6:
                        case 7:
                            return CutIdentifierStr6x(identifier, out email);
                        default:
                            email = string.Empty;
                            return AccountType.Other;
                    }
                }
                AccountType CutIdentifierStr6x(string identifier, out string email)
                {
                    AccountType type = AccountType.Other;
                    email = String.Empty;
                    if (identifier.Contains("/carddavhome/"))
                    {
                        type = AccountType.iCloud;
                    }
                    else
                    {
                        string[] items = identifier.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        if (identifier.Contains("carddav/"))
                        {
                            string domain = string.Empty;
                            foreach (string item in items)
                            {
                                // %40 is tried before %2540 in each segment. A segment with no
                                // text between the marker and its last dot is skipped.
                                if (item.Contains("%40"))
                                {
                                    int index = item.IndexOf("%40");
                                    int lastIndex = item.LastIndexOf(".");
                                    if (index + 3 < lastIndex)
                                    {
                                        domain = item.Substring(index + 3, lastIndex - index - 3);
                                        email = item.Replace("%40", "@");
                                        break;
                                    }
                                }
                                if (item.Contains("%2540"))
                                {
                                    int index = item.IndexOf("%2540");
                                    int lastIndex = item.LastIndexOf(".");
                                    if (index + 5 < lastIndex)
                                    {
                                        domain = item.Substring(index + 5, lastIndex - index - 5);
                                        email = item.Replace("%2540", "@");
                                        break;
                                    }
                                }
                            }
                            // Only gmail and aol domains are recognised here; any other domain
                            // keeps Other but still returns the email.
                            if (!string.IsNullOrEmpty(domain))
                            {
                                if (domain.ToLower().Contains("gmail"))
                                {
                                    type = AccountType.Google;
                                }
                                else if (domain.ToLower().Contains("aol"))
                                {
                                    type = AccountType.Aol;
                                }
                            }
                        }
                    }
                    return type;
                }
                /// <summary>
                /// 5.x
                /// </summary>
                /// <param name="identifier"></param>
                /// <param name="email"></param>
                /// <returns></returns>
                AccountType CutIdentifierStr5x(string identifier, out string email)
                {
                    // Only http and https identifiers are parsed; anything else is Other with no
                    // email. The host after the first @ is read up to the next slash, and a
                    // dot-separated label equal to icloud, ignoring case, makes the type iCloud.
                    // The user part before the @ must hold an encoded at sign. It supplies the
                    // email and, unless the type is already iCloud, a yahoo, aol or gmail match on
                    // the lowercase text from the marker onward.
                    AccountType type = AccountType.Other;
                    #region new method.
                    if(identifier.StartsWith("http://") || identifier.StartsWith("https://"))
                    {
                        // When @ or the following slash is missing, IndexOf returns -1 and
                        // Substring throws; ConvertToAccount catches this and uses Other.
                        int indexAn = identifier.IndexOf("@");
                        string beforeAnStr = identifier.Substring(0, indexAn);
                        string afterAnStr = identifier.Substring(indexAn + 1);
                        afterAnStr = afterAnStr.Substring(0, afterAnStr.IndexOf("/"));
                        string[] tokens = afterAnStr.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string item in tokens)
                            {
                                if (item.ToLower() == "icloud")
                                {
                                    type = AccountType.iCloud;
                                    break;
                                }
                            }

                            // Replacing the scheme with null removes it, leaving only the user
                            // part.
                            beforeAnStr = beforeAnStr.Replace("http://", null);
                            beforeAnStr = beforeAnStr.Replace("https://", null);
                            string signAt = string.Empty;
                            if(beforeAnStr.Contains("%2540"))
                            {
                                signAt = beforeAnStr.Substring(beforeAnStr.IndexOf("%2540")).ToLower();
                                email = beforeAnStr.Replace("%2540", "@");
                            }
                            else if(beforeAnStr.Contains("%40"))
                            {
                                signAt = beforeAnStr.Substring(beforeAnStr.IndexOf("%40")).ToLower();
                                email = beforeAnStr.Replace("%40", "@");
                            }
                            else
                            {
                                email = string.Empty;
                                Debug.WriteLine("jdoe Unknown Email Format：" + beforeAnStr);
                                // A user part with no encoded '@' is treated as an error here;
                                // ConvertToAccount then records the account as Other.
                                throw new ArgumentException("jdoe Unknown Email Format：" + beforeAnStr);
                            }

                            
                            // The tests run in the order yahoo, aol, gmail and the first matching
                            // substring wins; no match leaves Other.
                            if (!string.IsNullOrEmpty(signAt) 
                                && type != AccountType.iCloud)
                            {
                                if (signAt.Contains("yahoo"))
                                {
                                    type = AccountType.Yahoo;
                                }
                                else if (signAt.Contains("aol"))
                                {
                                    type = AccountType.Aol;
                                }
                                else if (signAt.Contains("gmail"))
                                {
                                    type = AccountType.Google;
                                }                                          
                            }
                            return type;
                    }
                    email = string.Empty;
                    return AccountType.Other;
                    #endregion   
                }

                /// <summary>
                /// 1.属性，2.子属性
                /// </summary>
                string SetLabel(string label)
                {
                    // Labels wrapped in _$!< and >!$_ are built in. Their inner text is mapped
                    // through DBGetLabelType, and when it is recognised or equals Other, that
                    // label type's integer is returned as a decimal string without registering it.
                    // Unrecognised inner text is returned bare and registered with CheckAdd.
                    // Unwrapped labels are returned as stored, an empty one becoming the localized
                    // Other text, and are also registered with CheckAdd.
                    string labelString = string.Empty;
                    if (label.StartsWith(@"_$!<") && label.EndsWith(@">!$_"))
                    {
                        string str = label.Replace(@"_$!<", null);
                        str = str.Replace(@">!$_", null);
                        ContactLabelType t = ContactPropertyLabelList.DBGetLabelType(str);
                        if(t != ContactLabelType.Unknown ||  str == "Other")
                        {
                            labelString = ((int)t).ToString();
                        }
                        else
                        { 
                            labelString = str;
                            manager.Labels.CheckAdd(labelString);
                        }  
                        return labelString;
                    }
                    if(string.IsNullOrEmpty(label))
                    {
                        labelString = ML.GetText("INF_Other", "Other");
                    }
                    else
                    {
                        labelString = label;
                    }
                    manager.Labels.CheckAdd(labelString);
                    return labelString;
                }

                /// <summary>
                /// 设置联系人属性 6.0
                /// </summary>
                /// <param name="contact"></param>
                /// <param name="kind"></param>
                void SetNormalProperties(Contact contact,PropertyKind kind)
                {
                    // Reads the ABMultiValue rows of one property kind for the contact and files
                    // each label/value item under the matching collection. KeyModify is
                    // kind/contactId/identifier, for example 3/42/0 for a phone number of contact
                    // 42 with identifier 0. Ring tone rows are not kept as items: each non-empty
                    // value is appended to RingTone with a trailing slash, so values a and b add
                    // a/b/. Other kinds throw, and every error is logged and rethrown, which fails
                    // the contact and the load.
                    try
                    {
                        List<SqliteParameter> sqlParams = new List<SqliteParameter>();
                        sqlParams.Add(new SqliteParameter("@recordId", contact.Id));
                        sqlParams.Add(new SqliteParameter("@property", (int)kind));
                        DataRowCollection collection = SqliteMethods.GetDatarows(addressHelper, ContactSql.GetDates_ABMultiValue, sqlParams.ToArray());
                        if (collection != null)
                        {
                            foreach (DataRow item in collection)
                            {
                                Contact.ContactNormalProperty ct = ConvertToNormalItem(item);
                                int uID = IOSUtils.SafeGetInt(item, "identifier");
                                switch (kind)
                                {
                                    case PropertyKind.Url:
                                        ct.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)PropertyKind.Url, contact.Id, uID);
                                        contact.Websites.Add(ct);
                                        break;
                                    case PropertyKind.EmailAddress:
                                        ct.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)PropertyKind.EmailAddress, contact.Id, uID);
                                        contact.Emails.Add(ct);
                                        break;
                                    case PropertyKind.PhoneNumber:
                                        ct.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)PropertyKind.PhoneNumber, contact.Id, uID);
                                        contact.PhoneNumbers.Add(ct);
                                        break;
                                    case PropertyKind.RelatedName:
                                        ct.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)PropertyKind.RelatedName, contact.Id, uID);
                                        contact.RelatedContacts.Add(ct);
                                        break;
                                    case PropertyKind.RingTone:
                                        if (!string.IsNullOrEmpty(ct.Value))
                                        {
                                            contact.RingTone += (ct.Value + "/");
                                        }
                                        break;
                                    default:
                                        throw new ArgumentException(kind.ToString() + ":SetNormalProperties");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.WriteLine("SetNormalProperties:" + ex.Message + "--" + kind.ToString(), LogerLevel.Error);
                        throw ex;
                    }
                }

                /// <summary>
                /// The label goes through SetLabel, so built-in labels become numeric strings; the
                /// item Id is the ABMultiValue UID.
                /// </summary>
                Contact.ContactNormalProperty ConvertToNormalItem(DataRow row)
                {
                    string label = IOSUtils.SafeGetStr(row, "label");
                    string value = IOSUtils.SafeGetStr(row, "value");
                    string labelStr = SetLabel(label);
                    Contact.ContactNormalProperty item = new Contact.ContactNormalProperty(labelStr, value);
                    item.Id = IOSUtils.SafeGetInt(row, "UID");
                    return item;
                }
                /// <summary>
                /// Reads the date values (property 12) for the contact. Each non-null value is read
                /// as a float and cut to whole seconds for IOSUtils.DateTimeFrom2001, and the
                /// entry's key is 12/contactId/identifier. Errors are only logged, so a bad row
                /// ends date reading for that contact without failing the load.
                /// </summary>
                void SetContactDates(Contact contact)
                {
                    try
                    {
                        List<SqliteParameter> sqlParams = new List<SqliteParameter>();
                        sqlParams.Add(new SqliteParameter("@recordId", contact.Id));
                        sqlParams.Add(new SqliteParameter("@property", (int)PropertyKind.Date));
                        DataRowCollection collection = SqliteMethods.GetDatarows(addressHelper, ContactSql.GetDates_ABMultiValue, sqlParams.ToArray());
                        if (collection != null)
                        {
                            foreach (DataRow item in collection)
                            {
                                if (!(item["value"] is DBNull))
                                {
                                    float singleTemp = Convert.ToSingle(item["value"]);
                                    DateTime dt = IOSUtils.DateTimeFrom2001((long)singleTemp);

                                    string l = IOSUtils.SafeGetStr(item, "label");
                                    int labelid = IOSUtils.SafeGetInt(item, "identifier");

                                    string labelStr = SetLabel(l);

                                    Contact.ContactDateProperty ct = new Contact.ContactDateProperty(labelStr, dt);
                                    ct.Record.KeyModify = string.Format("12/{0}/{1}", contact.Id, labelid);
                                    contact.Dates.Add(ct);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.WriteLine(ex.Message + "SetContactDates", LogerLevel.Error);
                    }
                }
                /// <summary>
                /// Adds one group reference for each ABGroupMembers row where the contact is the
                /// member, then accepts the changes. There is no catch here, so a query failure
                /// propagates out of ConvertToContact.
                /// </summary>
                void GetGroupsBymemId(Contact contact)
                {
                    string sql = string.Format(ContactSql.GetGroupsByMemberId_ABGroupMembers, contact.Id);

                    DataRowCollection collection = SqliteMethods.GetDatarows(addressHelper, sql);
                    if (collection != null)
                    {
                        foreach (DataRow item in collection)
                        {
                            int gId = IOSUtils.SafeGetInt(item, "id");
                            Contact.ContactGroupProperty ct = new Contact.ContactGroupProperty(contact);
                            ct.GroupId = gId;
                            contact.Groups.Add(ct);
                        }
                    }
                    contact.Groups.AcceptChanges();
                }
                /// <summary>
                /// Handles the three property kinds whose details live in ABMultiValueEntry
                /// sub-entries keyed by the row's UID: street addresses, instant messaging and
                /// social profiles. Errors, including the throw for an unexpected kind, are logged
                /// and swallowed. The remaining rows of that kind are skipped for this contact, but
                /// the load continues.
                /// </summary>
                void SetAddresses(Contact contact, PropertyKind kind)
                {
                    try
                    {
                        List<SqliteParameter> sqlParams = new List<SqliteParameter>();
                        sqlParams.Add(new SqliteParameter("@recordId", contact.Id));
                        sqlParams.Add(new SqliteParameter("@property", (int)kind));
                        DataRowCollection collection = SqliteMethods.GetDatarows(addressHelper, ContactSql.GetDates_ABMultiValue, sqlParams.ToArray());
                        if (collection != null)
                        {
                            foreach (DataRow item in collection)
                            {
                                string label = IOSUtils.SafeGetStr(item, "label");
                                int uID = IOSUtils.SafeGetInt(item, "UID");
                                int identifier = IOSUtils.SafeGetInt(item, "identifier");
                                switch (kind)
                                {
                                    case PropertyKind.StreetAddress:
                                        string labelStr = SetLabel(label);
                                        Contact.AddressProperty ct = new Contact.AddressProperty(labelStr);
                                        ct.Id = uID;
                                        ct.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)PropertyKind.StreetAddress, contact.Id, identifier);

                                        string sql = string.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, uID);
                                        DataRowCollection subCollection = SqliteMethods.GetDatarows(addressHelper, sql);
                                        if (subCollection != null)
                                        {
                                            foreach (DataRow sub in subCollection)
                                            {
                                                string subLabel = IOSUtils.SafeGetStr(sub, "label");
                                                string subValue = IOSUtils.SafeGetStr(sub, "value");
                                                // Sub-entry labels are compared case-sensitively
                                                // with enum member names, so the key text must be
                                                // exactly City, Country, Street, ZIP, State or
                                                // CountryCode. State goes to Province, CountryCode
                                                // goes to ExtendedData, and any other key is
                                                // ignored.
                                                if (subLabel == SubPropertyKind.City.ToString())
                                                {
                                                    ct.City = subValue;
                                                }
                                                else if (subLabel == SubPropertyKind.Country.ToString())
                                                {
                                                    ct.Country = subValue;
                                                }
                                                else if (subLabel == SubPropertyKind.Street.ToString())
                                                {
                                                    ct.Street = subValue;
                                                }
                                                else if (subLabel == SubPropertyKind.ZIP.ToString())
                                                {
                                                    ct.PostalCode = subValue;
                                                }
                                                else if (subLabel == SubPropertyKind.State.ToString())
                                                {
                                                    ct.Province = subValue;
                                                }
                                                else if (subLabel == SubPropertyKind.CountryCode.ToString())
                                                {
                                                    ct.ExtendedData = subValue;
                                                }
                                            }
                                        }
                                        contact.Addresses.Add(ct);
                                        break;
                                    case PropertyKind.IM:
                                        string imLabel = SetLabel(label);
                                        string imValue = IOSUtils.SafeGetStr(item, "value");
                                        Contact.ContactIMProperty im = new Contact.ContactIMProperty(imLabel, imValue);
                                        im.Id = uID;
                                        im.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)PropertyKind.IM, contact.Id, identifier);

                                        string imsql = string.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, uID);
                                        DataRowCollection imsubCollection = SqliteMethods.GetDatarows(addressHelper, imsql);
                                        if (imsubCollection != null)
                                        {
                                            foreach (DataRow sub in imsubCollection)
                                            {
                                                string subLabel = IOSUtils.SafeGetStr(sub, "label");
                                                string subValue = IOSUtils.SafeGetStr(sub, "value");
                                                                                                
                                                // For IM rows the service key sets both Name and
                                                // ServiceProvider, and the username key replaces the
                                                // row's value; the compared names are the lowercase
                                                // service and username.
                                                if (subLabel == SubPropertyKind.service.ToString())
                                                {
                                                    if (im.Name != subValue)
                                                    {
                                                        im.Name = subValue;
                                                    }
                                                    im.ServiceProvider = subValue;
                                                }
                                                else if (subLabel == SubPropertyKind.username.ToString())
                                                {
                                                    im.Value = subValue;
                                                }
                                            }
                                        }
                                        contact.IMAddresses.Add(im);
                                        break;
                                    // 社交网站
                                    case PropertyKind.Social:
                                        // Social rows start with an empty value and get no
                                        // KeyModify. The service, url and username keys fill
                                        // ServiceProvider, Value and Name, and the result is
                                        // stored as an IM property in SocialMedias.
                                        string socialLabel = SetLabel(label);
                                        Contact.ContactIMProperty social = new Contact.ContactIMProperty(socialLabel, string.Empty);
                                        social.Id = uID;
                                        string socialsql = string.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, uID);
                                        DataRowCollection socialsubCollection = SqliteMethods.GetDatarows(addressHelper, socialsql);
                                        if (socialsubCollection != null)
                                        {
                                            foreach (DataRow sub in socialsubCollection)
                                            {
                                                string subLabel = IOSUtils.SafeGetStr(sub, "label");
                                                string subValue = IOSUtils.SafeGetStr(sub, "value");
                                                if (subLabel == SubPropertyKind.service.ToString())
                                                {
                                                    social.ServiceProvider = subValue;
                                                }
                                                else if (subLabel == SubPropertyKind.url.ToString())
                                                {
                                                    social.Value = subValue;
                                                }
                                                else if (subLabel == SubPropertyKind.username.ToString())
                                                {
                                                    social.Name = subValue;
                                                }
                                            }
                                        }
                                        contact.SocialMedias.Add(social);
                                        break;
                                    default:
                                        throw new ArgumentException("Who can tell me what the hell is this kind of " + kind.ToString());
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.WriteLine("SelectAddresses:" + ex.Message, LogerLevel.Error);
                    }
                }
               /// <summary>
                /// 放弃使用ios在零时文件中产生的联系人头像
                /// </summary>
                /// <param name="contact"></param>
                void GetImageData(Contact contact)
                {
                    // The thumbnail table is tried first, and its first non-null blob wins; the
                    // full-size image table is queried only when none is found. Any error,
                    // including a value that is not a byte array, is logged, and the contact keeps
                    // whatever picture was set before the error.
                    try
                    {
                        string sql = string.Format(ContactSql.GetThumbImg, contact.Id);
                        List<object> data = SqliteMethods.GetObjList(imageHelper, sql, "data");

                        bool isBreak = false;  
                        if(data.Count > 0)
                        {
                            for (int i = 0; i < data.Count; i++)
                            {
                                if (!(data[i] is DBNull))
                                {
                                   isBreak = true;                                                                         
                                   contact.PictureData = (byte[])data[i];
                                   break;
                                }
                            }
                        }
                        
                        if(!isBreak)
                        {
                            string sqlEx = string.Format(ContactSql.GetSrcImg, contact.Id);
                            List<object> dataEx = SqliteMethods.GetObjList(imageHelper, sqlEx, "data");
                            if (dataEx.Count > 0)
                            {
                                for (int i = 0; i < dataEx.Count; i++)
                                {
                                    if (!(dataEx[i] is DBNull))
                                    {
                                        contact.PictureData = (byte[])dataEx[i];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.WriteLine("获取联系人头像：" + ex.Message, LogerLevel.Error);
                    }
                }
                /// <summary>
                /// Builds a contact from an ABPerson row in a fixed order: account tag, names and
                /// times, nickname and note, birthday and other dates, organization, then phones
                /// and the other multi-value properties, groups, addresses, IM, social profiles and
                /// picture. Several of these steps run queries. Only SetNormalProperties and
                /// GetGroupsBymemId let errors escape; the others log and continue.
                /// </summary>
                Contact ConvertToContact(DataRow row)
                {
                    Contact item = new Contact(manager);
                    item.AccountId = IOSUtils.SafeGetInt(row, "accountId");
                    // As in ConvertToGroup, the contact's StoreID must be in allAccounts, or
                    // reading Name from the null lookup result throws.
                    ContactAccount account = allAccounts.Find(delegate(ContactAccount i) { return i.ID == item.AccountId; });
                    item.AccountName = account.Name;
                    item.AccountType = account.Type;

                    // Null timestamps become DateTime.MinValue; otherwise the stored integer
                    // seconds are converted by IOSUtils.DateTimeFrom2001.
                    item.CreateTime = (row["createTime"] is DBNull)
                        ? DateTime.MinValue
                        : IOSUtils.DateTimeFrom2001(Convert.ToInt64(row["createTime"]));
                    item.FamilyName = IOSUtils.SafeGetStr(row, "Last");
                    item.FamilyPronunciation = IOSUtils.SafeGetStr(row, "LastPro");
                    item.GivenName = IOSUtils.SafeGetStr(row, "First");
                    item.GivenPronunciation = IOSUtils.SafeGetStr(row, "FirstPro");
                    item.Id = IOSUtils.SafeGetInt(row, "id");
                    item.MiddleName = IOSUtils.SafeGetStr(row, "Middle");
                    item.MiddlePronunciation = IOSUtils.SafeGetStr(row, "MiddlePro");
                    item.ModifiedTime = (row["modifyTime"] is DBNull)
                        ? DateTime.MinValue
                        : IOSUtils.DateTimeFrom2001(Convert.ToInt64(row["modifyTime"]));
                    item.Prefix = IOSUtils.SafeGetStr(row, "Prefix");
                    item.Suffix = IOSUtils.SafeGetStr(row, "Suffix");

                    string nickName = IOSUtils.SafeGetStr(row, "Nickname");
                    if (!string.IsNullOrEmpty(nickName))
                    {
                        item.NickNames.Add(nickName);
                    }
                    string note = IOSUtils.SafeGetStr(row, "note");
                    if (!string.IsNullOrEmpty(note))
                    {
                        item.Notes.Add(note);
                    }
                    // The birthday is read as a float, cut to whole seconds and added under the
                    // localized Birthday label, and Record.hasBirthday is set.
                    if (!(row["Birthday"] is DBNull))
                    {
                        float birthdayValue = Convert.ToSingle(row["Birthday"]);
                        DateTime birthday = IOSUtils.DateTimeFrom2001((long)birthdayValue);
                        item.Dates.Add(ML.GetText("INF_Birthday", "Birthday"), birthday);
                        item.Record.hasBirthday = true;
                    }
                    SetContactDates(item);

                    string organization = IOSUtils.SafeGetStr(row, "org");
                    string department = IOSUtils.SafeGetStr(row, "depart");
                    string jobTitle = IOSUtils.SafeGetStr(row, "JobTitle");
                    // One organization entry, labelled with the localized Work text, is created
                    // when any of organization, department or job title is present; empty fields
                    // stay empty strings.
                    if (!string.IsNullOrEmpty(organization) || !string.IsNullOrEmpty(department) || !string.IsNullOrEmpty(jobTitle))
                    {
                        Contact.OrganizationProperty org = new Contact.OrganizationProperty(ML.GetText("INF_Work", "Work"), organization, string.Empty);
                        org.Title = jobTitle;
                        org.Department = department;
                        item.Organizations.Add(org);
                    }

                    SetNormalProperties(item, PropertyKind.PhoneNumber);
                    SetNormalProperties(item, PropertyKind.EmailAddress);
                    SetNormalProperties(item, PropertyKind.Url);
                    SetNormalProperties(item, PropertyKind.RingTone);
                    SetNormalProperties(item, PropertyKind.RelatedName);
                    GetGroupsBymemId(item);
                    SetAddresses(item, PropertyKind.StreetAddress);
                    SetAddresses(item, PropertyKind.IM);
                    SetAddresses(item, PropertyKind.Social);
                    GetImageData(item);

                    // A contact's KeyModify is its row id alone, for example 42. Accepting changes
                    // on each listed collection and then on the contact makes a freshly loaded
                    // contact start with no pending modifications.
                    item.Record.KeyModify = item.Id.ToString();
                    item.Emails.AcceptChanges();
                    item.PhoneNumbers.AcceptChanges();
                    item.IMAddresses.AcceptChanges();
                    item.Sips.AcceptChanges();
                    item.Addresses.AcceptChanges();
                    item.Organizations.AcceptChanges();
                    item.Websites.AcceptChanges();
                    item.NickNames.AcceptChanges();
                    item.Notes.AcceptChanges();
                    item.Dates.AcceptChanges();
                    item.AcceptChanges();
                    return item;
                }
                /// <summary>
                /// Maps the internal account type to its localized display text. This text is what
                /// ConvertToAccount stores and what SelectAccounts and CanAdd compare.
                /// </summary>
                string GetAccountType(AccountType type)
                {
                    switch (type)
                    {
                        case AccountType.Aol:
                            return ML.GetText("INF_AOLAccount", "Aol");
                        case AccountType.Exchange:
                            return ML.GetText("INF_ExchangeAccount", "Exchange");
                        case AccountType.Google:
                            return ML.GetText("INF_GmailAccount", "Gmail");
                        case AccountType.iCloud:
                            return ML.GetText("INF_iCloudAccount", "iCloud");
                        case AccountType.Other:
                            return ML.GetText("INF_OtherAccount", "Other Account");
                        case AccountType.Phone:
                            return ML.GetText("INF_PhoneAccount", "iDevice");
                        case AccountType.Yahoo:
                            return ML.GetText("INF_YahooAccount", "Yahoo");
                        case AccountType.Facebook:
                            return ML.GetText("INF_FacebookAccount", "Facebook");
                        default:
                            return ML.GetText("INF_OtherAccount", "Other Account");
                    }
                }
                /// <summary>
                /// Returns the name unchanged the first time it is seen in this pass, otherwise the
                /// first free name_n counting from 1. For example, Gmail, Gmail, Gmail give Gmail,
                /// Gmail_1, Gmail_2. Every returned name is recorded in accountNameList.
                /// </summary>
                string GetAccountName(string name)
                {
                    if (!accountNameList.Contains(name))
                    {
                        accountNameList.Add(name);
                        return name;
                    }
                    int index = 1;
                    while (true)
                    {
                        string newName = name + "_" + index.ToString();
                        if (!accountNameList.Contains(newName))
                        {
                            accountNameList.Add(newName);
                            return newName;
                        }
                        index++;
                    }
                }
                #endregion
            }
            #endregion

            enum PropertyKind : int
            {
                Unknown = -1,                
                PhoneNumber = 3,  //电话 
                EmailAddress = 4, //邮箱
                StreetAddress = 5,//街道
                Date = 12,        //日期
                IM = 13,          //即时通讯
                RingTone = 16,    //铃音
                Url = 22,         //网址
                RelatedName = 23, //相关人
                Social = 46,      //社交网站，[3.0版本即时通信字段](未知)
            }
            /// <summary>
            /// Only the member names matter in this code: SetAddresses compares them, through
            /// ToString, with the sub-entry key text.
            /// </summary>
            public enum SubPropertyKind : int
            {
                username = 0,  //用户名
                service = 1,   //服务名
                url = 2,       //网址
                Country = 3,   //国家           
                Street = 4,    //街道
                ZIP = 5,       //邮编
                State = 6,     //省
                City = 7,      //市
                CountryCode = 8, //国家代码
            }
            /// <summary>
            /// Internal classification of accounts; GetAccountType turns each value into the
            /// localized display text that accounts actually store.
            /// </summary>
            enum AccountType : int
            {
                Phone = 0,    //iPhone本地联系人                 
                iCloud = 1,
                Facebook = 2,      //非点对点
                Exchange = 3,
                Google = 4,
                Yahoo = 5,
                Aol = 6,  
                Other = 7,
            }
            /// <summary>
            /// Selects the query variant: all records, records outside the local store (store Type
            /// other than 0), or only the local store. OnExecute always asks for All.
            /// </summary>
            enum SelectDataKind : int
            {
                All = 0,           //所有                   
                ExcepectLocal = 1, //除了iPhone本地联系人
                OnlyLocal = 2,     //仅iPhone
            }
 
            class SqliteMethods
            {
                public static List<object> GetObjList(SqliteHelper sqlHelper,string sql, string param)
                {                    
                    return GetObjList(sqlHelper, sql, null, param);
               }
                /// <summary>
                /// Runs the query, with parameters when given, and returns the value of column
                /// param from each row in order. A null table throws ArgumentException naming the
                /// SQL; an empty result gives an empty list.
                /// </summary>
                public static List<object> GetObjList(SqliteHelper sqlHelper, string sql, SqliteParameter[] sqlParams, string param)
                {
                    List<object> list = new List<object>();
                    DataTable dt;
                    if (sqlParams != null)
                    {
                        dt = sqlHelper.ExecuteDataTable(sql, sqlParams);
                    }
                    else
                    {
                        dt = sqlHelper.ExecuteDataTable(sql);                      
                    }
                    if (dt == null)
                    {
                        throw new ArgumentException("获取列表失败！: " + sql);
                    }
                    if (dt.Rows != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            list.Add(row[param]);
                        }                        
                    }
                    return list;                    
                }

                public static  System.Data.DataRowCollection GetDatarows(SqliteHelper sqlHelper, string sql)
                {
                    return GetDatarows(sqlHelper, sql, null);
                }
                /// <summary>
                /// Works like GetObjList but returns the rows themselves, and returns null instead
                /// of throwing when the table is null; callers test for null.
                /// </summary>
                public static System.Data.DataRowCollection GetDatarows(SqliteHelper sqlHelper, string sql, SqliteParameter[] sqlParams)
                {
                    DataTable dt;
                    if (sqlParams != null)
                    {
                        dt = sqlHelper.ExecuteDataTable(sql, sqlParams);
                    }
                    else
                    {
                        dt = sqlHelper.ExecuteDataTable(sql);
                    }
                    if (dt != null && dt.Rows != null)
                    {
                        return dt.Rows;
                    }                    
                    return null;

                }
            }   
            class ContactSql
            {
                /// <summary>
                /// ABPerson rows joined to their store. LEFT JOIN keeps people whose StoreID
                /// matches no store, and the scope variants filter on the store Type, where 0 is
                /// the local store.
                /// </summary>
                public static string GetBaseInfo_ABPerson = "SELECT a.ROWID as id, First, Last, Middle, FirstPhonetic as FirstPro, MiddlePhonetic as MiddlePro, LastPhonetic as LastPro, Organization as org, Department as depart, Note as note, Kind, Birthday, JobTitle, Nickname, Prefix, Suffix, FirstSort, LastSort, CreationDate as createTime, ModificationDate as modifyTime, a.ExternalIdentifier as exIdentify, StoreID as accountId, DisplayName as displayName, a.ExternalModificationTag as exModifyTag, a.ExternalUUID as uuid, FirstSortSection as firstSec, LastSortSection as lastSec, FirstSortLanguageIndex as firstIndex, LastSortLanguageIndex as lastIndex, PersonLink, ImageURI as uri, IsPreferredName, b.Name as storeName, b.Type as storeType FROM ABPerson a LEFT JOIN ABStore b ON a.StoreID = b.ROWID ";
                public static string GetInfoExpLocal_ABPerson = GetBaseInfo_ABPerson + " WHERE b.Type != 0";
                public static string GetLocalInfo_ABPerson = GetBaseInfo_ABPerson + " WHERE b.Type = 0";
                /// <summary>
                /// Selects stores that own at least one person or group. In SelectAllAccount the
                /// added OR Type = 0 sits outside the parenthesised condition, so local stores are
                /// returned even when empty, and ORDER BY Type puts them first.
                /// </summary>
                static string GetAccounts = "SELECT ROWID as id, Name, ExternalIdentifier as exIdentify, Type, ConstraintsPath as path, ExternalModificationTag as tag, ExternalSyncTag as syncTag FROM ABStore WHERE (ROWID in (SELECT StoreID FROM ABPerson) OR ROWID in (SELECT StoreID FROM ABGroup)) ";
                public static string SelectLocalAccount = GetAccounts + " AND Type = 0";
                public static string SelectOtherAccount = GetAccounts + " AND Type != 0";
                public static string SelectAllAccount = GetAccounts + " OR Type = 0 ORDER BY Type";
                //iOS4
                static string iOS4_GetAccounts = "SELECT ROWID as id, Name, ExternalIdentifier as exIdentify, Type, ConstraintsPath as path, ExternalModificationTag as tag, null as syncTag FROM ABStore WHERE (ROWID in (SELECT StoreID FROM ABPerson) OR ROWID in (SELECT StoreID FROM ABGroup)) ";
                /// <summary>
                /// The iOS4 variants differ only in returning null for syncTag.
                /// </summary>
                public static string iOS4_SelectLocalAccount = iOS4_GetAccounts + " AND Type = 0";
                public static string iOS4_SelectOtherAccount = iOS4_GetAccounts + " AND Type != 0";
                public static string iOS4_SelectAllAccount = iOS4_GetAccounts + " OR Type = 0 ORDER BY Type";

                /// <summary>
                /// Groups joined to their store; ConvertToGroup uses StoreID to look up the owning
                /// account in the cache.
                /// </summary>
                public static string GetGroups_ABGroup = "SELECT a.ROWID as id, a.Name, a.ExternalIdentifier as exIdentify, StoreID, ExternalUUID as uuid, a.ExternalModificationTag as tag, b.Name as storeName, b.Type as storeType FROM ABGroup a LEFT JOIN ABStore b ON a.StoreID = b.ROWID ";
                public static string SelectLocalGroups = GetGroups_ABGroup + " WHERE b.Type = 0";
                public static string SelectExpLocGroups = GetGroups_ABGroup + "WHERE b.Type != 0";

                public static string GetMembersByGroupId_ABGroupMembers = "SELECT member_id as id FROM ABGroupMembers WHERE group_id = {0}";
                public static string GetGroupsByMemberId_ABGroupMembers = "SELECT UID, group_id as id FROM ABGroupMembers WHERE member_id = {0}";
                /// <summary>
                /// One query serves phone numbers, emails, URLs, ring tones, related names,
                /// addresses, IM, social profiles and dates, chosen by the property number; labels
                /// come from ABMultiValueLabel through the label row id.
                /// </summary>
                public static string GetDates_ABMultiValue = "SELECT UID, a.value as value, a.identifier as identifier, b.value as label FROM ABMultiValue a LEFT JOIN ABMultiValueLabel b ON a.label = b.rowid " +
                                            "WHERE a.record_id = @recordId AND a.property = @property ";    //电话，邮箱，网址,地址，日期
                public static string GetALLSubProperties_ABMultiValueEntry = "SELECT b.value as label, a.value as value FROM ABMultiValueEntry a LEFT JOIN ABMultiValueEntryKey b ON a.key = b.rowid ";
                public static string GetSubPropertiesByUID_ABMultiValueEntry = GetALLSubProperties_ABMultiValueEntry + " WHERE a.parent_id = {0}";
                /// <summary>
                /// The picture queries run against the image database, with the contact's row id as
                /// record_id.
                /// </summary>
                public static string GetThumbImg = "SELECT data FROM ABThumbnailImage WHERE record_id = {0}";
                public static string GetSrcImg = "SELECT data FROM ABFullSizeImage WHERE record_id = {0}";
            }    
        }
        
        #region ClearAll
		/// <summary>
		/// Returns null, so no clear task is started and no callback fires.
		/// </summary>
		public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
		{
			return null;
		}
		#endregion
    }
}
