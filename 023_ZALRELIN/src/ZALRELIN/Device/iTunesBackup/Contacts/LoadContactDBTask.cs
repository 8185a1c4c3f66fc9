/*
 * Loads an iTunes backup's contact databases into a ContactManager as a background task. OnWork
 * opens the address book, image and account SQLite files through the nested ContactOperation, then
 * reads stores (accounts), groups and people in that order. It adds each item to the owner's
 * collections and marks it unchanged. ContactOperation turns each row into a model object, running
 * further per-contact queries for multi-valued fields, group membership and pictures, and caches
 * the full account list so groups and contacts can carry account name and type. ContactSql holds
 * the query text, and SqliteMethods runs queries and returns row collections or single-column
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Diagnostics;

using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.iTunesBackup.Common;
using WUL.Localization;


namespace ZALRELIN.Device.iTunesBackup.Contacts
{
    /// <summary>
    /// AsyncTask whose work is a single pass over the backup's contact databases; progress is
    /// reported through five IncStep calls and completion through FireCompleted(true).
    /// </summary>
    internal class LoadContactDBTask : AsyncTask
    {
        /// <summary>
        /// Manager that supplies the device (for database paths and OS version) and receives the
        /// loaded accounts, groups and contacts.
        /// </summary>
        private ContactManager owner = null;
        /// <summary>
        /// Chooses which stores' data is read; only All clears the owner's collections first, the
        /// other kinds append to what is already there.
        /// </summary>
        private SelectDataKind dataKind;

        /// <summary>
        /// 构造函数，同步数据
        /// </summary>
        public LoadContactDBTask(ContactManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        protected override bool OnWork(object workUserState)
        {

            // The using block closes all three database connections when loading ends or throws.
            // The constructor throws ArgumentException if the address or image database file is
            // missing, before anything in the owner has been cleared.
            using (ContactOperation operation = new ContactOperation(this, owner))
            {
                // A full reload empties the owner's contacts, groups and accounts so the database
                // becomes their only source; without this, a second run would add every item
                // again.
                if (dataKind == SelectDataKind.All)
                {
                    owner.Contacts.ListClear();
                    owner.Groups.ListClear();
                    owner.Accounts.Clear();
                }

                // Accounts are read here with progress shown; GetContacts and SelectGroups
                // separately build their own cached full account list for tagging, whatever kind
                // this call used.
                List<ContactAccount> accts = operation.SelectAccounts(dataKind);
                this.IncStep();
                foreach (ContactAccount account in accts)
                {
                    owner.Accounts.Add(account);
                }
                // Accounts are marked ready before groups load, separately from groups and
                // contacts, whose states are set only after the connections close.
                owner.Accounts.SetSyncState(SyncState.OrigReady);
                this.IncStep();

                List<ContactGroup> groups = operation.SelectGroups(dataKind);
                this.IncStep();
                foreach (ContactGroup group in groups)
                {
                    owner.Groups.ListAdd(group);
                    group.AcceptChanges();
                }
                this.IncStep();

                // Contacts come last; each contact row triggers its own set of sub-queries for
                // multi-values, group links, sub-entries and pictures.
                List<Contact> contacts = operation.GetContacts(dataKind);
                this.IncStep();
                foreach (Contact contact in contacts)
                {
                    owner.Contacts.ListAdd(contact);
                    contact.AcceptChanges();
                }
            }

            // 数据文件读取完成
            owner.Groups.SetSyncState(SyncState.OrigReady);
            // Groups and contacts are flagged OrigReady only after the using block has closed the
            // databases.
            owner.Contacts.SetSyncState(SyncState.OrigReady);
            // 调用基类方法表示任务完成
            this.FireCompleted(true);

            // Returns true after firing completion; any exception from loading leaves this method
            // before FireCompleted runs.
            return true;
        }

        #region 属性
        /// <summary>
        /// Path of the main address book database in the backup, the one every person, group, store
        /// and multi-value query runs against.
        /// </summary>
        private string AddressDBPath
        {
            get { return owner.Device.BackupDiretoryInfo.ContactDBFullPath; }
        }

        /// <summary>
        /// Image database path; ContactOperation requires this file to exist and reads thumbnails
        /// and full-size pictures from it.
        /// </summary>
        private string AddressImageDBPath
        {
            get { return owner.Device.BackupDiretoryInfo.ContactImageDBFullPath; }
        }

        /// <summary>
        /// Account database path; when it is empty no account helper is opened and SelectAccounts
        /// returns an empty list.
        /// </summary>
        private string AccountDBPath
        {
            get { return owner.Device.BackupDiretoryInfo.ContactAccountDBFullPath; }
        }
        #endregion

        #region 内部类
        #region ContactOperation
        /// <summary>
        /// Owns the three SQLite connections for one load and converts rows into ContactAccount,
        /// ContactGroup and Contact objects. Its fields hold the cached full account list and the
        /// per-call account name list, so one instance serves one load.
        /// </summary>
        private class ContactOperation : IDisposable
        {
            /// <summary>
            /// Connections to the address, image and account databases; addressHelper also serves
            /// the store and group queries, accountHelper only the account-description lookup.
            /// </summary>
            SqliteHelper addressHelper, imageHelper, accountHelper;

            ContactManager manager = null;
            /// <summary>
            /// Full account list loaded lazily by GetContacts or SelectGroups and used to copy
            /// account name and type onto each group and contact by store ID.
            /// </summary>
            List<ContactAccount> allAccounts = null;
            LoadContactDBTask task = null;
            /// <summary>
            /// Names already handed out during the current SelectAccounts call; GetAccountName
            /// appends _1, _2 and so on to keep names unique within it.
            /// </summary>
            List<string> accountNameList = null;
            /// <summary>
            /// Device OS version; its major number picks how an account's external identifier is
            /// parsed.
            /// </summary>
            System.Version version = null;

            /// <summary>
            /// Count of accounts typed as Other Account collected so far in SelectAccounts, used to
            /// insert every other account in front of them.
            /// </summary>
            int otherAccountCount = 0;

            /// <summary>
            /// Checks that the address and image files exist before opening anything, so a missing
            /// file fails with no connection open. The account database is optional: an empty path
            /// leaves accountHelper null.
            /// </summary>
            public ContactOperation(LoadContactDBTask task, ContactManager manager)
            {
                if (!File.Exists(task.AddressDBPath) || !File.Exists(task.AddressImageDBPath))
                {
                    throw new ArgumentException("The path of ContactDB does't exit!");
                }
                if (!string.IsNullOrEmpty(task.AddressDBPath))
                    addressHelper = new SqliteHelper(task.AddressDBPath);
                if (!string.IsNullOrEmpty(task.AccountDBPath))
                    accountHelper = new SqliteHelper(task.AccountDBPath);
                imageHelper = new SqliteHelper(task.AddressImageDBPath);

                this.manager = manager;
                this.task = task;
                accountNameList = new List<string>();

                version = manager.Device.Version;
            }

            /// <summary>
            /// Finalizer path that closes any connection still open if Dispose was not called.
            /// </summary>
            ~ContactOperation()
            {
                Dispose(false);
            }

            /// <summary>
            /// Closes connections and suppresses finalization; since each helper is nulled after
            /// closing, a second call does nothing.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            public void Dispose(bool disposing)
            {
                // Each helper is checked and nulled on its own, so a partly built instance still
                // closes whatever it opened.
                if (addressHelper != null)
                {
                    addressHelper.Close();
                    addressHelper = null;
                }
                if (imageHelper != null)
                {
                    imageHelper.Close();
                    imageHelper = null;
                }
                if (accountHelper != null)
                {
                    accountHelper.Close();
                    accountHelper = null;
                }
            }

            #region select
            /// <summary>
            /// Chooses the person query by kind: All reads every ABPerson row, ExcludeLocal keeps
            /// people whose store Type is not 0 and OnlyLocal those whose store Type is 0. Each row
            /// becomes a fully populated Contact through ConvertToContact.
            /// </summary>
            public List<Contact> GetContacts(SelectDataKind kind)
            {
                // This initial value covers any kind value not listed in the switch.
                string sql = ContactSql.GetBaseInfo_ABPerson;
                switch (kind)
                {
                    case SelectDataKind.All:
                        sql = ContactSql.GetBaseInfo_ABPerson;
                        break;
                    case SelectDataKind.ExcludeLocal:
                        sql = ContactSql.GetInfoExpLocal_ABPerson;
                        break;
                    case SelectDataKind.OnlyLocal:
                        sql = ContactSql.GetLocalInfo_ABPerson;
                        break;
                }

                List<Contact> contacts = new List<Contact>();
                try
                {
                    // ConvertToContact looks accounts up by store ID, so the complete list is
                    // loaded once here without progress steps, whatever kind this call was given.
                    if (allAccounts == null)
                    {
                        allAccounts = SelectAccounts(SelectDataKind.All, false);

                    }

                    DataRowCollection dRows = SqliteMethods.GetDatarows(addressHelper, sql);
                    int rowsCount = 0;
                    // A null row collection, returned when the helper gave no table, yields an
                    // empty list.
                    if (dRows != null)
                    {
                        foreach (DataRow dRow in dRows)
                        {
                            ++rowsCount;
                            Contact contact = ConvertToContact(dRow);
                            contacts.Add(contact);
                        }
                    }
                }
                catch (Exception err)
                {
                    Debug.WriteLine("Get Contacts: " + err.Message);
                    // Any failure, including one in a single contact's sub-queries, is rethrown as
                    // ArgumentException carrying the original message, which ends the whole load.
                    throw new ArgumentException("Get Contacts: " + err.Message);
                }

                return contacts;
            }

            /// <summary>
            /// Public form that reports progress; the private overload lets internal callers load
            /// accounts silently.
            /// </summary>
            public List<ContactAccount> SelectAccounts(SelectDataKind kind)
            {
                return this.SelectAccounts(kind, true);
            }

            /// <summary>
            /// Builds the account list from ABStore rows, keeping accounts whose type text is Other
            /// Account at the end. Example: rows Local, Other, Gmail give Local, Gmail, Other,
            /// because Gmail is inserted at Count minus otherAccountCount, 2 minus 1 = 1.
            /// </summary>
            private List<ContactAccount> SelectAccounts(SelectDataKind kind, bool showProgress)
            {
                List<ContactAccount> accounts = new List<ContactAccount>();

                // Resetting the name list and the Other counter makes each call independent; names
                // are unique only within one call.
                accountNameList.Clear();

                otherAccountCount = 0;
                // Without an account database no stores are read at all and the result is empty.
                if (accountHelper != null)
                {

                    string sql = string.Empty;
                    // The extended queries join ABAccount to fetch AccountIdentifier; they are
                    // used only when the account database opened and the address database has an
                    // ABAccount table.
                    bool accountExists = accountHelper.DataBaseExists && addressHelper.TableExists("ABAccount");
                    if (accountExists)
                    {
                        switch (kind)
                        {
                            case SelectDataKind.All:
                                sql = ContactSql.SelectAllAccountEx;
                                break;
                            case SelectDataKind.ExcludeLocal:
                                sql = ContactSql.SelectOtherAccountEx;
                                break;
                            case SelectDataKind.OnlyLocal:
                                sql = ContactSql.SelectLocalAccountEx;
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
                            case SelectDataKind.ExcludeLocal:
                                sql = ContactSql.SelectOtherAccount;
                                break;
                            case SelectDataKind.OnlyLocal:
                                sql = ContactSql.SelectLocalAccount;
                                break;
                        }
                    }


                    try
                    {
                        DataRowCollection dRows = SqliteMethods.GetDatarows(addressHelper, sql);
                        int rowsCount = 0;
                        if (dRows != null)
                        {
                            foreach (DataRow dRow in dRows)
                            {
                                ++rowsCount;
                                ContactAccount account = ConvertToAccount(dRow, accountExists);
                                // Compares against the same localized text that GetAccountType
                                // returns for Other, so the grouping holds in any UI language.
                                if (account.Type == ML.GetText("INF_OtherAccount", "Other Account"))
                                {
                                    accounts.Add(account);
                                    otherAccountCount++;
                                }
                                else
                                {
                                    // Inserting before the Other block keeps named accounts in row
                                    // order ahead of every Other account.
                                    accounts.Insert(accounts.Count - otherAccountCount, account);
                                }
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        Loger.WriteLine(err.Message, LogLevel.EXCEPTION);
                        // Logged then rethrown, so an account failure stops the load.
                        throw err;
                    }
                }

                return accounts;
            }

            /// <summary>
            /// Same kind filtering as GetContacts but over ABGroup joined to ABStore; each row
            /// becomes a ContactGroup with its member IDs.
            /// </summary>
            public List<ContactGroup> SelectGroups(SelectDataKind kind)
            {
                string sql = string.Empty;
                switch (kind)
                {
                    case SelectDataKind.All:
                        sql = ContactSql.GetGroups_ABGroup;
                        break;
                    case SelectDataKind.ExcludeLocal:
                        sql = ContactSql.SelectExpLocGroups;
                        break;
                    case SelectDataKind.OnlyLocal:
                        sql = ContactSql.SelectLocalGroups;
                        break;
                }

                List<ContactGroup> groups = new List<ContactGroup>();
                try
                {
                    // ConvertToGroup needs the full account list for name and type lookup, so it
                    // is loaded here when not cached yet.
                    if (allAccounts == null)
                    {
                        allAccounts = SelectAccounts(SelectDataKind.All, false);

                    }

                    DataRowCollection dRows = SqliteMethods.GetDatarows(addressHelper, sql);
                    int rowsCount = 0;
                    if (dRows != null)
                    {
                        foreach (DataRow dRow in dRows)
                        {
                            ++rowsCount;
                            ContactGroup group = ConvertToGroup(dRow);
                            groups.Add(group);
                        }
                    }
                }
                catch (Exception err)
                {
                    Loger.WriteLine(err.Message, LogLevel.EXCEPTION);
                    throw err;
                }

                return groups;
            }

            /// <summary>
            /// The record key is 'Group/' plus the row ID, e.g. ID 7 gives 'Group/7'. Members come
            /// from ABGroupMembers and are kept as string IDs, with MemberCount equal to the number
            /// of member rows found.
            /// </summary>
            private ContactGroup ConvertToGroup(DataRow row)
            {
                string name = row.SafeGetStr("Name");
                ContactGroup contactGroup = new ContactGroup(this.manager, name);

                contactGroup.Id = row.SafeGetInt("id");
                contactGroup.Record.Key = "Group/" + contactGroup.Id;
                contactGroup.AccountId = row.SafeGetInt("StoreID");

                // A group whose store ID matches no loaded account keeps its account name and type
                // unset.
                ContactAccount account = allAccounts.Find(delegate(ContactAccount a) { return a.ID == contactGroup.AccountId; });
                if (account != null)
                {
                    contactGroup.AccountName = account.Name;
                    contactGroup.AccountType = account.Type;
                }

                // The group ID is an int read from the row and formatted into the query text.
                string sql = string.Format(ContactSql.GetMembersByGroupId_ABGroupMembers, contactGroup.Id);

                List<object> memList = SqliteMethods.GetObjList(addressHelper, sql, "id");
                // 便于查询，存储成“、”格式
                contactGroup.Record.members = memList.ConvertAll<string>(delegate(object obj) { return Convert.ToInt32(obj).ToString(); });

                contactGroup.MemberCount = memList.Count;
                contactGroup.AcceptChanges();
                return contactGroup;
            }

            /// <summary>
            /// Converts an ABStore row. Kind starts as Remote and only the Type 0 branch changes it
            /// to Local. Facebook stores are detected first by syncTag and return early, without a
            /// UUID. Type 1 is Exchange; any other type is classified by parsing exIdentify
            /// according to the OS version. A description from the account database, when found, is
            /// preferred as the name.
            /// </summary>
            private ContactAccount ConvertToAccount(DataRow row, bool accountExists)
            {
                ContactAccount account = new ContactAccount();
                account.Kind = AccountKind.Remote;

                account.ID = row.SafeGetInt("id");
                string name = row.SafeGetStr("Name");
                string exIdentify = row.SafeGetStr("exIdentify");
                string accountId = string.Empty;
                string accountDesc = string.Empty;

                if (accountExists)
                {
                    // AccountIdentifier is a column only of the extended query, hence the
                    // accountExists check.
                    accountId = row.SafeGetStr("AccountIdentifier");
                    if (!string.IsNullOrEmpty(accountId) && accountHelper != null)
                    {
                        // 读取账户描述作为账户名称
                        try
                        {
                            // Parameterised lookup of the account's description by its identifier;
                            // any error is ignored and the name falls back to generated text.
                            accountDesc = Convert.ToString(accountHelper.ExecuteScalar(
                                "select ZACCOUNTDESCRIPTION as accountdesc from ZACCOUNT WHERE ZIDENTIFIER=@UUID",
                                new SQLiteParameter[] { new SQLiteParameter("@UUID", accountId) }));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // Store Type: 0 is handled as the on-device store and 1 as Exchange; every other
                // value goes to identifier parsing.
                int type = row.SafeGetInt("Type");
                // 检查是否为FB账户（Facebook不是自动生成账户形式，所以需判断）
                if (row["syncTag"] is DBNull == false)
                {
                    // A syncTag containing both 'http' and 'facebook' marks the store as Facebook;
                    // CanAdd is false and the name goes through GetAccountName, so a second such
                    // store becomes Facebook_1.
                    string tag = row["syncTag"].ToString();
                    if (tag.Contains("http") && tag.Contains("facebook"))
                    {
                        account.Type = GetAccountType(AccountType.Facebook);
                        account.Name = GetAccountName("Facebook");
                        account.CanAdd = false;
                        return account;
                    }
                }

                switch (type)
                {
                    case 0:
                        account.Type = GetAccountType(AccountType.Phone);
                        account.Kind = AccountKind.Local;
                        // The local account name is fixed text, recorded in the name list so a
                        // later generated 'Local' would get a suffix.
                        account.Name = "Local";
                        accountNameList.Add(account.Name);
                        break;

                    case 1:
                        account.Type = GetAccountType(AccountType.Exchange);

                        if (!string.IsNullOrEmpty(accountDesc))
                        {
                            account.Name = accountDesc;
                        }
                        else
                        {
                            // Without a description the store name gets an '_Exchange' suffix and
                            // is de-duplicated, e.g. store name 'Work' gives 'Work_Exchange', then
                            // 'Work_Exchange_1' for a second one.
                            account.Name = GetAccountName(name + "_Exchange");
                        }

                        break;

                    default:
                        string email = string.Empty;
                        AccountType parsedType;
                        try
                        {
                            // Dispatches on OS version; only the 5.x parser throws, and that case
                            // is caught below.
                            parsedType = CutIdentifierStr(exIdentify, out email);
                        }
                        catch (ArgumentException)
                        {
                            // A 5.x identifier whose user part has no encoded '@' is recorded as Other.
                            email = string.Empty;
                            parsedType = AccountType.Other;
                        }
                        account.Type = GetAccountType(parsedType);
                        if (!string.IsNullOrEmpty(accountDesc))
                        {
                            account.Name = accountDesc;
                        }
                        else
                        {
                            // When no email was extracted, the localized type text becomes the
                            // base name, e.g. with default texts two Gmail stores without emails
                            // get 'Gmail' and 'Gmail_1'.
                            if (string.IsNullOrEmpty(email))
                                account.Name = GetAccountName(account.Type);
                            else
                                account.Name = email;
                        }

                        break;
                }

                // Only stores whose type text equals the phone account's text accept new contacts;
                // the comparison is on localized text.
                account.CanAdd = account.Type == GetAccountType(AccountType.Phone) ? true : false;

                // UUID stays empty unless the extended query supplied an AccountIdentifier.
                account.UUID = accountId;

                return account;
            }

            /// <summary>
            /// Picks the identifier parser by OS major version: 5 uses the URL form with '@', 6 and
            /// 7 the carddav path form, and any other version yields Other with no email.
            /// </summary>
            private AccountType CutIdentifierStr(string identifier, out string email)
            {
                switch (version.Major)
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

            private AccountType CutIdentifierStr6x(string identifier, out string email)
            {
                AccountType type = AccountType.Other;
                email = string.Empty;

                if (identifier.Contains("/carddavhome/"))
                {
                    type = AccountType.iCloud;
                }
                else
                {
                    string[] strs = identifier.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                    if (identifier.Contains("carddav/"))
                    {
                        string str = string.Empty;

                        foreach (string s in strs)
                        {
                            if (s.Contains("%40"))
                            {
                                int start = s.IndexOf("%40");
                                int finish = s.LastIndexOf(".");
                                // Requires at least one character between the encoded '@' and the
                                // last dot; otherwise this segment is passed over and the loop
                                // moves on.
                                if ((start + 3) < finish)
                                {
                                    str = s.Substring(start + 3, (finish - start - 3));
                                    email = s.Replace("%40", "@");
                                    break;
                                }
                            }

                            // 兼容 %40 => %2540
                            if (s.Contains("%2540"))
                            {
                                // '%2540' is five characters long, so the domain word starts five
                                // past its index, matching how the three-character '%40' case
                                // above works.
                                int start = s.IndexOf("%2540");
                                int finish = s.LastIndexOf(".");
                                if ((start + 5) < finish)
                                {
                                    str = s.Substring(start + 5, (finish - start - 5));
                                    email = s.Replace("%2540", "@");
                                    break;
                                }
                            }
                        }

                        // Only the gmail and aol domain words change the type; anything else, or
                        // no match, leaves Other, though the email may still have been set.
                        if (!string.IsNullOrEmpty(str))
                        {
                            if (str.ToLower().Contains("gmail"))
                            {
                                type = AccountType.Google;
                            }
                            else if (str.ToLower().Contains("aol"))
                            {
                                type = AccountType.Aol;
                            }
                        }
                    }
                }

                return type;
            }

            /// <summary>
            /// Parses identifiers made of a scheme, an encoded user email, '@', a host, '/' and the
            /// rest. Identifiers that are not http or https give Other with no email, as does a URL
            /// lacking a '@' followed later by a '/'. A URL whose user part has neither '%2540' nor
            /// '%40' throws ArgumentException.
            /// </summary>
            private AccountType CutIdentifierStr5x(string identifier, out string email)
            {
                AccountType type = AccountType.Other;

                if (identifier.StartsWith("http://") || identifier.StartsWith("https://"))
                {
                    int pos = identifier.IndexOf("@");
                    if (pos < 0 || identifier.IndexOf("/", pos + 1) < 0)
                    {
                        email = string.Empty;
                        return type;
                    }
                    string tmp = identifier.Substring(0, pos);
                    string str = identifier.Substring(pos + 1);
                    str = str.Substring(0, str.IndexOf("/"));
                    // The host is split on dots and any label equal to 'icloud' in any case marks
                    // iCloud, e.g. host 'p.icloud.com' gives the labels p, icloud and com.
                    string[] strs = str.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                    // 域名中含有icloud的归属iCloud
                    foreach (string s in strs)
                    {
                        if (s.ToLower() == "icloud")
                        {
                            type = AccountType.iCloud;
                            break;
                        }
                    }

                    // 去掉协议头，取出邮箱部分
                    tmp = tmp.Replace("http://", null);
                    tmp = tmp.Replace("https://", null);

                    string emailType = string.Empty;
                    if (tmp.Contains("%2540"))
                    {
                        emailType = tmp.Substring(tmp.IndexOf("%2540")).ToLower();
                        email = tmp.Replace("%2540", "@");
                    }
                    else if (tmp.Contains("%40"))
                    {
                        emailType = tmp.Substring(tmp.IndexOf("%40")).ToLower();
                        email = tmp.Replace("%40", "@");
                    }
                    else
                    {
                        email = string.Empty;
                        Debug.WriteLine("jdoe Unknown Email Format：" + tmp);
                        throw new ArgumentException("jdoe Unknown Email Format：" + tmp);
                    }

                    // Domain-based types apply only when the host did not already mark iCloud;
                    // yahoo is tested before aol and gmail, so the first match wins.
                    if (!string.IsNullOrEmpty(emailType) && type != AccountType.iCloud)
                    {
                        if (emailType.Contains("yahoo"))
                        {
                            type = AccountType.Yahoo;
                        }
                        else if (emailType.Contains("aol"))
                        {
                            type = AccountType.Aol;
                        }
                        else if (emailType.Contains("gmail"))
                        {
                            type = AccountType.Google;
                        }
                    }
                }
                else
                {
                    email = string.Empty;
                }

                return type;
            }

            /// <summary>
            /// Normalizes a multi-value label into the text stored on the property. Labels wrapped
            /// in '_$!&lt;' and '&gt;!$_' are built-in: the inner name is mapped through
            /// PropertyLabelMapping and, when recognised or equal to 'Other', the label becomes the
            /// numeric ID as text. Unrecognised built-ins and every custom label are kept as text
            /// and registered in manager.Labels; an empty label becomes the localized 'Other'.
            /// </summary>
            private string SetLabel(string label)
            {
                string _label = string.Empty;
                if (label.StartsWith("_$!<") && label.EndsWith(">!$_"))
                {
                    string staticLabel = label.Replace("_$!<", null);
                    staticLabel = staticLabel.Replace(">!$_", null);
                    PropertyLabelId labelId = PropertyLabelMapping.DBGetLabelId(staticLabel);
                    // 'Other' is accepted even when it maps to None, so it is stored as the None
                    // ID rather than as a custom label.
                    if (labelId != PropertyLabelId.None || staticLabel == "Other")
                    {
                        _label = ((int)labelId).ToString();
                    }
                    else
                    {
                        _label = staticLabel;
                        manager.Labels.CheckAdd(_label);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(label))
                        _label = ML.GetText("INF_Other", "Other");
                    else
                        _label = label;
                    manager.Labels.CheckAdd(_label);
                }

                return _label;
            }

            /// <summary>
            /// Loads one kind of single-valued multi-value rows for a contact, using the shared
            /// ABMultiValue query filtered by record ID and property code. Each item gets the
            /// record key 'kind/contactId/identifier', e.g. phone code 3, contact 12, identifier 0
            /// gives '3/12/0'. Ring tones are not added as items: non-empty values are appended to
            /// contact.RingTone, each followed by '/'.
            /// </summary>
            private void SetNormalProperties(Contact contact, PropertyKind kind)
            {
                try
                {
                    List<SQLiteParameter> sqlParams = new List<SQLiteParameter>();
                    sqlParams.Add(new SQLiteParameter("@recordId", contact.Id));
                    sqlParams.Add(new SQLiteParameter("@property", (int)kind));
                    DataRowCollection dRows = SqliteMethods.GetDatarows(addressHelper, ContactSql.GetDates_ABMultiValue, sqlParams.ToArray());
                    if (dRows != null)
                    {
                        foreach (DataRow dRow in dRows)
                        {
                            Contact.NormalProperty normalItem = ConvertToNormalItem(dRow);
                            int key = dRow.SafeGetInt("identifier");
                            switch (kind)
                            {
                                case PropertyKind.Url:
                                    normalItem.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.Url, contact.Id, key);
                                    contact.Websites.Add(normalItem);
                                    break;

                                case PropertyKind.EmailAddress:
                                    normalItem.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.EmailAddress, contact.Id, key);
                                    contact.Emails.Add(normalItem);
                                    break;

                                case PropertyKind.PhoneNumber:
                                    normalItem.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.PhoneNumber, contact.Id, key);
                                    contact.PhoneNumbers.Add(normalItem);
                                    break;

                                case PropertyKind.RelatedName:
                                    normalItem.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.RelatedName, contact.Id, key);
                                    contact.RelatedContacts.Add(normalItem);
                                    break;

                                case PropertyKind.RingTone:
                                    // 便于查询，存储为“/铃声/”格式 
                                    if (!string.IsNullOrEmpty(normalItem.Value))
                                        contact.RingTone += (normalItem.Value + "/");
                                    break;

                                default:
                                    // Only the five kinds called from ConvertToContact are
                                    // handled; any other kind throws, is logged below and
                                    // rethrown.
                                    throw new ArgumentException(kind.ToString() + ":SetNormalProperties");
                            }
                        }
                    }

                }
                catch (Exception err)
                {
                    Loger.WriteLine("SetNormalProperties:" + err.Message + "--" + kind.ToString(), LogLevel.EXCEPTION);
                    throw err;
                }

            }

            /// <summary>
            /// Builds a property from the row's label, normalized by SetLabel, and its value, with
            /// the multi-value UID as its Id.
            /// </summary>
            private Contact.NormalProperty ConvertToNormalItem(DataRow row)
            {
                string tmpLabel = row.SafeGetStr("label");
                string value = row.SafeGetStr("value");

                string label = this.SetLabel(tmpLabel);

                Contact.NormalProperty normalItem = new Contact.NormalProperty(label, value);
                normalItem.Id = row.SafeGetInt("UID");

                return normalItem;
            }

            /// <summary>
            /// Reads property code 12 rows for the contact, skipping those with a null value. Each
            /// value is read as a double and converted with DateTimeFrom2001, labelled through
            /// SetLabel and keyed '12/contactId/identifier'.
            /// </summary>
            private void SetContactDates(Contact contact)
            {
                try
                {
                    List<SQLiteParameter> sqlParams = new List<SQLiteParameter>();
                    sqlParams.Add(new SQLiteParameter("@recordId", contact.Id));
                    sqlParams.Add(new SQLiteParameter("@property", (int)PropertyKind.Date));
                    DataRowCollection dRows = SqliteMethods.GetDatarows(addressHelper, ContactSql.GetDates_ABMultiValue, sqlParams.ToArray());
                    if (dRows != null)
                    {
                        foreach (DataRow dRow in dRows)
                        {
                            if (dRow["value"] is DBNull == false)
                            {
                                double date = Convert.ToDouble(dRow["value"]);
                                DateTime dataInfo = date.DateTimeFrom2001();
                                string tmpLabel = dRow.SafeGetStr("label");
                                int key = dRow.SafeGetInt("identifier");
                                string tag = this.SetLabel(tmpLabel);

                                Contact.DateProperty dataItem = new Contact.DateProperty(tag, dataInfo);
                                dataItem.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.Date, contact.Id, key);
                                contact.Dates.Add(dataItem);
                            }
                        }
                    }
                }

                catch (Exception err)
                {
                    Loger.WriteLine(err.Message + "SetContactDates", LogLevel.EXCEPTION);
                    throw err;
                }

            }

            /// <summary>
            /// Adds one GroupProperty per ABGroupMembers row in which the contact is the member,
            /// holding only the group ID; AcceptChanges then marks these group links as loaded
            /// state.
            /// </summary>
            private void GetGroupsBymemId(Contact contact)
            {
                string sql = string.Format(ContactSql.GetGroupsByMemberId_ABGroupMembers, contact.Id);

                DataRowCollection dRows = SqliteMethods.GetDatarows(addressHelper, sql);
                if (dRows != null)
                {
                    foreach (DataRow dRow in dRows)
                    {
                        int id = dRow.SafeGetInt("id");

                        Contact.GroupProperty groupPro = new Contact.GroupProperty(contact);
                        groupPro.GroupId = id;

                        contact.Groups.Add(groupPro);

                    }
                }

                contact.Groups.AcceptChanges();
            }

            /// <summary>
            /// Loads compound multi-values for street addresses, IM and social profiles. For each
            /// ABMultiValue row it fetches the ABMultiValueEntry sub-entries whose parent_id is the
            /// row's UID and maps each by its key text, compared with SubPropertyKind member names,
            /// so those names must match the database keys exactly, case included. Sub-entries with
            /// other keys are ignored.
            /// </summary>
            private void SetAddresses(Contact contact, PropertyKind kind)
            {
                try
                {
                    List<SQLiteParameter> sqlParams = new List<SQLiteParameter>();
                    sqlParams.Add(new SQLiteParameter("@recordId", contact.Id));
                    sqlParams.Add(new SQLiteParameter("@property", (int)kind));
                    DataRowCollection dRows = SqliteMethods.GetDatarows(addressHelper, ContactSql.GetDates_ABMultiValue, sqlParams.ToArray());
                    if (dRows != null)
                    {
                        foreach (DataRow dRow in dRows)
                        {
                            string tmpLabel = dRow.SafeGetStr("label");
                            int uId = dRow.SafeGetInt("UID");
                            int key = dRow.SafeGetInt("identifier");
                            switch (kind)
                            {
                                case PropertyKind.StreetAddress:
                                    string label = SetLabel(tmpLabel);
                                    Contact.AddressProperty addressItem = new Contact.AddressProperty(label);
                                    addressItem.Id = uId;
                                    addressItem.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.StreetAddress, contact.Id, key);


                                    string streetSql = string.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, uId);
                                    DataRowCollection streetRows = SqliteMethods.GetDatarows(addressHelper, streetSql);
                                    if (streetRows != null)
                                    {
                                        foreach (DataRow streetRow in streetRows)
                                        {
                                            string title = streetRow.SafeGetStr("label");
                                            string value = streetRow.SafeGetStr("value");

                                            // Address keys map City, Country and Street directly,
                                            // ZIP to PostalCode, State to Province and CountryCode
                                            // to ExtendedData.
                                            if (title == SubPropertyKind.City.ToString())
                                            {
                                                addressItem.City = value;
                                            }
                                            else if (title == SubPropertyKind.Country.ToString())
                                            {
                                                addressItem.Country = value;
                                            }
                                            else if (title == SubPropertyKind.Street.ToString())
                                            {
                                                addressItem.Street = value;
                                            }
                                            else if (title == SubPropertyKind.ZIP.ToString())
                                            {
                                                addressItem.PostalCode = value;
                                            }
                                            else if (title == SubPropertyKind.State.ToString())
                                            {
                                                addressItem.Province = value;
                                            }
                                            else if (title == SubPropertyKind.CountryCode.ToString())
                                            {
                                                addressItem.ExtendedData = value;
                                            }
                                        }
                                    }

                                    contact.Addresses.Add(addressItem);
                                    break;

                                case PropertyKind.IM:
                                    string _label = SetLabel(tmpLabel);
                                    // The row's own value is the initial IM value; a 'username'
                                    // sub-entry overwrites it.
                                    string _nickName = dRow.SafeGetStr("value");

                                    Contact.IMAddressProperty impro = new Contact.IMAddressProperty(_label, _nickName);
                                    impro.Id = uId;
                                    impro.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.IM, contact.Id, key);
                                    string imSql = string.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, uId);
                                    DataRowCollection imRows = SqliteMethods.GetDatarows(addressHelper, imSql);
                                    if (imRows != null)
                                    {
                                        foreach (DataRow imRow in imRows)
                                        {
                                            string title = imRow.SafeGetStr("label");
                                            string value = imRow.SafeGetStr("value");

                                            if (title == SubPropertyKind.service.ToString())
                                            {
                                                impro.ServiceProvider = value;
                                            }
                                            else if (title == SubPropertyKind.username.ToString())
                                            {
                                                impro.Value = value;
                                            }
                                        }
                                    }

                                    contact.IMAddresses.Add(impro);
                                    break;

                                case PropertyKind.Social:
                                    string _label_ = SetLabel(tmpLabel);
                                    // Social profiles reuse IMAddressProperty and start with an
                                    // empty value: 'service' sets the provider, 'url' the value
                                    // and 'username' the name.
                                    Contact.IMAddressProperty socPro = new Contact.IMAddressProperty(_label_, string.Empty);
                                    socPro.Id = uId;

                                    string socSql = string.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, uId);
                                    DataRowCollection socRows = SqliteMethods.GetDatarows(addressHelper, socSql);
                                    if (socRows != null)
                                    {
                                        foreach (DataRow socRow in socRows)
                                        {
                                            string title = socRow.SafeGetStr("label");
                                            string value = socRow.SafeGetStr("value");

                                            if (title == SubPropertyKind.service.ToString())
                                            {
                                                socPro.ServiceProvider = value;
                                            }
                                            else if (title == SubPropertyKind.url.ToString())
                                            {
                                                socPro.Value = value;
                                            }
                                            else if (title == SubPropertyKind.username.ToString())
                                            {
                                                socPro.Name = value;
                                            }

                                        }
                                    }

                                    contact.SocialMedias.Add(socPro);
                                    break;

                                default:
                                    // Any kind other than the three handled ones throws, and the
                                    // catch below logs and rethrows it.
                                    throw new ArgumentException("Who can tell me what the hell is this kind of " + kind.ToString());
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    Loger.WriteLine("SelectAddresses:" + err.Message, LogLevel.EXCEPTION);
                    throw err;
                }
            }

            /// <summary>
            /// Picks the contact's picture: the first non-null thumbnail blob from the image
            /// database, and only if there is none, the first non-null full-size image. Errors are
            /// logged and not rethrown, so the contact still loads without a picture.
            /// </summary>
            private void GetImageData(Contact contact)
            {
                try
                {
                    string thumbSql = string.Format(ContactSql.GetThumbImg, contact.Id);
                    List<object> thumbList = SqliteMethods.GetObjList(imageHelper, thumbSql, "data");
                    bool getThumb = false;
                    if (thumbList.Count > 0)
                    {
                        for (int i = 0; i < thumbList.Count; i++)
                        {
                            if (thumbList[i] is DBNull == false)
                            {
                                getThumb = true;
                                contact.PictureData = (byte[])thumbList[i];
                                break;
                            }
                        }
                    }

                    if (!getThumb)
                    {
                        string srcSql = string.Format(ContactSql.GetSrcImg, contact.Id);
                        List<object> srcList = SqliteMethods.GetObjList(imageHelper, srcSql, "data");
                        if (srcList.Count > 0)
                        {
                            for (int i = 0; i < srcList.Count; i++)
                            {
                                if (srcList[i] is DBNull == false)
                                {
                                    contact.PictureData = (byte[])srcList[i];
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    Loger.WriteLine("获取联系人头像：" + err.Message, LogLevel.EXCEPTION);
                }
            }

            /// <summary>
            /// Builds a Contact from one ABPerson row, then runs the per-contact loaders, each
            /// issuing its own queries, so every contact costs at least eleven queries. Relies on
            /// allAccounts having been loaded by the caller.
            /// </summary>
            private Contact ConvertToContact(DataRow row)
            {
                Contact contact = new Contact(manager);
                contact.AccountId = row.SafeGetInt("accountId");

                // Account name and type come from the cached list; a store ID with no match leaves
                // them unset.
                ContactAccount account = allAccounts.Find(delegate(ContactAccount a) { return a.ID == contact.AccountId; });
                if (account != null)
                {
                    contact.AccountName = account.Name;
                    contact.AccountType = account.Type;
                }

                // Creation and modification times are read as integers and converted with
                // DateTimeFrom2001; a null column gives DateTime.MinValue.
                contact.CreateTime = row["createTime"] is DBNull ? DateTime.MinValue : Convert.ToInt64(row["createTime"]).DateTimeFrom2001();
                contact.FamilyName = row.SafeGetStr("Last");
                contact.FamilyPronunciation = row.SafeGetStr("LastPro");
                contact.GivenName = row.SafeGetStr("First");
                contact.GivenPronunciation = row.SafeGetStr("FirstPro");
                // Id must be set before the loaders below, since every one of them queries by
                // contact.Id.
                contact.Id = row.SafeGetInt("id");
                contact.MiddleName = row.SafeGetStr("Middle");
                contact.MiddlePronunciation = row.SafeGetStr("MiddlePro");
                contact.ModifiedTime = row["modifyTime"] is DBNull ? DateTime.MinValue : Convert.ToInt64(row["modifyTime"]).DateTimeFrom2001();
                contact.Prefix = row.SafeGetStr("Prefix");
                contact.Suffix = row.SafeGetStr("Suffix");
                string nickName = row.SafeGetStr("Nickname");
                if (!string.IsNullOrEmpty(nickName))
                {
                    contact.NickNames.Add(nickName);
                }

                string notes = row.SafeGetStr("note");
                if (!string.IsNullOrEmpty(notes))
                {
                    contact.Notes.Add(notes);
                }

                // A non-null Birthday column becomes a date item labelled '11' added through
                // ListAdd and is also copied to Record.birthday; further dates come from
                // SetContactDates.
                if (row["Birthday"] is DBNull == false)
                {
                    double date = Convert.ToDouble(row["Birthday"]);
                    // real date time
                    DateTime birthday = date.DateTimeFrom2001();
                    int type = 11;
                    Contact.DateProperty data = new Contact.DateProperty(type.ToString(), birthday);
                    contact.Dates.ListAdd(data);
                    // database add use
                    contact.Record.birthday = birthday;
                }

                SetContactDates(contact);

                string org = row.SafeGetStr("org");
                string depart = row.SafeGetStr("depart");
                string jobTitle = row.SafeGetStr("JobTitle");
                // One organization entry is created only when at least one of organization,
                // department or job title is non-empty, labelled with the localized 'Work' text.
                if (!string.IsNullOrEmpty(org) || !string.IsNullOrEmpty(depart) || !string.IsNullOrEmpty(jobTitle))
                {
                    Contact.OrganizationProperty orgPro = new Contact.OrganizationProperty(ML.GetText("INF_Work", "Work"), org, string.Empty);
                    orgPro.Title = jobTitle;
                    orgPro.Department = depart;
                    contact.Organizations.Add(orgPro);
                }

                this.SetNormalProperties(contact, PropertyKind.PhoneNumber);

                this.SetNormalProperties(contact, PropertyKind.EmailAddress);

                this.SetNormalProperties(contact, PropertyKind.Url);

                this.SetNormalProperties(contact, PropertyKind.RingTone);

                this.SetNormalProperties(contact, PropertyKind.RelatedName);

                GetGroupsBymemId(contact);

                this.SetAddresses(contact, PropertyKind.StreetAddress);

                SetAddresses(contact, PropertyKind.IM);

                SetAddresses(contact, PropertyKind.Social);

                GetImageData(contact);

                // The contact's record key is the bare ID, whereas property keys are prefixed with
                // a property code and the contact ID.
                contact.Record.Key = contact.Id.ToString();

                // AcceptChanges on each collection and then on the contact marks the freshly
                // loaded data as the unchanged baseline.
                contact.Emails.AcceptChanges();
                contact.PhoneNumbers.AcceptChanges();
                contact.IMAddresses.AcceptChanges();
                contact.Sips.AcceptChanges();
                contact.Addresses.AcceptChanges();
                contact.Organizations.AcceptChanges();
                contact.Websites.AcceptChanges();
                contact.NickNames.AcceptChanges();
                contact.Notes.AcceptChanges();
                contact.Dates.AcceptChanges();

                contact.AcceptChanges();
                return contact;
            }

            /// <summary>
            /// Maps an account type to localized display text; Other and any unlisted value share
            /// the 'Other Account' text that SelectAccounts compares against.
            /// </summary>
            private string GetAccountType(AccountType type)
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
            /// Returns the name unchanged if it is unused in this call, otherwise the first free
            /// 'name_N' counting from 1, recording whichever it returns. Example: 'Facebook' three
            /// times gives 'Facebook', 'Facebook_1', 'Facebook_2'.
            /// </summary>
            private string GetAccountName(string str)
            {
                if (!accountNameList.Contains(str))
                {
                    accountNameList.Add(str);
                    return str;
                }

                int temp = 1;
                while (true)
                {
                    string s = string.Format("{0}_{1}", str, temp);
                    if (!accountNameList.Contains(s))
                    {
                        accountNameList.Add(s);
                        return s;
                    }
                    temp++;
                }
            }
            #endregion
        }
        #endregion

        #region ContactSql
        private static class ContactSql
        {
            /// <summary>
            /// Base person query, left-joining ABStore so the store Type can be filtered on; the
            /// column aliases are the names the converters read.
            /// </summary>
            public static string GetBaseInfo_ABPerson = "SELECT a.ROWID as id, First, Last, Middle, FirstPhonetic as FirstPro, " +
                "MiddlePhonetic as MiddlePro, LastPhonetic as LastPro, Organization as org, Department as depart, Note as note, Kind, Birthday, " +
                "JobTitle, Nickname, Prefix, Suffix, FirstSort, LastSort, CreationDate as createTime, ModificationDate as modifyTime, " +
                "a.ExternalIdentifier as exIdentify, StoreID as accountId, DisplayName as displayName, a.ExternalModificationTag as exModifyTag, " +
                "a.ExternalUUID as uuid, FirstSortSection as firstSec, LastSortSection as lastSec, FirstSortLanguageIndex as firstIndex, " +
                "LastSortLanguageIndex as lastIndex, PersonLink, ImageURI as uri, IsPreferredName, b.Name as storeName, b.Type as storeType " +
                "FROM ABPerson a LEFT JOIN ABStore b ON a.StoreID = b.ROWID ";


            public static string GetInfoExpLocal_ABPerson = GetBaseInfo_ABPerson +
                        " WHERE b.Type != 0";

            public static string GetLocalInfo_ABPerson = GetBaseInfo_ABPerson +
                        " WHERE b.Type = 0";

            /// <summary>
            /// Selects stores that own at least one person or group.
            /// </summary>
            private static string GetAccounts = "SELECT ABStore.ROWID as id, Name, ExternalIdentifier as exIdentify, Type," +
                " ConstraintsPath as path, ExternalModificationTag as tag, ExternalSyncTag as syncTag" +
                " FROM ABStore WHERE (ABStore.ROWID in (SELECT StoreID FROM ABPerson) OR" +
                " ABStore.ROWID in (SELECT StoreID FROM ABGroup))";

            /// <summary>
            /// The parentheses in the base query make this 'used store AND Type = 0'.
            /// </summary>
            public static string SelectLocalAccount = GetAccounts + " AND Type = 0";

            public static string SelectOtherAccount = GetAccounts + " AND Type != 0";

            /// <summary>
            /// Appending OR Type = 0 also brings in the local store when it has no people or
            /// groups, and ORDER BY Type puts Type 0 first.
            /// </summary>
            public static string SelectAllAccount = GetAccounts + " OR Type = 0 ORDER BY Type";


            /// <summary>
            /// Same store selection joined to ABAccount to expose AccountIdentifier; used only when
            /// the ABAccount table exists.
            /// </summary>
            private static string GetAccountsEx = "SELECT ABStore.ROWID as id, Name, ExternalIdentifier as exIdentify, Type," +
                " ConstraintsPath as path, ExternalModificationTag as tag, ExternalSyncTag as syncTag, ABAccount.AccountIdentifier as AccountIdentifier" +
                " FROM ABStore left join ABAccount on ABStore.AccountID=ABAccount.ROWID WHERE (ABStore.ROWID in (SELECT StoreID FROM ABPerson) OR" +
                " ABStore.ROWID in (SELECT StoreID FROM ABGroup))";

            public static string SelectLocalAccountEx = GetAccountsEx + " AND Type = 0";

            public static string SelectOtherAccountEx = GetAccountsEx + " AND Type != 0";

            public static string SelectAllAccountEx = GetAccountsEx + " OR Type = 0 ORDER BY Type";


            public static string GetGroups_ABGroup = "SELECT a.ROWID as id, a.Name, a.ExternalIdentifier as exIdentify, StoreID, " +
                "ExternalUUID as uuid, a.ExternalModificationTag as tag, b.Name as storeName, b.Type as storeType " +
                "FROM ABGroup a LEFT JOIN ABStore b ON a.StoreID = b.ROWID ";

            public static string SelectLocalGroups = GetGroups_ABGroup + " WHERE b.Type = 0";

            public static string SelectExpLocGroups = GetGroups_ABGroup + "WHERE b.Type != 0";


            /// <summary>
            /// Looks up group membership in ABGroupMembers from the group side; the next query does
            /// the same from the member side.
            /// </summary>
            public static string GetMembersByGroupId_ABGroupMembers = "SELECT member_id as id FROM ABGroupMembers WHERE group_id = {0}";

            public static string GetGroupsByMemberId_ABGroupMembers = "SELECT UID, group_id as id FROM ABGroupMembers WHERE member_id = {0}";

            /// <summary>
            /// Shared multi-value query for dates and every other property kind, resolving label
            /// IDs to text through ABMultiValueLabel.
            /// </summary>
            public static string GetDates_ABMultiValue = "SELECT UID, a.value as value, a.identifier as identifier, b.value as label " +
                "FROM ABMultiValue a LEFT JOIN ABMultiValueLabel b " +
                "ON a.label = b.rowid WHERE a.record_id = @recordId " +
                "AND a.property = @property ";

            public static string GetALLSubProperties_ABMultiValueEntry = "SELECT b.value as label, a.value as value " +
               "FROM ABMultiValueEntry a LEFT JOIN ABMultiValueEntryKey b " +
               "ON a.key = b.rowid ";

            /// <summary>
            /// Sub-entries of one compound multi-value, with keys resolved to text through
            /// ABMultiValueEntryKey.
            /// </summary>
            public static string GetSubPropertiesByUID_ABMultiValueEntry = GetALLSubProperties_ABMultiValueEntry + " WHERE a.parent_id = {0}";

            /// <summary>
            /// Picture queries against the image database, keyed by the person's record ID.
            /// </summary>
            public static string GetThumbImg = "SELECT data FROM ABThumbnailImage WHERE record_id = {0}";

            public static string GetSrcImg = "SELECT data FROM ABFullSizeImage WHERE record_id = {0}";

        }
        #endregion

        #region SqliteMethods

        /// <summary>
        /// Static wrappers that run a query with or without parameters and return either rows or
        /// one column.
        /// </summary>
        private class SqliteMethods
        {
            public static List<object> GetObjList(SqliteHelper sqlHelper, string sql, string param)
            {
                return GetObjList(sqlHelper, sql, null, param);
            }

            /// <summary>
            /// Returns the values of column param from every row, in row order; an empty result
            /// gives an empty list, while a null table throws ArgumentException naming the query.
            /// </summary>
            public static List<object> GetObjList(SqliteHelper sqlHelper, string sql, SQLiteParameter[] sqlParams, string param)
            {
                List<object> objs = new List<object>();
                DataTable dt;
                if (sqlParams != null)
                {
                    dt = sqlHelper.ExecuteDataTable(sql, sqlParams);
                }
                else
                {
                    dt = sqlHelper.ExecuteDataTable(sql);
                }

                if (dt != null)
                {
                    if (dt.Rows != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            objs.Add(row[param]);
                        }
                    }

                    return objs;
                }
                else
                {
                    throw new ArgumentException("获取列表失败！: " + sql);
                }
            }

            public static DataRowCollection GetDatarows(SqliteHelper sqlHelper, string sql)
            {
                return GetDatarows(sqlHelper, sql, null);
            }

            /// <summary>
            /// Returns the table's rows, or null when the helper returned no table; callers check
            /// for null instead of catching.
            /// </summary>
            public static DataRowCollection GetDatarows(SqliteHelper sqlHelper, string sql, SQLiteParameter[] sqlParams)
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
        #endregion

        #region Enum
        /// <summary>
        /// Which stores to read: all of them, all except the local store (Type 0), or only the
        /// local store.
        /// </summary>
        public enum SelectDataKind
        {
            All,
            ExcludeLocal,
            OnlyLocal
        }

        private enum PropertyKind
        {
            PhoneNumber = 3,
            EmailAddress = 4,
            StreetAddress = 5,
            Date = 12,
            IM = 13,
            RingTone = 16,
            Url = 22,
            RelatedName = 23,
            Social = 46,
            Unknown = -1
        }

        /// <summary>
        /// Classification of accounts; GetAccountType turns each value into localized display text.
        /// </summary>
        private enum AccountType
        {
            Phone,
            iCloud,
            Facebook,
            Exchange,
            Google,
            Yahoo,
            Aol,
            Other
        }


        /// <summary>
        /// Member names are compared through ToString with ABMultiValueEntryKey values, so they
        /// must keep the database keys' spelling and case.
        /// </summary>
        public enum SubPropertyKind
        {
            username,
            service,
            url,
            Country,
            Street,
            ZIP,
            State,
            City,
            CountryCode
        }
        #endregion
        #endregion
    }
}
