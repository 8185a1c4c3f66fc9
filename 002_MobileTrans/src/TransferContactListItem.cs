/*
 * Copies contacts from a source phone to a destination phone, merging each one into a matching
 * destination contact or adding it as a new contact. The constructor builds one TransferItem per
 * source contact, up to a count the caller gives. Transfer then loads the destination, can clear
 * it, copies property labels and accounts, picks a default destination account, recreates groups
 * and walks the items. Label values are translated between devices by resolving the source label
 * and matching its names among the destination's labels. When the destination supports
 * transactions, saves are batched and committed every 50 contacts, then committed or rolled back
 * at the end.
 */
using System;
using System.Collections.Generic;


using System.Text.RegularExpressions;

using ZALRELIN.Device;







namespace MobileTrans
{
	/// <summary>
	/// Holds the per-transfer state shared by the helpers below; the helpers rely on Transfer
	/// having run InitSourceAccounts and InitDefaultAccount before any group or contact work
	/// starts.
	/// </summary>
	public class TransferContactListItem : TransferListItem
	{
		/// <summary>
		/// The item the contact loop is working on; OnSaveProgress attaches it to each progress
		/// event, and it is set back to null when the loop ends.
		/// </summary>
		TransferItem curItem;
		/// <summary>
		/// Cache keyed by source account name: whether any source contact belongs to that account.
		/// IsSourceAccountContainsContact fills it on first use, and nothing in this class clears
		/// it.
		/// </summary>
		Dictionary<string, bool> dictAccountContacts;
		/// <summary>
		/// Cache keyed by source group id: whether any source contact lists that id among its
		/// groups.
		/// </summary>
		Dictionary<int, bool> dictGroupIDContacts;
		/// <summary>
		/// Cache keyed by source account name: whether at least one group of that account has a
		/// contact.
		/// </summary>
		Dictionary<string, bool> dictAccountGroups;
		/// <summary>
		/// Source accounts by name. InitSourceAccounts builds it and GetSourceAccountType reads it;
		/// when two accounts share a name, only the first is kept.
		/// </summary>
		Dictionary<string, IContactAccount> dictSourceAccounts;
		/// <summary>
		/// Destination capability flags, read once in the constructor; the note and nickname merges
		/// test single bits of it to choose between separate entries and one combined entry.
		/// </summary>
		ContactCapacitabilities destCapacitabibities;
		int transedCount;
		/// <summary>
		/// Name and type of the destination account that new contacts and synthetic groups are put
		/// under. The name stays null for an iTunes backup destination or a destination with no
		/// accounts.
		/// </summary>
		string defaultAccountName;
		string defaultAccountType;
		/// <summary>
		/// True while a destination transaction is open. In that state item saves are not awaited,
		/// and progress and completion are reported from the save callback instead of the loop.
		/// </summary>
		bool inTransaction;
		/// <summary>
		/// Counts successful item saves reported while a transaction is open; when it reaches
		/// SubItems.Count the step is marked finished.
		/// </summary>
		int successCount;
		/// <summary>
		/// Capabilities are read before Init runs. Init is virtual, so a subclass override runs
		/// here during construction, before the remaining fields are set.
		/// </summary>
		public TransferContactListItem(int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask, int nTransCount) : base(initialID, srcDevice, dstDevice, rootTask)
		{
			this.listType = MobileTrans.UI.TransferContent.Contact;
            destCapacitabibities = destDevice.ContactManager.Capacitabibities;
            Init(nTransCount);
            transedCount = 0;
			inTransaction = false;
		}

        /// <summary>
        /// Takes the first min(source count, nTransCount) source contacts in list order. Example:
        /// with 120 source contacts and nTransCount 100, TotalCount is 100 and items cover indexes
        /// 0 to 99; a null source contact manager gives zero items. Item ids start one past
        /// groupID, so with groupID 5 the ids are 6, 7, 8 and so on.
        /// </summary>
        protected virtual void Init(int nTransCount)
		{
            int nMaxTransCount = nTransCount;
            int totalCount = sourceDevice.ContactManager == null ? 0 : sourceDevice.ContactManager.Contacts.Count;

            int count = Math.Min(totalCount, nMaxTransCount);

            this.GroupName = "Contacts";
			this.TotalCount = count;
			int id = this.groupID + 1;
            for (int i = 0; i < count; i++)
            { 
	             IContact contact = this.sourceDevice.ContactManager.Contacts[i];
                	 // When the full name is null or empty, the title falls back to the first
                	 // phone number, then to the first email. With neither, the title stays empty.
                	 string mTitle = contact.FullName;

                 if (string.IsNullOrEmpty(mTitle))
                 {
                 	if (contact.PhoneNumbers.Count > 0)
                 	{
				    	mTitle = contact.PhoneNumbers[0].Value;
                 	}
                 	else if (contact.Emails.Count > 0)
                 	{
                 		mTitle = contact.Emails[0].Value;
                 	}
                 }				
            	// The source contact travels on the item and is read back as TransferObject in
            	// TransferContact.
            	TransferItem item = new TransferItem(id, mTitle, this.groupID, contact);
                this.SubItems.Add(item);
                id++;
            }
        }

        /// <summary>
        /// Blocks until the destination contact list is loaded. The load is skipped when the list
        /// is already Loaded or the destination has no contact manager; curTask holds the load task
        /// only while it is being waited on.
        /// </summary>
        public override void PrepareTransfer()
        {
            if (this.destDevice.ContactManager != null && this.destDevice.ContactManager.SyncState != SyncState.Loaded)
            {
	            PhoneTransferTrace.Log("[PT] LoadData: destDevice.ContactManager.Load");						
                this.curTask = this.destDevice.ContactManager.Load(null, null);
                this.curTask.WaitDone();
                this.curTask = null;				
            }
        }
		/// <summary>
		/// Runs the contact step in a fixed order: load, optional clear, labels, accounts, account
		/// lookups, then the contact loop. Labels and accounts come first so that ConvertLabel and
		/// InitDefaultAccount see them on the destination. Cancellation is checked between stages
		/// and returns false; once TransferContact has run, this method returns true whatever
		/// TransferContact returned.
		/// </summary>
		public override bool Transfer()
		{
            this.StepState = StepStates.Loading;
            PrepareTransfer();

            // The clear is awaited before the state turns Loaded, so the duplicate search later
            // runs against the list as it stands after the clear.
            if (this.rootTask.CleanBeforeTransfer)
            {
                this.curTask = this.destDevice.ContactManager.ClearAll(null, null);
                this.curTask.WaitDone();
                this.curTask = null;
            }
            this.StepState = StepStates.Loaded;

            if (this.rootTask.IsCanceled)
                return false;

            this.TransferLabels();
            if (this.rootTask.IsCanceled)
                return false;

            this.TransferAccounts();
            if (this.rootTask.IsCanceled)
                return false;

            // These must follow TransferAccounts: InitDefaultAccount chooses among destination
            // accounts that include the ones just added and saved.
            this.InitSourceAccounts();
            this.InitDefaultAccount();
            TransferContact();
			return true;
		}

		/// <summary>
		/// Adds each source label to the destination label list with its id, names, type and kind,
		/// copies the rest through Assign where the added object supports it, and saves the list
		/// once. Nothing happens when the destination label list is not an IMobileSync.
		/// </summary>
		void TransferLabels()
		{
			IMobileSync mobileSync = this.destDevice.ContactManager.Labels as IMobileSync;
            if (mobileSync != null)
            {
                foreach (IContactPropertyLabel sourceLabel in sourceDevice.ContactManager.Labels)
                {
                    IAssignable<IContactPropertyLabel> destLabel = this.destDevice.ContactManager.Labels.Add(sourceLabel.Id, sourceLabel.LabelName, sourceLabel.Name, sourceLabel.LabelType, sourceLabel.Kind) as IAssignable<IContactPropertyLabel>;
                    if (destLabel != null)
                    {
                        destLabel.Assign(sourceLabel);
                    }
                }

                // Save may hand back null; the wait is skipped then, and curTask is cleared either
                // way.
                IAsyncTask task = ((IMobileWriteSync)mobileSync).Save(null, null);
                this.curTask = task;
                if (task != null)
                    task.WaitDone();

                this.curTask = null;
            }
		}

		/// <summary>
		/// Adds one blank destination account per source account and fills it through Assign, then
		/// saves once. An added account that is not IAssignable keeps whatever Add gave it.
		/// </summary>
		void TransferAccounts()
		{
			IMobileSync mobileSync = this.destDevice.ContactManager.Accounts as IMobileSync;
            if (mobileSync != null)
            {
                foreach (IContactAccount sourceAccount in sourceDevice.ContactManager.Accounts)
                {
                    IAssignable<IContactAccount> destAccount = this.destDevice.ContactManager.Accounts.Add() as IAssignable<IContactAccount>;
                    if (destAccount != null)
                    {
                        destAccount.Assign(sourceAccount);
                    }
                }

                IAsyncTask task = ((IMobileWriteSync)mobileSync).Save(null, null);
                this.curTask = task;
                if (task != null)
                    task.WaitDone();

                this.curTask = null;
            }
		}

		/// <summary>
		/// Indexes source accounts by Name. With duplicate names the first account wins, so
		/// GetSourceAccountType reports that first account's Kind.
		/// </summary>
		void InitSourceAccounts()
		{
			this.dictSourceAccounts = new Dictionary<string, IContactAccount>();
			foreach(IContactAccount sourceAccount in sourceDevice.ContactManager.Accounts)
			{
				if(!dictSourceAccounts.ContainsKey(sourceAccount.Name))
				{
					dictSourceAccounts.Add(sourceAccount.Name, sourceAccount);
				}
			}
		}
		/// <summary>
		/// Picks the first destination account with CanAdd, and falls back to the first account
		/// when none allows adding. Once a name is set, the IsNullOrEmpty test skips every later
		/// account, but an account with an empty name does not stop the search. For an iTunes
		/// backup nothing is picked, so TransferRowToContact keeps each source contact's own
		/// account.
		/// </summary>
		void InitDefaultAccount()
		{
			if(this.destDevice.ConnectionMode != DeviceConnectionMode.iTunesBackup)
			{
				IContactManager destContactManager = this.destDevice.ContactManager;
				foreach(IContactAccount account in destContactManager.Accounts)
				{
					if(string.IsNullOrEmpty(this.defaultAccountName) && account.CanAdd)
					{
						this.defaultAccountName = account.Name;
						this.defaultAccountType = account.Type;
					}
				}
				if(string.IsNullOrEmpty(this.defaultAccountName) && this.destDevice.ContactManager.Accounts.Count > 0)
				{
					IContactAccount account = destContactManager.Accounts[0];
					this.defaultAccountName = account.Name;
					this.defaultAccountType = account.Type;
				}
			}
		}
		/// <summary>
		/// Recreates groups only when both contact managers report the Groups capability. An iTunes
		/// backup destination gets each source group by name with the source account kept. Any
		/// other destination goes through TransferAndroidOrIOSGroupToOther, which renames groups by
		/// account type and puts them under the default account.
		/// </summary>
		void TransferContactGroups()
		{
			IContactManager sourceContactManager = sourceDevice.ContactManager;
			IContactManager destContactManager = destDevice.ContactManager;
			IContactGroupList destContactGroups = destContactManager.Groups;
			IContactGroupList sourceContactGroups = sourceContactManager.Groups;
						
			if(((sourceContactManager.Capacitabibities & ContactCapacitabilities.Groups) == ContactCapacitabilities.Groups) &&
				((destContactManager.Capacitabibities & ContactCapacitabilities.Groups) == ContactCapacitabilities.Groups))
			{
				if(this.destDevice.ConnectionMode == DeviceConnectionMode.iTunesBackup)
				{
					foreach (IContactGroup sourceContactGroup in sourceContactGroups)
                    {
                        if (rootTask.IsCanceled)
                            return;

                        // Matching is by name only, across all accounts, so two source groups with
                        // the same name in different accounts produce one destination group.
                        bool exists = destContactGroups.Find(sourceContactGroup.Name) != null;

                        if (!exists)
                        {
                            IContactGroup addedGroup = destDevice.ContactManager.Groups.Add(sourceContactGroup.Name);
                            addedGroup.AccountName = sourceContactGroup.AccountName;
                            addedGroup.AccountType = sourceContactGroup.AccountType;
                        }
                    }					
					// This save is awaited even while a transaction is open, unlike the group save
					// in TransferAndroidOrIOSGroupToOther.
					PhoneTransferTrace.Log("[PT] TransferContacts: dContactM.Groups.Save");			
                    this.curTask = ((IMobileWriteSync)destDevice.ContactManager.Groups).Save(null, null);
					if(this.curTask != null)
					{					
	                    this.curTask.WaitDone();
	                    this.curTask = null;
					}
				}
				else
				{
					TransferAndroidOrIOSGroupToOther();
				}
			}
		}
		
		/// <summary>
		/// Appends an underscore and the account type unless the name already ends with that
		/// suffix, compared case-insensitively in the current culture. Example: ("Friends", any
		/// name, "work") gives "Friends_work", and "Friends_WORK" comes back unchanged. An empty
		/// group name returns the account type itself, and an empty type leaves the name as it is.
		/// </summary>
		string GroupNameConcatAccount(string groupName, string accountName, string accountType)
		{
			if (string.IsNullOrEmpty(groupName))
                return accountType;
			
			if(!string.IsNullOrEmpty(accountType) && !groupName.EndsWith("_" + accountType, StringComparison.CurrentCultureIgnoreCase))
			{
				return groupName = groupName + "_" + accountType;
			}
			
			return groupName;
		}
		
		/// <summary>
		/// A null or empty name, or a name that is not among the source accounts, yields Unknown.
		/// Callers only test for Local, so Unknown is handled like any non-Local kind and gets
		/// suffixed group names.
		/// </summary>
		private AccountKind GetSourceAccountType(string accountName)
		{
			if(string.IsNullOrEmpty(accountName))
			{
				return AccountKind.Unknown;
			}
		
			IContactAccount value;
			if(this.dictSourceAccounts.TryGetValue(accountName, out value))
			{
				return value.Kind;
			}
			
			return AccountKind.Unknown;
		}
		
		// 功能 - 在被传送的通讯录设备上查找分组
		IContactGroup FindDestGroup(string accountName, string groupName)
		{
			// Returns the first destination group whose name and account name both match under
			// TransferUtils.SameText. An empty or null accountName never matches, so with no
			// default account this always returns null.
			int count = destDevice.ContactManager.Groups.Count;
			for (int j = 0; j < count; j++)
			{
				IContactGroup destContactGroup = destDevice.ContactManager.Groups[j];
				if (TransferUtils.SameText(groupName, destContactGroup.Name) 
					&& !string.IsNullOrEmpty(accountName) && TransferUtils.SameText(destContactGroup.AccountName,  accountName) )															
				{
					return destContactGroup;
				}
			}
			return null;
		}
		
		/// <summary>
		/// First adds the synthetic per-account groups, then one destination group for each source
		/// group that has at least one contact; empty source groups are skipped. Groups from
		/// non-Local accounts get the account type appended: "Family" in an account of type "work"
		/// becomes "Family_work", while a Local account's "Family" stays "Family". All new groups
		/// go under the default destination account.
		/// </summary>
		void TransferAndroidOrIOSGroupToOther()
		{	
			CreateSpecialGroupOnDestDevice();
					
            foreach (IContactGroup sourceContactGroup in sourceDevice.ContactManager.Groups)
            {
       			if (IsSourceGroupContainsContact(sourceContactGroup.Id))
                {
					string newGroupName = sourceContactGroup.Name;
					if(this.GetSourceAccountType(sourceContactGroup.AccountName) != AccountKind.Local)
					{
						newGroupName = GroupNameConcatAccount(newGroupName, sourceContactGroup.AccountName, sourceContactGroup.AccountType);
					}
                    AddNewGroup(newGroupName);
                }
            }

            // While a transaction is open the save is started but not waited on here; curTask is
            // cleared either way.
            this.curTask = ((IMobileWriteSync)destDevice.ContactManager.Groups).Save(null, null);
            if (! this.inTransaction && this.curTask != null)
                this.curTask.WaitDone();

            this.curTask = null;
		}
		
		/// <summary>
		/// Adds a group under the default account unless one with that name already exists there.
		/// Because FindDestGroup never matches an empty account name, with no default account every
		/// call adds a group.
		/// </summary>
		void AddNewGroup(string newGroupName)
		{
			bool exists = FindDestGroup(defaultAccountName, newGroupName) != null;
			
			if (!exists)
            {	
            	// 分组名称和账户名，账户类型对应起来
               	IContactGroup addedGroup = destDevice.ContactManager.Groups.Add(newGroupName);
				addedGroup.AccountName = defaultAccountName;
				addedGroup.AccountType = defaultAccountType;              
             }
		}
		/// <summary>
		/// For each source account that has contacts, decides which catch-all group to create. If
		/// some group of the account has contacts, "Ungrouped_&lt;type&gt;" is added only when the
		/// account also has contacts without any group. If none of its groups has contacts, a group
		/// named by the bare account type is added. Local accounts get neither. Example: a "work"
		/// account with grouped and ungrouped contacts yields "Ungrouped_work".
		/// </summary>
		void CreateSpecialGroupOnDestDevice()
		{
			foreach (IContactAccount account in sourceDevice.ContactManager.Accounts)
			{
			 	// 账户下如果包含联系人
				if (IsSourceAccountContainsContact(account.Name))
				{
					// 账户下的分组如果包含联系人
					if (IsAnyAccountGroupContainsContacts(account.Name))  
					{
						// 账户下的联系人包含没分组的联系人
						if (IsAccountContainsUngroupedContact(account) && account.Kind != AccountKind.Local)
						{
							// ProcessContactGroup builds the same name for a contact with no
							// groups and looks it up under the default account, so the literal and
							// the suffix rule must stay in step in both places.
							string groupName = "Ungrouped";
							groupName = GroupNameConcatAccount(groupName, account.Name, account.Type);
							// 分组名称和账户名，账户类型对应起来
			                AddNewGroup(groupName);							
						}
					}
					else if(account.Kind != AccountKind.Local)
					{				
						// No suffix here: the group is named by the bare account type, which is
						// the name ProcessContactGroup later looks up for such contacts.
						AddNewGroup(account.Type);
					}
				}
			}	
		}	
		
		/// <summary>
		/// Linear scan of all source contacts for one in this account that has no groups. Unlike
		/// the other membership tests, this one is not cached.
		/// </summary>
		bool IsAccountContainsUngroupedContact(IContactAccount account)
		{
			foreach (IContact sourceContact in sourceDevice.ContactManager.Contacts)
			{
				if (TransferUtils.SameText(sourceContact.AccountName, account.Name) && sourceContact.Groups.Count == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when any source group's AccountName matches the account's Name under
		/// TransferUtils.SameText.
		/// </summary>
		bool IsSourceAccountContainsGroup(IContactAccount account)
		{
            foreach (IContactGroup sourceContactGroup in sourceDevice.ContactManager.Groups)
			{
				if(TransferUtils.SameText(sourceContactGroup.AccountName, account.Name))
				{
					return true;
				}
			}
            return false;
		}
		/// <summary>
		/// Tells whether some source group of the account has at least one contact, and caches the
		/// answer per account name. Null returns false without caching. An empty name is cached as
		/// false because the IsNullOrEmpty test rejects every group. Each group check goes through
		/// IsSourceGroupContainsContact, which keeps its own cache.
		/// </summary>
		bool IsAnyAccountGroupContainsContacts(string accountName)
		{
			if(accountName == null)
                return false;

            if(dictAccountGroups == null)
            {
				dictAccountGroups = new  Dictionary<string, bool>();
			}

            if(dictAccountGroups.ContainsKey(accountName))
            {
				return dictAccountGroups[accountName];
			}

            foreach (IContactGroup sourceContactGroup in sourceDevice.ContactManager.Groups)
            {
                if (!string.IsNullOrEmpty(accountName) && TransferUtils.SameText(sourceContactGroup.AccountName, accountName))
                {
                    if (IsSourceGroupContainsContact(sourceContactGroup.Id))
                    {
                        dictAccountGroups.Add(accountName, true);
                        return true;
                    }
                }
            }
                                    
            dictAccountGroups.Add(accountName, false);
            return false;        	
		}
		
		/// <summary>
		/// Cached test for whether any source contact's AccountName matches; the scan stops at the
		/// first hit. An empty name is cached as false.
		/// </summary>
		bool IsSourceAccountContainsContact(string accountName)
		{	
			if(this.dictAccountContacts == null)
			{
				this.dictAccountContacts = new Dictionary<string, bool>();
			}
			
			if(this.dictAccountContacts.ContainsKey(accountName))
			{
				return this.dictAccountContacts[accountName];
			}
			
			foreach(IContact sourceContact in sourceDevice.ContactManager.Contacts)
			{
				if(!string.IsNullOrEmpty(accountName) && TransferUtils.SameText(sourceContact.AccountName, accountName))
				{
					this.dictAccountContacts.Add(accountName, true);
					return true;
				}
			}
			this.dictAccountContacts.Add(accountName, false);
			return false;
		}
		/// <summary>
		/// The first call for a group id may scan every source contact; later calls are a
		/// dictionary lookup, so the scan is paid once per group.
		/// </summary>
		bool IsSourceGroupContainsContact(int groupID)
		{
			if(this.dictGroupIDContacts == null)
			{
				this.dictGroupIDContacts = new Dictionary<int, bool>();
			}
			
			if(this.dictGroupIDContacts.ContainsKey(groupID))
			{
				return this.dictGroupIDContacts[groupID];
			}
			
			foreach(IContact sourceContact in sourceDevice.ContactManager.Contacts)
			{
				if(sourceContact.Groups.Contains(groupID))
				{
					this.dictGroupIDContacts.Add(groupID, true);
					return true;
				}
			}
			this.dictGroupIDContacts.Add(groupID, false);
			return false;		
		}
		/// <summary>
		/// Treats two contacts as the same person when the full names match or when the three name
		/// parts match in any of the orders tried; the first test that succeeds decides. Null parts
		/// become empty strings, so two contacts whose full names are both empty always compare
		/// equal, whatever their other parts.
		/// </summary>
		bool ContactNameEquals(IContact contact1, IContact contact2)
		{
			bool bEquals = false;

			// The pattern removes runs of the space character only, so "Ann Lee" and "AnnLee" are
			// equal, while tabs and other whitespace stay in the name.
			string fullName1 = Regex.Replace(!string.IsNullOrEmpty(contact1.FullName)?contact1.FullName:string.Empty, " +", string.Empty);
			string fullName2 = Regex.Replace(!string.IsNullOrEmpty(contact2.FullName)?contact2.FullName:string.Empty, " +", string.Empty);
			string familyName1 = Regex.Replace(!string.IsNullOrEmpty(contact1.FamilyName)?contact1.FamilyName:string.Empty, " +", string.Empty);
			string familyName2 = Regex.Replace(!string.IsNullOrEmpty(contact2.FamilyName)?contact2.FamilyName:string.Empty, " +", string.Empty);
			string middleName1 = Regex.Replace(!string.IsNullOrEmpty(contact1.MiddleName)?contact1.MiddleName:string.Empty, " +", string.Empty);
			string middleName2 = Regex.Replace(!string.IsNullOrEmpty(contact2.MiddleName)?contact2.MiddleName:string.Empty, " +", string.Empty);
			string givenName1 = Regex.Replace(!string.IsNullOrEmpty(contact1.GivenName)?contact1.GivenName:string.Empty, " +", string.Empty);
			string givenName2 = Regex.Replace(!string.IsNullOrEmpty(contact2.GivenName)?contact2.GivenName:string.Empty, " +", string.Empty);
			
			// Later tests catch swapped or re-split parts. Given "Ann" with family "Lee" matches
			// given "Lee" with family "Ann". Given "Mary Ann" (stripped to "MaryAnn") with an
			// empty middle name matches given "Mary" with middle "Ann" through the concatenated
			// forms, as long as the family names agree.
			if(fullName1 == fullName2)
			{
				bEquals = true;
			}
			else if(familyName1 == familyName2
				&& middleName1 == middleName2
				&& givenName1 == givenName2)
			{
				bEquals = true;
			}
			else if(familyName1 == givenName2
				&& middleName1 == middleName2
				&& givenName1 == familyName2)
			{
				bEquals = true;
			}
			else if(givenName1 + middleName1 + familyName1 == givenName2 + middleName2 + familyName2)
			{
				bEquals = true;
			}
			else if(givenName1 + middleName1 + familyName1 == familyName2 + middleName2 + givenName2)
			{
				bEquals = true;
			}
			else if(familyName1 + middleName1 + givenName1 == familyName2 + middleName2 + givenName2)
			{
				bEquals = true;
			}
			else if(familyName1 + middleName1 + givenName1 == givenName2 + middleName2 + familyName2)
			{
				bEquals = true;
			}
			
			return bEquals;
		}
		
		/// <summary>
		/// True when both contacts have no numbers, or when any source number equals any
		/// destination number after spaces and hyphens are removed, so "555-0100" matches "555
		/// 0100". When only one side has numbers, the result is false.
		/// </summary>
		bool IsSameNumbers(IContact sContact, IContact destContact)
		{
			// 都不包含电话号码
			if(sContact.PhoneNumbers.Count == 0 && destContact.PhoneNumbers.Count == 0)
			{
				return true;
			}
			
			
			for(int i = 0; i < sContact.PhoneNumbers.Count; i++)
			{
				IContactNormalProperty sPhone = sContact.PhoneNumbers[i];
				
				string number1 = !string.IsNullOrEmpty(sPhone.Value)? Regex.Replace(sPhone.Value, @"[ -]", string.Empty):string.Empty;
				
				for(int j = 0; j < destContact.PhoneNumbers.Count; j++)
				{
					IContactNormalProperty destPhone = destContact.PhoneNumbers[j];
					
					string number2 = !string.IsNullOrEmpty(destPhone.Value)? Regex.Replace(destPhone.Value, @"[ -]", string.Empty):string.Empty;
					if(TransferUtils.SameText(number1, number2))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Same rule as IsSameNumbers, but the addresses are compared with TransferUtils.SameText
		/// without removing any characters.
		/// </summary>
		bool IsSameEmails(IContact sContact, IContact destContact)
		{
			// 都不包含电子邮箱
			if(sContact.Emails.Count == 0 && destContact.Emails.Count == 0)
			{
				return true;
			}
			
			for(int i = 0; i < sContact.Emails.Count; i++)
			{
				IContactNormalProperty sEmail = sContact.Emails[i];
				for(int j = 0; j < destContact.Emails.Count; j++)
				{
					IContactNormalProperty destEmail = destContact.Emails[j];
					if(TransferUtils.SameText(sEmail.Value, destEmail.Value))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns the first destination contact that matches on name and also on phone numbers and
		/// emails as defined above. Every source contact triggers a full scan, so the cost grows
		/// with the source count times the destination count.
		/// </summary>
		bool FindSameContact(IContact sContact, IContactList tContactData, out IContact targetContact)
		{
			int count = tContactData.Count;
			for (int j = 0; j < count; j++)
            {
				IContact destContact = tContactData[j];
				bool bSameName = ContactNameEquals(sContact, destContact);

				if (bSameName)
				{
					bool bSameNumber = IsSameNumbers(sContact, destContact);
					bool bSameEmail = IsSameEmails(sContact, destContact);
					
					if(bSameName && bSameNumber && bSameEmail)
					{
						targetContact = destContact;
						return true;
					}
				}
			}
			
			targetContact = null;
			return false;
		}

		/// <summary>
		/// Walks the sub-items in order, merging each source contact into a match or creating a new
		/// contact. Saves happen per item, per list or per transaction, depending on what the
		/// destination list supports. A transaction is used only when the list reports the
		/// Transaction method, the manager implements IMobileTransaction and BeginTransaction
		/// returns true. Cancellation or an offline device ends the loop as Failed; an error on one
		/// contact is logged and the loop moves on.
		/// </summary>
		bool TransferContact()
		{
            this.StepState = StepStates.Start;

			IContactList sContactData = sourceDevice.ContactManager.Contacts;
			IContactList tContactData = destDevice.ContactManager.Contacts;
			
            IContactGroupList targetGroups = destDevice.ContactManager.Groups;	            
            // Read once here; the list-save check after the loop reads SupportSyncMethods again.
            MobileSyncMethods syncMethods = ((IMobileSync)tContactData).SupportSyncMethods;

            bool supportTransaction = (syncMethods & MobileSyncMethods.Transaction) == MobileSyncMethods.Transaction;
            IMobileTransaction target = this.destDevice.ContactManager as IMobileTransaction;
            supportTransaction = supportTransaction && target != null;
            if (supportTransaction)
            {
                // If BeginTransaction returns false, inTransaction stays false and the loop
                // behaves as if transactions were not supported.
                inTransaction = target.BeginTransaction();
            }

            // Batch size for commits. With 120 items in a transaction, commits follow items 50 and
            // 100, and the last 20 are committed in the finally block.
            int maxCountPerTransaction = 50;
            int transactionCount = 0;
			
			try
			{
                // Groups are created before any contact so that ProcessContactGroup can find the
                // destination groups by name.
                TransferContactGroups();
	            if (this.rootTask.IsCanceled)
	                return false;

                int count = this.SubItems.Count;
				for (int i = 0; i < count; i++)
				{
                    // Checked before each contact. Returning here still runs the finally block,
                    // which rolls back an open transaction on cancel and commits it when a device
                    // went offline.
                    if (this.rootTask.IsCanceled || !destDevice.IsOnline || !sourceDevice.IsOnline)
                    {
                        this.StepState = StepStates.Failed;
                        return false;
                    }

                    TransferItem item = this.SubItems[i];
                    IContact sContact = (IContact) item.TransferObject;
                    curItem = item;
                    // Marks whether the item is being saved inside the current transaction.
                    curItem.IsBatch = this.inTransaction;
                    curItem.Step = DetialStepStates.Start;
					IContact tContact = null;
					try
					{
						// A match is edited in place between BeginEdit and EndEdit; group ids are
						// added first, then property values are merged.
						bool bFind = this.FindSameContact(sContact, tContactData, out tContact);
						if(bFind) 
		                {
							tContact.BeginEdit();
							this.ProcessContactGroup(sContact, tContact);
							MergeContacts(tContact, sContact);
							tContact.EndEdit();
		                }
		                else 
		                {
		                	// A new contact is created from the three name parts and then gets
		                	// groups, scalar fields and every property list. Most of the copiers
		                	// skip source entries marked Deleted.
		                	tContact = tContactData.Add(sContact.GivenName, sContact.MiddleName, sContact.FamilyName);
							this.ProcessContactGroup(sContact, tContact);
							TransferRowToContact(sContact, tContact);
							TransferRowToPhoneNumbers(sContact.PhoneNumbers, tContact);
							TransferRowToAddress(sContact.Addresses, tContact);
							TransferRowToOrg(sContact.Organizations, tContact);
							TransferRowToIM(sContact.IMAddresses, tContact);
							TransferRowToEmails(sContact.Emails, tContact);
							TransferRowToWeb(sContact.Websites, tContact);
							TransferRowToDate(sContact.Dates, tContact);
							TransferRowToNickName(sContact.NickNames, tContact);
							TransferRowToNote(sContact.Notes, tContact);
							TransferRowToSip(sContact.Sips, tContact);
						}
						PhoneTransferTrace.Log("[PT] TransferContact: tContact.Save");
                        bool bFinished = true;

                        // The per-item save runs only when the list supports Item sync and the
                        // contact has changed; otherwise bFinished stays true and the item counts
                        // as finished without a save. Outside a transaction the save is awaited
                        // and WaitDone decides success. Inside one, the task keeps running and
                        // OnSaveContact later sets the item's step.
                        if ((syncMethods & MobileSyncMethods.Item) == MobileSyncMethods.Item && tContact.ItemState != DataItemState.Unchanged)
                        {
                            this.curTask = ((IMobileItemSync)tContact).Save(new SyncItemCompletedHandler(this.OnSaveContact), item);
							if(!this.inTransaction && this.curTask != null)
							{							
								this.curTask.ProgressChanged += OnSaveProgress;
								bFinished = this.curTask.WaitDone();
								this.curTask = null;
							}							
                        }

						// In transaction mode SaveSyncItemCompleted advances progress instead, so
						// each item is counted only once.
						if(!this.inTransaction)
						{
							ShowProgressStep(1, bFinished);
						}
                        if (bFinished)
                        {
                        	if(!this.inTransaction)
							{                        	
                            	curItem.Step = DetialStepStates.Finish;
                            }
                        }
                        else
                        {
                            curItem.Step = DetialStepStates.Failed;
                        }
                        // 处理批量事务
                        if (this.inTransaction)
                            transactionCount++;
  
                        // The commit is awaited before a new transaction begins. If
                        // BeginTransaction then returns false, the remaining items are saved and
                        // awaited one by one, and the list save after the loop also runs.
                        if (this.inTransaction && transactionCount >= maxCountPerTransaction)
                        {
                            this.curTask = target.Commit(null, null);
                            this.curTask.WaitDone();
                            this.curTask = null;

                            transactionCount = 0;
                            this.inTransaction = target.BeginTransaction();
                        }
                    }
					catch (Exception error)
					{
						// A failed contact still advances progress by one step, so the step count
						// reaches the item total.
						ShowProgressStep(1, true);
	                    curItem.Step = DetialStepStates.Failed;
	                    PhoneTransferTrace.Log(string.Format("Transfer Contact {0} error: ", sContact.FullName) + error.Message);
	                    PhoneTransferTrace.Log(error.StackTrace);
					}                    
				}
				this.curItem = null;

                // Outside a transaction, a list-level save follows when the list supports it; a
                // destination without Item sync has its changes written here.
                if (!this.inTransaction && (((IMobileSync)tContactData).SupportSyncMethods & MobileSyncMethods.List) == MobileSyncMethods.List)
                {
                    this.curTask = ((IMobileListSync)tContactData).Save(new SyncCompletedHandler(this.OnBatchSave), null, null);
					if(this.curTask != null)
					{
                    	this.curTask.WaitDone();
                    }
                    this.curTask = null;
                }
                this.StepState = StepStates.Finish;
				return true;
			}
            finally
            {
                // Runs on every exit, including the early returns for cancellation or offline
                // devices, so an open transaction always gets a Rollback or Commit call.
                this.curItem = null;
                
                if (this.inTransaction)
                {
                    if (this.rootTask.IsCanceled)
                    {
                        target.Rollback();
                    }
                    else
                    {
                        // The state stays Synchron during the final commit; OnCommitComplete moves
                        // it to Finish only if the commit completes.
                        this.StepState = StepStates.Synchron;
                        this.curTask = target.Commit(new SyncCompletedHandler(OnCommitComplete), null);
                        this.curTask.WaitDone();
                        this.curTask = null;
                    }
                }
            }
		}

        /// <summary>
        /// Only a Completed result changes the state; any other result leaves it at Synchron.
        /// </summary>
        void OnCommitComplete(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Completed)
            {
                this.StepState = StepStates.Finish;
            }
        }
        /// <summary>
        /// Replaces the sender with this list item and the user state with the current item, so
        /// listeners can tell which contact the progress belongs to.
        /// </summary>
        protected override void OnSaveProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            base.OnSaveProgress(this, new System.ComponentModel.ProgressChangedEventArgs(e.ProgressPercentage, this.curItem));
        }

        void OnSaveContact(object sender, SyncCompletedEventArgs e)
        {
            this.SaveSyncItemCompleted(sender, e);
        }

        /// <summary>
        /// Maps the result onto the item: Completed gives Finish, Cancel gives Cancelled, anything
        /// else gives Failed. In transaction mode every result also advances progress, but only
        /// successes are counted, and the step becomes Finish once the successes equal the number
        /// of sub-items. With any failure, the state is left for OnCommitComplete.
        /// </summary>
        void SaveSyncItemCompleted(object sender, SyncCompletedEventArgs e)
        {
            TransferItem item = e.UserState as TransferItem;

            if (item != null)
            {
                switch (e.Result)
                {
                    case SyncResult.Completed:
                        item.Step = DetialStepStates.Finish;
                        break;
                    case SyncResult.Cancel:
                        item.Step = DetialStepStates.Cancelled;
                        break;
                    default:
                        item.Step = DetialStepStates.Failed;
                        break;
                }
            }
			
			if(this.inTransaction)
			{
                bool success = e.Result == SyncResult.Completed;
                ShowProgressStep(1, true);
                if (success)
                {
                    this.successCount++;
                    if (this.successCount == this.SubItems.Count)
                    {
                        this.StepState = StepStates.Finish;
                    }
                }
			}
        }

        /// <summary>
        /// Adds source values that the matched destination lacks and relabels values it already
        /// has; none of the merges removes a destination value. MergeName runs last, overwrites the
        /// times and the favourite flag, and copies the other name fields only when the source has
        /// a value.
        /// </summary>
        void MergeContacts(IContact destContact, IContact srcContact)
        {
            this.MergePhoneNumber(srcContact, destContact);
            this.MergeEmail(srcContact, destContact);
            this.MergeIM(srcContact, destContact);
            this.MergeDate(srcContact, destContact);
            this.MergeAddress(srcContact, destContact);
            this.MergeOrganization(srcContact, destContact);
            this.MergeWebSite(srcContact, destContact);
            this.MergeSip(srcContact, destContact);
            this.MergeNote(srcContact, destContact);
            this.MergePicture(srcContact, destContact);
            this.MergeNickName(srcContact, destContact);
            this.MergeName(srcContact, destContact);
        }

        /// <summary>
        /// Create time, modified time and Favorited are always copied; the remaining fields only
        /// when the source value is non-empty, so an empty source never blanks a destination field.
        /// Given name, family name and FullName are not copied here.
        /// </summary>
        void MergeName(IContact srcContact, IContact destContact)
        {
            destContact.CreateTime = srcContact.CreateTime;
            destContact.ModifiedTime = srcContact.ModifiedTime;

            if (!string.IsNullOrEmpty(srcContact.FamilyPronunciation))
            {
                destContact.FamilyPronunciation = srcContact.FamilyPronunciation;
            }
            destContact.Favorited = srcContact.Favorited;

            if (!string.IsNullOrEmpty(srcContact.GivenPronunciation))
            {
                destContact.GivenPronunciation = srcContact.GivenPronunciation;
            }

            if (!string.IsNullOrEmpty(srcContact.MiddlePronunciation))
            {
                destContact.MiddlePronunciation = srcContact.MiddlePronunciation;
            }

            if (!string.IsNullOrEmpty(srcContact.MiddleName))
            {
                destContact.MiddleName = srcContact.MiddleName;
            }

            if (!string.IsNullOrEmpty(srcContact.RingTone))
            {
                destContact.RingTone = srcContact.RingTone;
            }

            if (!string.IsNullOrEmpty(srcContact.Suffix))
            {
                destContact.Suffix = srcContact.Suffix;
            }

            if (!string.IsNullOrEmpty(srcContact.Prefix))
            {
                destContact.Prefix = srcContact.Prefix;
            }
        }
		

		/// <summary>
		/// Exact match on the whole value, ignoring case under the current culture, checked across
		/// the whole list.
		/// </summary>
		bool PropExists(IContactStringPropertyList list, string value)
		{
			foreach(IContactStringProperty prop in list)
			{
				if(string.Equals(prop.Value, value, StringComparison.CurrentCultureIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Looks only at the first element: prop is set to it, and the result is whether its value
		/// ends with the given text under String.EndsWith's default current-culture comparison. An
		/// empty list returns false with prop null.
		/// </summary>
		bool FindProp(IContactStringPropertyList list, string note, out IContactStringProperty prop)
		{
			prop = null;
			foreach(IContactStringProperty item in list)
			{
				string value = item.Value;
				prop = item;
				return !string.IsNullOrEmpty(value) && value.EndsWith(note);
			}
			return false;
		}

        /// <summary>
        /// Skips deleted and empty source nicknames. When the destination supports NickName, each
        /// missing value becomes its own entry. Otherwise values are folded into the first
        /// destination entry and appended on a new line unless that entry already ends with them;
        /// for example "Bob" plus "Rob" becomes "Bob", a newline, then "Rob". A new entry is
        /// created only when the list is empty.
        /// </summary>
        void MergeNickName(IContact srcContact, IContact destContact)
        {
            foreach (IContactStringProperty sourceNickName in srcContact.NickNames)
            {
                if (sourceNickName.ItemState == DataItemState.Deleted)
                    continue;

                if (string.IsNullOrEmpty(sourceNickName.Value))
                    continue;

                if ((this.destCapacitabibities & ContactCapacitabilities.NickName) == ContactCapacitabilities.NickName)
                {
                    if (!this.PropExists(destContact.NickNames, sourceNickName.Value))
                    {
                        destContact.NickNames.Add(sourceNickName.Value);
                    }
                }
                else
                {
                    IContactStringProperty destNickName;
                    if (!this.FindProp(destContact.NickNames, sourceNickName.Value, out destNickName))
                    {
                        if (destNickName != null)
                        {
                            destNickName.BeginEdit();
                            destNickName.Value += Environment.NewLine + sourceNickName.Value;
                            destNickName.EndEdit();
                        }
                        else
                        {
                            destContact.NickNames.Add(sourceNickName.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A non-empty source Picture replaces the destination's. PictureData is copied only when
        /// the destination has none, so existing image bytes are kept.
        /// </summary>
        void MergePicture(IContact srcContact, IContact destContact)
        {
            if (!string.IsNullOrEmpty(srcContact.Picture))
            {
                destContact.Picture = srcContact.Picture;
            }
            if(srcContact.PictureData != null && srcContact.PictureData.Length > 0)
            {
                if(destContact.PictureData == null || destContact.PictureData.Length == 0)
                    destContact.PictureData = srcContact.PictureData;
            }
        }

        /// <summary>
        /// Converts each source label to the destination's form. If a destination number matches
        /// after spaces and hyphens are removed, only its label is changed, and only when it
        /// differs; otherwise the number is added with its original formatting. Example: source
        /// "555-0100" labelled home against destination "5550100" labelled mobile relabels that
        /// entry to the converted home label. Empty source values are skipped.
        /// </summary>
        void MergePhoneNumber(IContact srcContact, IContact destContact)
        {
            foreach (IContactNormalProperty sourcePhone in srcContact.PhoneNumbers)
            {
                if (sourcePhone.ItemState == DataItemState.Deleted)
                    continue;

                bool sameValue = false;
                string label = this.ConvertLabel(sourceDevice, sourcePhone.Name, destDevice, PropertyLabelType.PhoneNumber);
                if (!string.IsNullOrEmpty(sourcePhone.Value))
                {
                	// 过滤空格和-字符
                    string sourceValue = Regex.Replace(sourcePhone.Value, @"[ -]", string.Empty); 
                    foreach (IContactNormalProperty destPhone in destContact.PhoneNumbers)
                    {
                        string destValue = !string.IsNullOrEmpty(destPhone.Value) ? Regex.Replace(destPhone.Value, @"[ -]", string.Empty) : string.Empty; // 过滤空格和-字符
                        if (TransferUtils.SameText(sourceValue, destValue))
                        {
                            sameValue = true;
                            if (!TransferUtils.SameText(label, destPhone.Name))
                            {
                                destPhone.BeginEdit();
                                destPhone.Name = label;
                                destPhone.EndEdit();
                            }
                            break;
                        }
                    }

                    if (!sameValue)
                    {
                        destContact.PhoneNumbers.Add(label, sourcePhone.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Same matching and relabelling as MergePhoneNumber, applied to SIP entries, with labels
        /// resolved in the PhoneNumber label set.
        /// </summary>
        void MergeSip(IContact srcContact, IContact destContact)
        {
            foreach (IContactNormalProperty sourceSip in srcContact.Sips)
            {
                if (sourceSip.ItemState == DataItemState.Deleted)
                    continue;

                bool sameValue = false;
                string label = this.ConvertLabel(sourceDevice, sourceSip.Name, destDevice, PropertyLabelType.PhoneNumber);
                if (!string.IsNullOrEmpty(sourceSip.Value))
                {
                    string sourceValue = Regex.Replace(sourceSip.Value, @"[ -]", string.Empty); // 过滤空格和-字符
                    foreach (IContactNormalProperty destSip in destContact.Sips)
                    {
                        string destValue = !string.IsNullOrEmpty(destSip.Value) ? Regex.Replace(destSip.Value, @"[ -]", string.Empty) : string.Empty; // 过滤空格和-字符
                        if (TransferUtils.SameText(sourceValue, destValue))
                        {
                            sameValue = true;
                            if (!TransferUtils.SameText(label, destSip.Name))
                            {
                                destSip.BeginEdit();
                                destSip.Name = label;
                                destSip.EndEdit();
                            }
                            break;
                        }
                    }

                    if (!sameValue)
                    {
                        destContact.Sips.Add(label, sourceSip.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Compares addresses with TransferUtils.SameText and removes no characters; a match only
        /// has its label updated, and anything else is added with the converted label.
        /// </summary>
        void MergeEmail(IContact srcContact, IContact destContact)
        {
            foreach (IContactNormalProperty sourceEmail in srcContact.Emails)
            {
                if (sourceEmail.ItemState == DataItemState.Deleted)
                    continue;

                bool sameValue = false;
                string label = this.ConvertLabel(sourceDevice, sourceEmail.Name, destDevice, PropertyLabelType.Email);
                if (!string.IsNullOrEmpty(sourceEmail.Value))
                {
                    foreach (IContactNormalProperty destEmail in destContact.Emails)
                    {
                        if (TransferUtils.SameText(sourceEmail.Value, destEmail.Value))
                        {
                            sameValue = true;
                            if (!TransferUtils.SameText(label, destEmail.Name))
                            {
                                destEmail.BeginEdit();
                                destEmail.Name = label;
                                destEmail.EndEdit();
                            }
                            break;
                        }
                    }

                    if (!sameValue)
                    {
                        destContact.Emails.Add(label, sourceEmail.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Compares IM values with TransferUtils.SameText; a match is relabelled when its label
        /// differs, and any other value is added.
        /// </summary>
        void MergeIM(IContact srcContact, IContact destContact)
        {
            foreach (IContactNormalProperty sourceIM in srcContact.IMAddresses)
            {
                if (sourceIM.ItemState == DataItemState.Deleted)
                    continue;

                bool sameValue = false;
                string label = this.ConvertLabel(sourceDevice, sourceIM.Name, destDevice, PropertyLabelType.IMType);
                if (!string.IsNullOrEmpty(sourceIM.Value))
                {
                    foreach (IContactNormalProperty destIM in destContact.IMAddresses)
                    {
                        if (TransferUtils.SameText(sourceIM.Value, destIM.Value))
                        {
                            sameValue = true;
                            if (!TransferUtils.SameText(label, destIM.Name))
                            {
                                destIM.BeginEdit();
                                destIM.Name = label;
                                destIM.EndEdit();
                            }
                            break;
                        }
                    }

                    if (!sameValue)
                    {
                        destContact.IMAddresses.Add(label, sourceIM.Value);
                    }
                }
            }
        }

        /// <summary>
        /// A date counts as already present only when the calendar day matches, with the time of
        /// day ignored, and either the converted label equals the destination label or the two
        /// label names are equal. Dates are not skipped for being empty. A same-day date whose
        /// labels differ on both tests is added as a second entry.
        /// </summary>
        void MergeDate(IContact srcContact, IContact destContact)
        {
            foreach (IContactDateProperty sourceDate in srcContact.Dates)
            {
                if (sourceDate.ItemState == DataItemState.Deleted)
                    continue;

                bool sameValue = false;
                string name;
                string label = this.ConvertLabel(sourceDevice, sourceDate.Name, destDevice, PropertyLabelType.Date, out name);
                foreach (IContactDateProperty destDate in destContact.Dates)
                {
                    string type, labelName;
                    this.GetContactPropertyType(destDate.Name, destDevice, PropertyLabelType.Date, out type, out labelName);

                    if (sourceDate.Value.Date == destDate.Value.Date)
                    {
                        // When neither the source nor the destination label resolves, both label
                        // names are empty strings and compare equal, so a same-day date counts as
                        // present.
                        if (TransferUtils.SameText(label, destDate.Name) || string.Equals(name, labelName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            sameValue = true;
                            if (!TransferUtils.SameText(label, destDate.Name))
                            {
                                destDate.BeginEdit();
                                destDate.Name = label;
                                destDate.EndEdit();
                            }
                            break;
                        }
                    }
                }

                if (!sameValue)
                {
                    destContact.Dates.Add(label, sourceDate.Value);
                }
            }
        }

        /// <summary>
        /// Addresses match when the streets agree under TransferUtils.SameTextStart and city,
        /// province, country, postal code and PO box agree under SameText. A new address gets those
        /// fields plus Address; ExtendedData is copied only by TransferRowToAddress.
        /// </summary>
        void MergeAddress(IContact srcContact, IContact destContact)
        {
            foreach (IAddressProperty sourceAddr in srcContact.Addresses)
            {
                if (sourceAddr.ItemState == DataItemState.Deleted)
                    continue;

                bool sameValue = false;
                string label = this.ConvertLabel(sourceDevice, sourceAddr.Name, destDevice, PropertyLabelType.Street);
                foreach (IAddressProperty destAddr in destContact.Addresses)
                {
                    if (TransferUtils.SameTextStart(sourceAddr.Street, destAddr.Street) &&
                        TransferUtils.SameText(sourceAddr.City, destAddr.City) &&
                        TransferUtils.SameText(sourceAddr.Province, destAddr.Province) &&
                        TransferUtils.SameText(sourceAddr.Country, destAddr.Country) &&
                        TransferUtils.SameText(sourceAddr.PostalCode, destAddr.PostalCode) && 
                        TransferUtils.SameText(sourceAddr.POBox, destAddr.POBox)
                        )
                    {
                        sameValue = true;
                        if (!TransferUtils.SameText(label, destAddr.Name))
                        {
                            destAddr.BeginEdit();
                            destAddr.Name = label;
                            destAddr.EndEdit();
                        }
                        break;
                    }
                }

                if (!sameValue)
                {
                    IAddressProperty item = destContact.Addresses.Add(label);
                    item.Address = sourceAddr.Address;
                    item.Country = sourceAddr.Country;
                    item.Province = sourceAddr.Province;
                    item.City = sourceAddr.City;
                    item.Street = sourceAddr.Street;
                    item.PostalCode = sourceAddr.PostalCode;
                    item.POBox = sourceAddr.POBox;
                }
            }
        }

        /// <summary>
        /// Matches on all five of company, title, department, job and office location, so a
        /// different value in any one of them adds a new entry. A new entry gets Company and Title
        /// through Add and the other three fields afterwards; Symbol and CompanyPronunciation are
        /// copied only for new contacts.
        /// </summary>
        void MergeOrganization(IContact srcContact, IContact destContact)
        {
            foreach (IOrganizationProperty sourceOrg in srcContact.Organizations)
            {
                if (sourceOrg.ItemState == DataItemState.Deleted)
                    continue;

                bool sameValue = false;
                string label = this.ConvertLabel(sourceDevice, sourceOrg.Name, destDevice, PropertyLabelType.Organization);
                foreach (IOrganizationProperty destOrg in destContact.Organizations)
                {
									if(TransferUtils.SameText(sourceOrg.Company, destOrg.Company) &&
										TransferUtils.SameText(sourceOrg.Title, destOrg.Title)&&
										TransferUtils.SameText(sourceOrg.Department, destOrg.Department)&&
										TransferUtils.SameText(sourceOrg.Job, destOrg.Job)&&
										TransferUtils.SameText(sourceOrg.OfficeLocation, destOrg.OfficeLocation))
                    {
                        sameValue = true;
                        if (!TransferUtils.SameText(label, destOrg.Name))
                        {
                            destOrg.BeginEdit();
                            destOrg.Name = label;
                            destOrg.EndEdit();
                        }
                        break;
                    }
                }

                if (!sameValue)
                {
                    IOrganizationProperty item = destContact.Organizations.Add(label, sourceOrg.Company, sourceOrg.Title);
                    item.Department = sourceOrg.Department;
                    item.Job = sourceOrg.Job;
                    item.OfficeLocation = sourceOrg.OfficeLocation;
                }
            }
        }

        /// <summary>
        /// Compares website values with TransferUtils.SameText; a match is relabelled when its
        /// label differs, and empty source values are skipped.
        /// </summary>
        void MergeWebSite(IContact srcContact, IContact destContact)
        {
            foreach (IContactNormalProperty sourceWebSite in srcContact.Websites)
            {
                if (sourceWebSite.ItemState == DataItemState.Deleted)
                    continue;

                bool sameValue = false;
                string label = this.ConvertLabel(sourceDevice, sourceWebSite.Name, destDevice, PropertyLabelType.Website);
                if (!string.IsNullOrEmpty(sourceWebSite.Value))
                {
                    foreach (IContactNormalProperty destWebSite in destContact.Websites)
                    {
                        if (TransferUtils.SameText(sourceWebSite.Value, destWebSite.Value))
                        {
                            sameValue = true;
                            if (!TransferUtils.SameText(label, destWebSite.Name))
                            {
                                destWebSite.BeginEdit();
                                destWebSite.Name = label;
                                destWebSite.EndEdit();
                            }
                            break;
                        }
                    }

                    if (!sameValue)
                    {
                        destContact.Websites.Add(label, sourceWebSite.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as MergeNickName, applied to notes and keyed on the Notes capability:
        /// separate entries when it is supported, otherwise one combined entry with
        /// newline-separated values.
        /// </summary>
        void MergeNote(IContact srcContact, IContact destContact)
        {
            foreach (IContactStringProperty sourceNote in srcContact.Notes)
            {
                if (sourceNote.ItemState == DataItemState.Deleted)
                    continue;

                if (string.IsNullOrEmpty(sourceNote.Value))
                    continue;

                if ((this.destCapacitabibities & ContactCapacitabilities.Notes) == ContactCapacitabilities.Notes)
                {
                    if (!this.PropExists(destContact.Notes, sourceNote.Value))
                    {
                        destContact.Notes.Add(sourceNote.Value);
                    }
                }
                else
                {
                    IContactStringProperty destNote;
                    if (!this.FindProp(destContact.Notes, sourceNote.Value, out destNote))
                    {
                        if (destNote != null)
                        {
                            destNote.BeginEdit();
                            destNote.Value += Environment.NewLine + sourceNote.Value;
                            destNote.EndEdit();
                        }
                        else
                        {
                            destContact.Notes.Add(sourceNote.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds destination group ids to targetContact, never the same id twice. For a contact with
        /// source groups, an iTunes backup destination matches each group by name within the
        /// contact's account; other destinations test every destination group with
        /// IsContactBelongsToGroup. A contact with no groups in a non-Local or unknown account goes
        /// into "Ungrouped_&lt;type&gt;" when its account has non-empty groups, or into the
        /// bare-type group otherwise, both looked up under the default account.
        /// </summary>
        void ProcessContactGroup(IContact sContact, IContact targetContact)
        {
            // 联系人有分组信息
            if (sContact.Groups.Count > 0)
            {
				// 目标手机也是Mac客户端
                if (destDevice.ConnectionMode == DeviceConnectionMode.iTunesBackup)
                {
                    foreach (IContactGroupProperty contactGroup in sContact.Groups)
                    {
                        IContactGroup findGroup = this.FindDestGroup(sContact.AccountName, contactGroup.Name);
                        if (findGroup != null)
                        {
							int id = findGroup.Id;
							if(!targetContact.Groups.Contains(id))
							{
                            	targetContact.Groups.Add(id);
                        	}
                        }
                    }
                }
                else
                {
	                foreach (IContactGroupProperty sourceGroup in sContact.Groups)
	                {
	                    foreach (IContactGroup destGroup in destDevice.ContactManager.Groups)
	                    {
	                        if (this.IsContactBelongsToGroup(sContact, sourceGroup, destGroup))
	                        {
	                            int id = destGroup.Id;
	                            if (!targetContact.Groups.Contains(id))
	                            {
	                                targetContact.Groups.Add(id);
	                            }
	                        }
	                    }
	                }
				}
            }
            else if (this.GetSourceAccountType(sContact.AccountName) != AccountKind.Local)
            {
                // 联系人没有分组信息, 给联系人加上默认分组的信息

                if (this.IsAnyAccountGroupContainsContacts(sContact.AccountName))
                {
                    // -1 stands for no group; GetGroupIDByName returns it on a miss.
                    int groupId = -1;
                    // 账户下的分组包含联系人
                    string sourceGroupName = "Ungrouped";
                    // Without an account type, the contact is given no catch-all group.
                    if (!string.IsNullOrEmpty(sContact.AccountType))
                    {
                        sourceGroupName = this.GroupNameConcatAccount(sourceGroupName, sContact.AccountName, sContact.AccountType);
                        groupId = this.GetGroupIDByName(sourceGroupName, defaultAccountName);
                        if (groupId > -1)
                        {
                            if (!targetContact.Groups.Contains(groupId))
                            {
                                targetContact.Groups.Add(groupId);
                            }
                        }
                    }
                }
				else
				{
					// Mirrors the bare-type group that CreateSpecialGroupOnDestDevice adds when
					// none of the account's groups has contacts.
					int groupId = GetGroupIDByName(sContact.AccountType, this.defaultAccountName);
					if(groupId > -1 && !targetContact.Groups.Contains(groupId))
					{
						targetContact.Groups.Add(groupId);
					}
				}
            }
        }

        /// <summary>
        /// Only destination groups of the default account can match. A Local source contact first
        /// matches by the group name carried on the contact. For every contact, the group name is
        /// then looked up by id on the source device and matched either bare or with the type
        /// suffix. Example: source group id 3 named "Family" in a "work" account matches
        /// destination "Family" or "Family_work".
        /// </summary>
        bool IsContactBelongsToGroup(IContact sourceContact, IContactGroupProperty contactGroup, IContactGroup targetGroup)
        {
			if(TransferUtils.SameText(targetGroup.AccountName, this.defaultAccountName))
			{
				if (this.GetSourceAccountType(sourceContact.AccountName) == AccountKind.Local &&  TransferUtils.SameText(contactGroup.Name, targetGroup.Name))
				{
					return true;
				}
				
                string groupName = this.GetGroupNameById(this.sourceDevice, contactGroup.GroupId);
				if (TransferUtils.SameText(groupName, targetGroup.Name))
                {
                    return true;
                }
                groupName = this.GroupNameConcatAccount(groupName, sourceContact.AccountName, sourceContact.AccountType);
                if (TransferUtils.SameText(groupName, targetGroup.Name))
                {
                    return true;
                }
	       	}
            return false;
        }

        /// <summary>
        /// Returns the first destination group whose name and account name both match under
        /// SameText, or -1 when none does.
        /// </summary>
        int GetGroupIDByName(string groupName, string accountName)
        {
            int count = destDevice.ContactManager.Groups.Count;
            for (int i = 0; i < count; i++)
            {
                IContactGroup destContactGroup = destDevice.ContactManager.Groups[i];
                if (TransferUtils.SameText(destContactGroup.Name, groupName) && TransferUtils.SameText(destContactGroup.AccountName, accountName))
                {
                    return destContactGroup.Id;
                }
            }
            return -1;
        }

        /// <summary>
        /// Linear search by id, returning an empty string when the id is not found;
        /// IsContactBelongsToGroup then passes it to GroupNameConcatAccount, which turns it into
        /// the bare account type.
        /// </summary>
        string GetGroupNameById(IMobileDevice device, int groupId)
        {
            foreach (IContactGroup group in device.ContactManager.Groups)
            {
                if (group.Id == groupId)
                    return group.Name;
            }

            return string.Empty;
        }

		/// <summary>
		/// Copies every SIP entry, including any marked Deleted, with its label converted in the
		/// Sip label set.
		/// </summary>
		void TransferRowToSip(IContactNormalPropertyList sSips, IContact tContact)
		{
			for(int i = 0; i < sSips.Count; i++)
			{
				IContactNormalProperty sIM = sSips[i];
				string label = ConvertLabel(sourceDevice, sIM.Name, destDevice, PropertyLabelType.Sip);
				
				IContactNormalProperty im = tContact.Sips.Add(label, sIM.Value);
			}
		}
		
		/// <summary>
		/// Copies every address with all of its fields, including ExtendedData.
		/// </summary>
		void TransferRowToAddress(IContactAddressPropertyList sAddresses, IContact tContact)
		{            
			for (int i = 0; i < sAddresses.Count; i++)
			{
				IAddressProperty sAddress = sAddresses[i];
				string label = ConvertLabel(sourceDevice, sAddress.Name, destDevice, PropertyLabelType.Street);
				
                IAddressProperty address = tContact.Addresses.Add(label);            	
                address.City = sAddress.City;
                address.Country = sAddress.Country;
                address.POBox = sAddress.POBox;
                address.PostalCode = sAddress.PostalCode;
                address.Province = sAddress.Province;
                address.ExtendedData = sAddress.ExtendedData;
                address.Address = sAddress.Address;
				
                // An empty Street falls back to the Address value.
                address.Street = !string.IsNullOrEmpty(sAddress.Street) ? sAddress.Street : sAddress.Address;
			}
		}
		
		
		/// <summary>
		/// Skips deleted entries and copies the Primary flag after Add.
		/// </summary>
		void TransferRowToPhoneNumbers(IContactNormalPropertyList sPhones, IContact tContact)
		{
			for(int i = 0; i < sPhones.Count; i++)
			{
				IContactNormalProperty sPhone = sPhones[i];
				if (sPhone.ItemState == DataItemState.Deleted)
                    continue;
				
				string label = ConvertLabel(sourceDevice, sPhone.Name, destDevice, PropertyLabelType.PhoneNumber);
				IContactNormalProperty phone = tContact.PhoneNumbers.Add(label, sPhone.Value);
				phone.Primary = sPhone.Primary;
			}
		}
		
		/// <summary>
		/// Skips deleted entries and copies every organization field, including Symbol and
		/// CompanyPronunciation.
		/// </summary>
		void TransferRowToOrg(IContactOrganizationPropertyList sOrgs, IContact tContact)
		{
			for(int i = 0; i < sOrgs.Count; i++)
			{
				IOrganizationProperty sOrg = sOrgs[i];
                if (sOrg.ItemState == DataItemState.Deleted)
                    continue;

				string label = ConvertLabel(sourceDevice, sOrg.Name, destDevice, PropertyLabelType.Organization);				
				IOrganizationProperty  org = tContact.Organizations.Add(label, sOrg.Company, sOrg.Title);
				org.Symbol = sOrg.Symbol;
				org.Job = sOrg.Job;
				org.Title = sOrg.Title;
				org.CompanyPronunciation = sOrg.CompanyPronunciation;
				org.Department = sOrg.Department;
				org.OfficeLocation = sOrg.OfficeLocation;	
			}
		}
		
		/// <summary>
		/// Skips deleted entries and copies ServiceProvider after Add.
		/// </summary>
		void TransferRowToIM(IContactIMPropertyList sIMs, IContact tContact)
		{
			for(int i = 0; i < sIMs.Count; i++)
			{
				IContactIMProperty sIM = sIMs[i];
				
				if (sIM.ItemState == DataItemState.Deleted)
                    continue;
				
				string label = ConvertLabel(sourceDevice, sIM.Name, destDevice, PropertyLabelType.IMType);
				IContactIMProperty im = tContact.IMAddresses.Add(label, sIM.Value);
				im.ServiceProvider = sIM.ServiceProvider;
			}
		}
		
		
		/// <summary>
		/// Skips deleted entries and copies the Primary flag after Add.
		/// </summary>
		void TransferRowToEmails(IContactNormalPropertyList sEmails, IContact tContact)
		{
			for(int i = 0; i < sEmails.Count; i++)
			{
				IContactNormalProperty sEmail = sEmails[i];
				
				if (sEmail.ItemState == DataItemState.Deleted)
                    continue;
				
				string label = ConvertLabel(sourceDevice, sEmail.Name, destDevice, PropertyLabelType.Email);
				IContactNormalProperty email = tContact.Emails.Add(label, sEmail.Value);
				email.Primary = sEmail.Primary;
			}
		}
		
		/// <summary>
		/// Skips deleted entries and copies each value with its converted label.
		/// </summary>
		void TransferRowToWeb(IContactNormalPropertyList sWebSites, IContact tContact)
		{
			for(int i = 0; i < sWebSites.Count; i++)
			{
				IContactNormalProperty sWebSite = sWebSites[i];
				if (sWebSite.ItemState == DataItemState.Deleted)
                    continue;
				
				string label = ConvertLabel(sourceDevice, sWebSite.Name, destDevice, PropertyLabelType.Website);
				IContactNormalProperty website = tContact.Websites.Add(label, sWebSite.Value);
			}
		}
		
		/// <summary>
		/// Skips deleted entries and adds each date under its converted label.
		/// </summary>
		void TransferRowToDate(IContactDatePropertyList sDates, IContact tContact)
		{
			for(int i = 0; i < sDates.Count; i++)
			{
				IContactDateProperty sDate = sDates[i];
				if (sDate.ItemState == DataItemState.Deleted)
                    continue;
				
				string label = ConvertLabel(sourceDevice, sDate.Name, destDevice, PropertyLabelType.Date);
				IContactDateProperty date = tContact.Dates.Add(label, Convert.ToDateTime(sDate.Value));
			}
		}

		/// <summary>
		/// Each nickname becomes its own entry, whatever the NickName capability; only
		/// MergeNickName folds values together.
		/// </summary>
		void TransferRowToNickName(IContactStringPropertyList sNicks, IContact tContact)
		{
			for(int i = 0; i < sNicks.Count; i++)
			{
				IContactStringProperty sNick = sNicks[i];	
            	if (sNick.ItemState == DataItemState.Deleted)
                    continue;

				IContactStringProperty nick = tContact.NickNames.Add(sNick.Value);

			}
		}
		
		/// <summary>
		/// Each note becomes its own entry, whatever the Notes capability; only MergeNote folds
		/// values together.
		/// </summary>
		void TransferRowToNote(IContactStringPropertyList sNotes, IContact tContact)
		{
			for(int i = 0; i < sNotes.Count; i++)
			{
				IContactStringProperty sNote = sNotes[i];
            	if (sNote.ItemState == DataItemState.Deleted)
                    continue;

				IContactStringProperty note = tContact.Notes.Add(sNote.Value);
			}
		}
		
		
		/// <summary>
		/// Puts the new contact under the default destination account when one was chosen, and
		/// otherwise keeps the source contact's own account. The other scalar fields are copied as
		/// they are, including empty or null values.
		/// </summary>
		void TransferRowToContact(IContact sContact, IContact dContact)
		{
			if(!string.IsNullOrEmpty(this.defaultAccountName))
			{
				dContact.AccountName = this.defaultAccountName;
				dContact.AccountType = this.defaultAccountType;
			}
			else
			{
				dContact.AccountName = sContact.AccountName;
				dContact.AccountType = sContact.AccountType;
			}
            dContact.CreateTime = sContact.CreateTime;
            dContact.ModifiedTime = sContact.ModifiedTime;
			dContact.Favorited = sContact.Favorited;
			dContact.FamilyPronunciation = sContact.FamilyPronunciation;
			dContact.GivenPronunciation = sContact.GivenPronunciation;
			dContact.MiddlePronunciation = sContact.MiddlePronunciation;
			dContact.MiddleName = sContact.MiddleName;
			dContact.FullName = sContact.FullName;
			dContact.Picture = sContact.Picture;
            dContact.PictureData = sContact.PictureData;
			dContact.RingTone = sContact.RingTone;
			dContact.Suffix = sContact.Suffix;		
			dContact.Prefix = sContact.Prefix;						
		}
		
		/// <summary>
		/// Resolves the value against the source's labels of the given type, through
		/// this.sourceDevice, then matches the resulting names among this.destDevice's labels. When
		/// the source label cannot be resolved, the value comes back unchanged.
		/// </summary>
		string ConvertLabel(IMobileDevice sourceDevice, string value, IMobileDevice destDevice, PropertyLabelType labelType)
		{
			string name, labelName;
            if (this.GetContactPropertyType(value, this.sourceDevice, labelType, out name, out labelName))
			{
				return this.GetContactLabelTypeID(name, labelName, this.destDevice, labelType);
			}
			return value;
		}

        /// <summary>
        /// Same conversion, also returning the source label's LabelName, which is empty when
        /// unresolved, for MergeDate's second test.
        /// </summary>
        string ConvertLabel(IMobileDevice sourceDevice, string value, IMobileDevice destDevice, PropertyLabelType labelType, out string labelName)
        {
            string name;
            if (this.GetContactPropertyType(value, this.sourceDevice, labelType, out name, out labelName))
            {
                return this.GetContactLabelTypeID(name, labelName, this.destDevice, labelType);
            }
            return value;
        }

		/// <summary>
		/// A value that parses as an int is treated as a label id, so "2" is looked up with Find(2,
		/// type); any other text is looked up by name. On a miss both outputs are empty strings and
		/// the result is false.
		/// </summary>
		private bool GetContactPropertyType(string value, IMobileDevice device, PropertyLabelType labelType, out string name, out string labelName)
        {
			int id;
			if(int.TryParse(value, out id))
			{				
				IContactPropertyLabel label = device.ContactManager.Labels.Find(id, labelType);
				if(label != null)
				{
					name = label.Name;
					labelName = label.LabelName;
					return true;
				}
			}
			else
			{
				IContactPropertyLabel label = device.ContactManager.Labels.Find(value, labelType);
				if(label != null)
				{
					name = label.Name;					
					labelName = label.LabelName;					
					return true;
				}
			}
			
			name = string.Empty;
			labelName = string.Empty;
			return false;
        }

        /// <summary>
        /// Scans the destination labels of this type for one whose LabelName or Name, with spaces
        /// removed, equals the requested one, ignoring case. Only the destination side is stripped:
        /// "HomePhone" matches "Home Phone", but "Home Phone" does not. A custom label returns its
        /// id as text, and a built-in one returns its LabelName when that differs from Name. A
        /// match whose Name equals its LabelName does not end the search.
        /// </summary>
        private string GetContactLabelTypeID(string name, string labelName, IMobileDevice device, PropertyLabelType labelType)
        {
            IContactPropertyLabel[] labels = device.ContactManager.Labels.GetLabels(labelType);
            if (labels != null)
            {
                foreach (IContactPropertyLabel label in labels)
                {
                    string destLabel = !string.IsNullOrEmpty(label.LabelName) ? label.LabelName.Replace(" ", string.Empty) : label.LabelName;
                    string destName = !string.IsNullOrEmpty(label.Name) ? label.Name.Replace(" ", string.Empty) : label.Name;
                    if (string.Compare(destLabel, labelName, true) == 0 || string.Compare(destName, name, true) == 0)
                    {
                        if (label.Kind == PropertyLabelKind.Custom)
                        {
                            return label.Id.ToString();
                        }
                        if (!string.Equals(label.Name, label.LabelName))
                        {
                            return label.LabelName;
                        }
                    }
                }
            }

            // With no usable match, the requested LabelName is returned, or Name when LabelName is
            // empty.
            return string.IsNullOrEmpty(labelName) ? name : labelName;
        }
	}
}
