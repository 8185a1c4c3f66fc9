/*
 * Represents one phone contact as a GH record plus eleven item lists (groups, numbers, emails, IM
 * and SIP accounts, addresses, organizations, websites, nicknames, notes, dates), built either
 * empty or from a ContactResponse.ContactNode. Saving branches on the base state into an add,
 * update or remove IQPacket wrapped in a YJ. OnSaveResponse and OnUpdateResponse then replace
 * local ids with device ids through FI.OG and accept the lists' pending changes. GZ(GH) turns the
 * record and each list's GetSubChanges output into a ContactNode, which GZ(XmlElement) serializes.
 * Each nested item class pairs a WVD record, seeded with a random local id, with EB methods that
 * convert to and from response items.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Xml;
    using ZALRELIN.Device.Android;
    using ZALRELIN.Device.Android.Protocols.Packets;

    /// <summary>
    /// Android Contact
    /// </summary>
    internal partial class GI : VVD<GI.GH>, FLH, XVD, ANH, WKH, YJK
    {
        /// <summary>
        /// Android Device
        /// </summary>
        private CH phone;
        /// <summary>
        /// Group List
        /// </summary>
        private KH groups;
        /// <summary>
        /// Email List
        /// </summary>
        private LH emails;
        /// <summary>
        /// Number List
        /// </summary>
        private LH numbers;
        /// <summary>
        /// Im Accounts
        /// </summary>
        private MH ims;
        /// <summary>
        /// Sip Accounts
        /// </summary>
        private LH sipAccounts;
        /// <summary>
        /// Address
        /// </summary>
        private NH addresses;
        /// <summary>
        /// Organization
        /// </summary>
        private PH organizations;
        /// <summary>
        /// Dates
        /// </summary>
        private QH dates;
        /// <summary>
        /// Websites
        /// </summary>
        private LH websites;
        /// <summary>
        /// Nicknames
        /// </summary>
        private OH nicknames;
        /// <summary>
        /// Notes
        /// </summary>
        private OH notes;

        /// <summary>
        /// Initializes a new instance of the <see cref="GI"/> class.
        /// </summary>
        /// <param name="phone">Android Device</param>
        internal GI(CH phone)
        {
            // The device reference is kept for the life of the contact. HF passes it to the copy,
            // LB reads phone.GZ.PC from it, the second constructor sends item labels to phone.XQ,
            // and SH.GE reaches it through Phone to resolve group names.
            this.phone = phone;

            // The group list is the only list that receives the owning contact. The SH items it
            // creates need that contact to look up their display name through Phone.ZF, while the
            // other lists hold items that carry their own labels.
            groups = new KH(this);
            // Every list below starts empty and non-null. The second constructor fills them from a
            // device node, and HF replaces each of them with a list seeded from another contact.
            emails = new LH();
            numbers = new LH();
            ims = new MH();
            sipAccounts = new LH();
            addresses = new NH();
            organizations = new PH();
            websites = new LH();
            nicknames = new OH();
            notes = new OH();
            dates = new QH();

            // This call comes last, after every list field and the phone field have been assigned.
            GZ();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GI"/> class.
        /// </summary>
        /// <param name="phone">Android Device</param>
        /// <param name="contact">Contact message</param>
        internal GI(CH phone, ContactResponse.ContactNode contact)
            : this(phone)
        {
            // The chained this(phone) call has already created the empty lists and a GH with a
            // random id. GH.EB now overwrites that id with node.id and copies the scalar fields,
            // so WC reflects the device id from here on.
            this.AQ.EB(phone, contact);

            // Groups
            if (contact.groups != null)
            {
                // Each group entry becomes an SH bound to this contact. The SH constructor copies
                // group.id into the local id and group.groupid into RG, so later lookups by group
                // id go through KH.Contains or SH.GE.
                foreach (ContactResponse.GroupItem group in contact.groups)
                {
                    groups.Add(new SH(this, group));
                }
                // Each list gets one AcceptChanges call after all of its items are added, the same
                // call the save handlers make after a successful response. Items loaded from the
                // device therefore end up treated like items the device has already confirmed. A
                // null array skips both the loop and this call.
                groups.AcceptChanges();
            }
            // Numbers
            if (contact.numbers != null)
            {
                foreach (ContactResponse.TextItem item in contact.numbers)
                {
                    // Only the lists whose items carry a label (numbers, emails, IMs, addresses,
                    // organizations, dates and SIP accounts) pass item.name to phone.XQ.GZ
                    // together with an ALH kind. Groups, websites, nicknames and notes skip this
                    // step.
                    numbers.Add(new UH(item));
                    phone.XQ.GZ(item.name, ALH.Phone);
                }
                numbers.AcceptChanges();
            }
            // Emails
            if (contact.emails != null)
            {
                foreach (ContactResponse.TextItem item in contact.emails)
                {
                    emails.Add(new UH(item));
                    phone.XQ.GZ(item.name, ALH.Email);
                }
                emails.AcceptChanges();
            }
            // Ims
            if (contact.ims != null)
            {
                foreach (ContactResponse.TextItem item in contact.ims)
                {
                    ims.Add(new WH(item));
                    phone.XQ.GZ(item.name, ALH.Im);
                }
                ims.AcceptChanges();
            }
            // Addresses
            if (contact.addresses != null)
            {
                foreach (ContactResponse.AddressItem item in contact.addresses)
                {
                    addresses.Add(new AI(item));
                    phone.XQ.GZ(item.name, ALH.Address);
                }
                addresses.AcceptChanges();
            }
            // Companies
            if (contact.organizations != null)
            {
                foreach (ContactResponse.OrganizationItem item in contact.organizations)
                {
                    organizations.Add(new CI(item));
                    phone.XQ.GZ(item.name, ALH.Organization);
                }
                organizations.AcceptChanges();
            }
            // Websites
            if (contact.websites != null)
            {
                foreach (ContactResponse.NamelessItem item in contact.websites)
                {
                    // Websites arrive as NamelessItem, so the UH(NamelessItem) constructor sets
                    // only the id and value. GE stays null, and on export rz writes only the value
                    // back.
                    websites.Add(new UH(item));
                }
                websites.AcceptChanges();
            }
            // Nicknames
            if (contact.nicknames != null)
            {
                foreach (ContactResponse.NamelessItem item in contact.nicknames)
                {
                    // Nicknames and notes share the YH item type and the OH list type. They differ
                    // only in which ContactNode array they are read from and written to.
                    nicknames.Add(new YH(item));
                }
                nicknames.AcceptChanges();
            }
            // Notes
            if (contact.notes != null)
            {
                foreach (ContactResponse.NamelessItem item in contact.notes)
                {
                    notes.Add(new YH(item));
                }
                notes.AcceptChanges();
            }
            // Dates
            if (contact.dates != null)
            {
                foreach (ContactResponse.TextItem item in contact.dates)
                {
                    // EI parses the date text into a UTC DateTime. A value that fails both parse
                    // attempts does not throw here; it leaves the date at whatever the failed
                    // parse produced.
                    dates.Add(new EI(item));
                    phone.XQ.GZ(item.name, ALH.Date);
                }
                dates.AcceptChanges();
            }
            // Sip Accounts
            if (contact.sip != null)
            {
                foreach (ContactResponse.TextItem item in contact.sip)
                {
                    // SIP accounts use the same UH item and LH list types as numbers, emails and
                    // websites. Only the ALH.Sip kind and the node.sip array tell them apart.
                    sipAccounts.Add(new UH(item));
                    phone.XQ.GZ(item.name, ALH.Sip);
                }
                sipAccounts.AcceptChanges();
            }
        }

        /// <summary>
        /// Edit State
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        private void OnMediaChanged(Object sender, DWD e)
        {
            // Only the three media change kinds are handled, and any other ZVD value is ignored.
            // Even for those three, base.XT() runs only while the contact's state is still
            // Unchanged. An added, modified or deleted contact keeps its state when a further
            // change arrives.
            switch (e.I)
            {
            case ZVD.MediaAdded:
            case ZVD.MediaEdit:
            case ZVD.MediaDelete:
                if (base.BU == YVD.Unchanged)
                {
                    base.XT();
                }
                break;
            }
        }

        /// <summary>
        /// Clone Contact
        /// </summary>
        /// <remarks>This is a shalow copy method.</remarks>
        public virtual Object HF()
        {
            // The one-argument constructor gives the copy fresh empty lists and a GH with a random
            // id. The next line then replaces that record with a clone of this contact's record,
            // so the copy ends up with the same WC as the source.
            GI copy = new GI(this.phone);
            copy.AQ = (GH) this.AQ.Clone();

            // Copy
            copy.groups = new KH(this, groups);
            copy.emails = new LH(emails);
            copy.addresses = new NH(addresses);
            copy.numbers = new LH(numbers);
            copy.ims = new MH(ims);
            copy.organizations = new PH(organizations);
            copy.websites = new LH(websites);
            copy.nicknames = new OH(nicknames);
            copy.notes = new OH(notes);
            copy.dates = new QH(dates);
            copy.sipAccounts = new LH(sipAccounts);

            GZ();

            return copy;
        }

        #region IDataAccess docode

        /// <summary>
        /// General Save Contact
        /// </summary>
        /// <param name="callback">Result Callback</param>
        /// <param name="state">Callback Status</param>
        /// <returns>Result Async</returns>
        public MMK LB(DKK callback, Object state)
        {
            // GZ returns null when no request is sent: for the Unchanged state, and for a Delete
            // whose id is zero. The null check keeps FB from being called in those cases, and the
            // same null goes back to the caller.
            WJ result = GZ(callback, state);
            if (result != null)
            {
                result.FB(this.phone.GZ.PC);
            }
            
            return result;
        }

        #endregion

        #region Save/Delete

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="callback">Call Back</param>
        /// <param name="state">User State</param>
        /// <returns>Result Async</returns>
        public WJ GZ(DKK callback, Object state)
        {
            // The base state picks the request. Add sends an add query answered by OnSaveResponse.
            // Modify sends an update query answered by OnUpdateResponse. Delete sends a remove
            // query with no response handler. Any other state falls through to return null without
            // sending anything.
            switch (base.BU)
            {
            case YVD.Add:
                return CreateXmlRequest(MediaAction.add, OnSaveResponse, callback, state);
            case YVD.Delete:
                // WC reads AQ.I. A contact loaded from the device or confirmed by a save response
                // carries the device id there. For a zero id the packet is skipped and the delete
                // is completed locally.
                if (WC != 0)
                {
                    return CreateRemoveRequest(null, callback, state);
                }
                // With no request to wait for, YQ() runs at once. The callback, if one was given,
                // then receives an EKK built from the state object and this contact, with a zero
                // code and an empty text. Execution then breaks out to the final return null.
                YQ();
                if (callback != null)
                {
                    callback(this, new EKK(state, this, AKK.MediaUpload, 0, string.Empty, FKK.Data));
                }
                break;
            case YVD.Modify:
                return CreateXmlRequest(MediaAction.update, OnUpdateResponse, callback, state);
            }

            return null;
        }

        /// <summary>
        /// Remove Contact
        /// </summary>
        /// <param name="handler">The response handler.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state object.</param>
        /// <returns>Async result</returns>
        private WJ CreateRemoveRequest(IQResponseEventHandler handler, DKK callback, Object state)
        {
            // Construct Contact query
            IQPacket packet = new IQPacket(IQPacketType.@set, new ContactQuery(MediaAction.remove, this.ry()));
            // The remove packet is a set-type IQ carrying a ContactQuery with MediaAction.remove
            // and the node from ry(). In the Delete state GH.EB fills only node.id, and each list
            // contributes the items GetSubChanges returns for Delete, exported with the state
            // their own EB picks. The handler is whatever the caller passes, and GZ passes null.
            return new YJ(this, packet, handler, callback, state);
        }

        /// <summary>
        /// Save Address Book with xml command.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="handler">The response handler.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>Async Result</returns>
        private WJ CreateXmlRequest(MediaAction action, IQResponseEventHandler handler, DKK callback, Object state)
        {
            // Construct Contact query
            IQPacket packet = new IQPacket(IQPacketType.@set, new ContactXmlQuery(action, this));
            // Unlike the remove path, this query is given the contact object itself rather than a
            // prebuilt node. Add and update both go through this path and differ only in the
            // MediaAction and the response handler attached to the YJ.
            return new YJ(this, packet, handler, callback, state);
        }

        /// <summary>
        /// Response 
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        private void OnSaveResponse(Object sender, IQResponseEventArgs e)
        {
            // Any state other than IQResponseType.response takes the else branch. There every
            // list's changes are rejected and base.VT() runs, so a failed add leaves no
            // half-applied ids.
            if (e.State == IQResponseType.response)
            {
                ContactResponse response = e.GetResponse<ContactResponse>();
                // A response without items still reaches the accept step below. The lists are
                // accepted and YQ() runs even though no ids were copied.
                if (response.items != null)
                {
                    // Only the first node is inspected, because the break runs after it whether or
                    // not its ids matched. Any further nodes in the response are ignored.
                    foreach (ContactResponse.ContactNode node in response.items)
                    {
                        // Both ids must be non-zero before anything is copied. For example, a node
                        // with oldid 917 and id 42 sets WC to 42 and copies nameid and the account
                        // name and type. A node with id 0 copies nothing, but the lists are still
                        // accepted below.
                        if (node.oldid != 0 && node.id != 0)
                        {
                            this.WC = node.id;
                            NameId = node.nameid;
                            IF = node.accountname;
                            JF = node.accounttype;
                            // Each public list property returns its concrete list field, and every
                            // list type here (KH, LH, MH, NH, OH, PH, QH) implements FI. These
                            // casts back to FI therefore hold for all eleven calls.
                            UpdateOldIds(node.groups, (FI) ZF);
                            UpdateOldIds(node.numbers, (FI) BG);
                            UpdateOldIds(node.emails, (FI) AG);
                            UpdateOldIds(node.ims, (FI) CG);
                            UpdateOldIds(node.sip, (FI) JG);
                            UpdateOldIds(node.organizations, (FI) EG);
                            UpdateOldIds(node.nicknames, (FI) GG);
                            UpdateOldIds(node.websites, (FI) FG);
                            UpdateOldIds(node.notes, (FI) HG);
                            UpdateOldIds(node.addresses, (FI) DG);
                            UpdateOldIds(node.dates, (FI) IG);
                        }
                        break;
                    }
                }

                // All eleven lists are accepted before YQ() runs, so any code triggered by YQ()
                // already sees the device ids and no pending sub-changes.
                groups.AcceptChanges();
                emails.AcceptChanges();
                numbers.AcceptChanges();
                ims.AcceptChanges();
                sipAccounts.AcceptChanges();
                addresses.AcceptChanges();
                organizations.AcceptChanges();
                websites.AcceptChanges();
                nicknames.AcceptChanges();
                notes.AcceptChanges();
                dates.AcceptChanges();

                YQ();
            }
            else
            {
                // The failure path rejects the pending changes in all eleven lists, in the same
                // order as the accept path, then calls base.VT() on the contact itself.
                groups.RejectChanges();
                emails.RejectChanges();
                numbers.RejectChanges();
                ims.RejectChanges();
                sipAccounts.RejectChanges();
                addresses.RejectChanges();
                organizations.RejectChanges();
                websites.RejectChanges();
                nicknames.RejectChanges();
                notes.RejectChanges();
                dates.RejectChanges();
                base.VT();
            }
        }

        /// <summary>
        /// Response 
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        private void OnUpdateResponse(Object sender, IQResponseEventArgs e)
        {
            // This handler has no failure branch. A response in any other state leaves the lists'
            // pending changes neither accepted nor rejected, and YQ() does not run.
            if (e.State == IQResponseType.response)
            {
                ContactResponse response = e.GetResponse<ContactResponse>();
                if (response.items != null)
                {
                    foreach (ContactResponse.ContactNode node in response.items)
                    {
                        // Unlike OnSaveResponse, the node is matched on node.id equal to the
                        // current WC, and nodes for other ids are skipped. An update never changes
                        // WC, nameid or the account fields; only the icon and the sub-item ids are
                        // taken from the matched node.
                        if (node.id == this.WC)
                        {
                            // Inform
                            if (!string.IsNullOrEmpty(node.icon))
                            {
                                // When the returned icon text equals the UN.I(1865) string, the
                                // SP.I value is stored in its place. Any other non-empty value is
                                // stored unchanged.
                                if (node.icon == UN.I(1865))
                                {
                                    node.icon = SP.I;
                                }
                                this.AQ.DB = node.icon;
                            }
                            // After the icon step, the sub-item ids are remapped in the same order
                            // that OnSaveResponse uses.
                            UpdateOldIds(node.groups, (FI) ZF);
                            UpdateOldIds(node.numbers, (FI) BG);
                            UpdateOldIds(node.emails, (FI) AG);
                            UpdateOldIds(node.ims, (FI) CG);
                            UpdateOldIds(node.sip, (FI) JG);
                            UpdateOldIds(node.organizations, (FI) EG);
                            UpdateOldIds(node.nicknames, (FI) GG);
                            UpdateOldIds(node.websites, (FI) FG);
                            UpdateOldIds(node.notes, (FI) HG);
                            UpdateOldIds(node.addresses, (FI) DG);
                            UpdateOldIds(node.dates, (FI) IG);
                            break;
                        }
                    }
                }

                // Acceptance happens for any successful response, including one whose items array
                // is null or contains no node with this contact's id.
                groups.AcceptChanges();
                emails.AcceptChanges();
                numbers.AcceptChanges();
                ims.AcceptChanges();
                sipAccounts.AcceptChanges();
                addresses.AcceptChanges();
                organizations.AcceptChanges();
                websites.AcceptChanges();
                nicknames.AcceptChanges();
                notes.AcceptChanges();
                dates.AcceptChanges();

                YQ();
            }
        }

        /// <summary>
        /// Set the oldid to new id.
        /// </summary>
        /// <param name="sources">None Nameless Items</param>
        /// <param name="list">Collection</param>
        private void UpdateOldIds(DataSubNode[] sources, FI list)
        {
            // The same helper serves all eleven node arrays, since each item type is passed as
            // DataSubNode[]. A null array is skipped. Entries with oldid 0 are skipped too, so
            // items the device reports without an old id keep their current WC.
            if (sources != null)
            {
                foreach (DataSubNode source in sources)
                {
                    if (source.oldid != 0)
                    {
                        // FI.OG passes oldId to the list's UD lookup and, when an item comes back,
                        // sets its WC to newId. For example, a number created locally with random
                        // id 123456 and reported as oldid 123456, id 77 now has WC 77. An old id
                        // that matches no item changes nothing.
                        list.OG(source.oldid, source.id);
                    }
                }
            }
        }

        #endregion

        #region Parse Xml method

        /// <summary>
        /// Parse Xml 
        /// </summary>
        /// <param name="xml">Xml</param>
        public void GZ(XmlElement xml)
        {
            // The XML body depends on the base state. Modify writes a diff between the original
            // and current records, Delete writes the node from the current record, and every other
            // state writes ry().
            SLJ serializer = new SLJ();

            if (base.BU == YVD.Modify)
            {
                // Media
                ContactResponse.ContactNode original = GZ((GH) base.CU);
                // Both nodes go through GZ(GH), which reads this contact's lists with the current
                // Modify state. The two nodes therefore carry the same sub-item arrays and differ
                // only in the scalar fields of base.CU and AQ.
                ContactResponse.ContactNode current = GZ(this.AQ);

                // When CR.I reports true for the current and original base64 icon strings,
                // original.icon is set to SP.I before the diff is written. Otherwise both icon
                // fields are passed as they are.
                if (CR.I(current.icondata, (original.icondata)))
                {
                    original.icon = SP.I;
                }
                // This serializer overload receives the node type, the current node and the
                // original node together. The other branches use the two-argument overload with a
                // single node.
                serializer.I(xml, typeof(ContactResponse.ContactNode), current, original);
            }
            else if (base.BU == YVD.Delete)
            {
                // For Delete, GH.EB fills only node.id, and each list adds the items GetSubChanges
                // yields for Delete, exported in their own states.
                ContactResponse.ContactNode node = GZ(this.AQ);
                serializer.I(xml, node);
            }
            else
            {
                serializer.I(xml, this.ry());
            }
        }
        #endregion

        #region Internal

        /// <summary>
        /// Get Contact Node
        /// </summary>
        /// <returns></returns>
        public ContactResponse.ContactNode ry()
        {
            // ry() builds the node from the live record held in AQ. GZ(GH) is also called directly
            // with base.CU when the original is needed.
            return GZ(this.AQ);
        }

        /// <summary>
        /// Get Contact Node
        /// </summary>
        /// <returns></returns>
        public ContactResponse.ContactNode GZ(GH media)
        {
            // The contact's state is read once and used both for the record export and for every
            // GetSubChanges call, so the whole node is built for one state. Each item is still
            // exported with its own BU state. For example, a number added to a modified contact
            // comes out with DataUpdateState.Add.
            YVD state = base.BU;
            // GH.EB always sets node.id. It fills the remaining scalar fields only for Add and
            // Modify, and it never sets the array fields, which are assigned below.
            ContactResponse.ContactNode node = media.EB(state);

            // Group
            if (groups != null)
            {
                // Groups are exported through RH.EB. A group entry's id and groupid are written
                // for Add and Modify, while a Delete entry carries only its id and the Remove
                // state.
                List<ContactResponse.GroupItem> items = new List<ContactResponse.GroupItem>();
                foreach (SH item in groups.GetSubChanges(state))
                {
                    items.Add(item.AQ.EB(item.BU));
                }
                // An array is assigned only when at least one item came back. With no sub-changes,
                // the node's array field keeps the value a new ContactNode starts with.
                if (items.Count > 0)
                {
                    node.groups = items.ToArray();
                }
            }
            // Number
            if (numbers != null)
            {
                List<ContactResponse.TextItem> items = new List<ContactResponse.TextItem>();
                foreach (UH item in numbers.GetSubChanges(state))
                {
                    // During export each labelled item is passed to phone.XQ.GZ as the item object
                    // with its ALH kind, whereas the constructor passes only the item's name. The
                    // same step appears for emails, IMs, addresses, organizations, dates and SIP
                    // accounts.
                    this.phone.XQ.GZ(item, ALH.Phone);
                    items.Add(item.AQ.EB(item.BU));
                }
                if (items.Count > 0)
                {
                    node.numbers = items.ToArray();
                }
            }
            // Emails
            if (emails != null)
            {
                List<ContactResponse.TextItem> items = new List<ContactResponse.TextItem>();
                foreach (UH item in emails.GetSubChanges(state))
                {
                    this.phone.XQ.GZ(item, ALH.Email);
                    items.Add(item.AQ.EB(item.BU));
                }
                if (items.Count > 0)
                {
                    node.emails = items.ToArray();
                }
            }
            // Ims
            if (ims != null)
            {
                List<ContactResponse.TextItem> items = new List<ContactResponse.TextItem>();
                // IM items export through VH.EB. An entry with an empty display name falls back to
                // its protocol name, so the name field is filled whenever either value is set.
                foreach (WH item in ims.GetSubChanges(state))
                {
                    this.phone.XQ.GZ(item, ALH.Im);
                    items.Add(item.AQ.EB(item.BU));
                }
                if (items.Count > 0)
                {
                    node.ims = items.ToArray();
                }
            }
            // Addresses
            if (addresses != null)
            {
                List<ContactResponse.AddressItem> items = new List<ContactResponse.AddressItem>();
                foreach (AI item in addresses.GetSubChanges(state))
                {
                    this.phone.XQ.GZ(item, ALH.Address);
                    items.Add(item.AQ.EB(item.BU));
                }
                if (items.Count > 0)
                {
                    node.addresses = items.ToArray();
                }
            }

            // Organizations
            if (organizations != null)
            {
                List<ContactResponse.OrganizationItem> items = new List<ContactResponse.OrganizationItem>();
                foreach (CI item in organizations.GetSubChanges(state))
                {
                    this.phone.XQ.GZ(item, ALH.Organization);
                    items.Add(item.AQ.EB(item.BU));
                }
                if (items.Count > 0)
                {
                    node.organizations = items.ToArray();
                }
            }

            // Websites
            if (websites != null)
            {
                List<ContactResponse.NamelessItem> items = new List<ContactResponse.NamelessItem>();
                foreach (UH item in websites.GetSubChanges(state))
                {
                    // Websites use UH.TH.rz instead of EB and are written as NamelessItem. Only
                    // id, value and state reach the node; a display name set on a website entry is
                    // not exported.
                    items.Add(item.AQ.rz(item.BU));
                }
                if (items.Count > 0)
                {
                    node.websites = items.ToArray();
                }
            }
            // Nicknames
            if (nicknames != null)
            {
                List<ContactResponse.NamelessItem> items = new List<ContactResponse.NamelessItem>();
                foreach (YH item in nicknames.GetSubChanges(state))
                {
                    // Nicknames and notes export through XH.EB. A Modify item carries its value
                    // but no state field, while Add and Delete items set DataUpdateState
                    // explicitly.
                    items.Add(item.AQ.EB(item.BU));
                }
                if (items.Count > 0)
                {
                    node.nicknames = items.ToArray();
                }
            }
            // Notes
            if (notes != null)
            {
                List<ContactResponse.NamelessItem> items = new List<ContactResponse.NamelessItem>();
                foreach (YH item in notes.GetSubChanges(state))
                {
                    items.Add(item.AQ.EB(item.BU));
                }
                if (items.Count > 0)
                {
                    node.notes = items.ToArray();
                }
            }
            // Dates
            if (dates != null)
            {
                List<ContactResponse.TextItem> items = new List<ContactResponse.TextItem>();
                // Dates export through DI.EB, which formats the DateTime with the same UN.I(1868)
                // pattern and invariant culture used when parsing. Values the device sent in that
                // form therefore round-trip unchanged.
                foreach (EI item in dates.GetSubChanges(state))
                {
                    this.phone.XQ.GZ(item, ALH.Date);
                    items.Add(item.AQ.EB(item.BU));
                }
                if (items.Count > 0)
                {
                    node.dates = items.ToArray();
                }
            }
            // Sip
            if (sipAccounts != null)
            {
                List<ContactResponse.TextItem> items = new List<ContactResponse.TextItem>();
                foreach (UH item in sipAccounts.GetSubChanges(state))
                {
                    this.phone.XQ.GZ(item, ALH.Sip);
                    items.Add(item.AQ.EB(item.BU));
                }
                if (items.Count > 0)
                {
                    node.sip = items.ToArray();
                }
            }

            // Nothing in this method changes the contact or its lists, so it can be called
            // repeatedly, as GZ(XmlElement) does for the original and current records.
            return node;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Phone 
        /// </summary>
        public CH Phone
        {
            get
            {
                return this.phone;
            }
        }

        /// <summary>
        /// Id
        /// </summary>
        public Int32 WC
        {
            get
            {
                // WC is the same value as AQ.I: a random local id for a contact that has never
                // been saved, and the device id after loading or after OnSaveResponse accepts a
                // node with both ids non-zero. GZ checks it for zero before sending a remove.
                return this.AQ.I;
            }
            set
            {
                this.AQ.I = value;
            }
        }

        /// <summary>
        /// Account Name
        /// </summary>
        public String IF
        {
            get
            {
                // The account name and type are read from node.accountname and node.accounttype on
                // load and overwritten by OnSaveResponse. GH.EB writes them back for Add and
                // Modify.
                return this.AQ.dk;
            }
            set
            {
                this.AQ.dk = value;
            }
        }

        /// <summary>
        /// Account Type
        /// </summary>
        public String JF
        {
            get
            {
                return this.AQ.dl;
            }
            set
            {
                this.AQ.dl = value;
            }
        }

        /// <summary>
        /// Name id
        /// </summary>
        public Int32 NameId
        {
            get
            {
                // The name id comes from node.nameid and, after an add, from the save response
                // node. It is exported as node.nameid.
                return this.AQ.Z;
            }
            set
            {
                this.AQ.Z = value;
            }
        }

        /// <summary>
        /// Given Name
        /// </summary>
        public String KF
        {
            get
            {
                // The given, middle and family names are stored in the CMH held in AQ.dn. GH.EB
                // maps them to givenname, middlename and familyname in both directions.
                return this.AQ.dn.I;
            }
            set
            {
                this.AQ.dn.I = value;
            }
        }

        /// <summary>
        /// Middle Name
        /// </summary>
        public String LF
        {
            get
            {
                return this.AQ.dn.Z;
            }
            set
            {
                this.AQ.dn.Z = value;
            }
        }

        /// <summary>
        /// Family name
        /// </summary>
        public String MF
        {
            get
            {
                return this.AQ.dn.AB;
            }
            set
            {
                this.AQ.dn.AB = value;
            }
        }

        public String NF
        {
            get
            {
                // This property reads and writes dn.EB. Neither GH.EB overload touches dn.EB, so
                // the value is not carried in the ContactNode built by this class.
                return this.AQ.dn.EB;
            }
            set
            {
                this.AQ.dn.EB = value;
            }
        }

        /// <summary>
        /// Display Name
        /// </summary>
        public String OF
        {
            get
            {
                // The display name is stored in AQ.CB. Neither GH.EB overload reads or writes CB,
                // so it is not filled from a device node and not exported. Node.name goes to dm
                // and dn.DB instead.
                return this.AQ.CB;
            }
            set
            {
                this.AQ.CB = value;
            }
        }


        /// <summary>
        /// Contact Icon
        /// </summary>
        public String PF
        {
            get
            {
                // The icon text comes from node.icon on load and may be replaced by
                // OnUpdateResponse. It is exported as-is for Add and Modify, except that
                // GZ(XmlElement) may swap the original's value for SP.I when building a diff.
                return this.AQ.DB;
            }
            set
            {
                this.AQ.DB = value;
            }
        }

        /// <summary>
        /// Contact Icon Data
        /// </summary>
        public Byte[] QF
        {
            get
            {
                // The icon bytes are decoded from base64 node.icondata on load and encoded back to
                // base64 on export. A null array means no icondata is sent.
                return this.AQ.dq;
            }
            set
            {
                this.AQ.dq = value;
            }
        }

        /// <summary>
        /// Ringtone
        /// </summary>
        public String RF
        {
            get
            {
                // The ringtone maps to node.ringtone in both directions for Add and Modify.
                return this.AQ.dr;
            }
            set
            {
                this.AQ.dr = value;
            }
        }

        /// <summary>
        /// Edit Time
        /// </summary>
        public DateTime SF
        {
            get
            {
                // The edit and create times live in AQ.ds and AQ.dt. Neither GH.EB overload copies
                // them, so they only change through these setters.
                return this.AQ.ds;
            }
            set
            {
                this.AQ.ds = value;
            }
        }

        /// <summary>
        /// Create Time
        /// </summary>
        public DateTime BD
        {
            get
            {
                return this.AQ.dt;
            }
            set
            {
                this.AQ.dt = value;
            }
        }

        /// <summary>
        /// Honorific Prefix
        /// </summary>
        public String TF
        {
            get
            {
                // The prefix and suffix map to node.prefix and node.suffix through dn.BB and
                // dn.CB.
                return this.AQ.dn.BB;
            }
            set
            {
                this.AQ.dn.BB = value;
            }
        }

        /// <summary>
        /// Honorific Suffix
        /// </summary>
        public String UF
        {
            get
            {
                return this.AQ.dn.CB;
            }
            set
            {
                this.AQ.dn.CB = value;
            }
        }

        /// <summary>
        /// Phonetic Given Name
        /// </summary>
        public String VF
        {
            get
            {
                // The phonetic names map to phoneticgiven, phoneticfamily and phoneticmiddle
                // through FB, GB and HB respectively, in both GH.EB overloads.
                return this.AQ.FB;
            }
            set
            {
                this.AQ.FB = value;
            }
        }

        /// <summary>
        /// Phonetic Family Name
        /// </summary>
        public String WF
        {
            get
            {
                return this.AQ.GB;
            }
            set
            {
                this.AQ.GB = value;
            }
        }

        /// <summary>
        /// Phonetic Middle Name
        /// </summary>
        public String XF
        {
            get
            {
                return this.AQ.HB;
            }
            set
            {
                this.AQ.HB = value;
            }
        }

        /// <summary>
        /// Marked as favourite contact
        /// </summary>
        public bool YF
        {
            get
            {
                // The favourite flag is stored as a bool and sent as node.stared: 1 when true, 0
                // when false. On load, any non-zero stared value reads as true.
                return this.AQ.du;
            }
            set
            {
                this.AQ.du = value;
            }
        }

        /// <summary>
        /// Group List
        /// </summary>
        public HLH ZF
        {
            get
            {
                // Each list is exposed through its interface type. The save handlers cast these
                // same properties back to FI, so every returned object must stay one of the
                // concrete list classes that implement FI.
                return this.groups;
            }
        }

        /// <summary>
        /// Email List
        /// </summary>
        public KLH AG
        {
            get
            {
                return this.emails;
            }
        }

        /// <summary>
        /// Number List
        /// </summary>
        public KLH BG
        {
            get
            {
                return this.numbers;
            }
        }

        /// <summary>
        /// Im Account List
        /// </summary>
        public LLH CG
        {
            get
            {
                return this.ims;
            }
        }

        /// <summary>
        /// Address list
        /// </summary>
        public PLH DG
        {
            get
            {
                return this.addresses;
            }
        }

        /// <summary>
        /// Organization
        /// </summary>
        public NLH EG
        {
            get
            {
                return this.organizations;
            }
        }

        /// <summary>
        /// Website Collection
        /// </summary>
        public KLH FG
        {
            get
            {
                return this.websites;
            }
        }

        /// <summary>
        /// Nickname Collection
        /// </summary>
        public MLH GG
        {
            get
            {
                return this.nicknames;
            }
        }

        /// <summary>
        /// Note Collection
        /// </summary>
        public MLH HG
        {
            get
            {
                return this.notes;
            }
        }

        /// <summary>
        /// Date Collection
        /// </summary>
        public OLH IG
        {
            get
            {
                return this.dates;
            }
        }

        /// <summary>
        /// Sip 
        /// </summary>
        public KLH JG
        {
            get
            {
                return this.sipAccounts;
            }
        }

        #endregion

        #region Inner class

        /// <summary>
        /// Mobile Meida Class
        /// </summary>
        internal class GH : WVD
        {
            /// <summary>
            /// Local id
            /// </summary>
            public int I;

            /// <summary>
            /// Source Id
            /// </summary>
            public string dj;

            /// <summary>
            /// Name Id
            /// </summary>
            public int Z;

            /// <summary>
            /// Contact id
            /// </summary>
            public int AB;

            /// <summary>
            /// Version
            /// </summary>
            public int BB;

            /// <summary>
            /// Account Name
            /// </summary>
            public string dk;

            /// <summary>
            /// Account Type
            /// </summary>
            public string dl;

            /// <summary>
            /// Name
            /// </summary>
            public string dm;

            /// <summary>
            /// Contact Info
            /// </summary>
            public CMH dn;

            /// <summary>
            /// Dirty Status
            /// </summary>
            public bool dp;

            /// <summary>
            /// Display Name
            /// </summary>
            public string CB;

            /// <summary>
            /// Contact Icon
            /// </summary>
            public string DB;

            /// <summary>
            /// Image Data
            /// </summary>
            public byte[] dq;

            /// <summary>
            /// Ring Tone
            /// </summary>
            public string dr;

            /// <summary>
            /// Edit Time
            /// </summary>
            public DateTime ds;

            /// <summary>
            /// Create Time
            /// </summary>
            public DateTime dt;

            /// <summary>
            /// Phonetic Given Name
            /// </summary>
            public string FB;

            /// <summary>
            /// Phonetic Family Name
            /// </summary>
            public string GB;

            /// <summary>
            /// Phonetic Middle Name
            /// </summary>
            public string HB;

            /// <summary>
            /// Stared
            /// </summary>
            public bool du;

            // PublicConstructor
            /// <summary>
            /// Initializes a new instance of the <see cref="GH"/> class.
            /// </summary>
            public GH()
            {
                // Each record seeds a new Random from a fresh Guid's hash, so records created at
                // the same moment are unlikely to share a seed. Random.Next() returns a value from
                // 0 to Int32.MaxValue - 1, so local ids are never negative. The same pattern
                // appears in every item record below.
                Random random = new Random(Guid.NewGuid().GetHashCode());
                this.I = random.Next();
            }

            #region Internal
            /// <summary>
            /// Set the GH property
            /// </summary>
            /// <param name="phone">Device</param>
            /// <param name="node">Media</param>
            internal void EB(CH phone, ContactResponse.ContactNode node)
            {
                // The local id is replaced by the device id, so records built from a node never
                // keep their random id.
                this.I = node.id;
                dj = node.sourceid;
                this.Z = node.nameid;
                AB = node.contactid;
                dk = node.accountname;
                dl = node.accounttype;
                BB = node.version;
                // node.name is stored twice, in dn.DB and in dm. On export, node.name is written
                // from dn.DB and then from dm, so dm is the value that ends up in the node.
                dn.DB = node.name;
                dn.I = node.givenname;
                dn.Z = node.middlename;
                dn.AB = node.familyname;
                dm = node.name;
                dn.BB = node.prefix;
                dn.CB = node.suffix;
                FB = node.phoneticgiven;
                HB = node.phoneticmiddle;
                GB = node.phoneticfamily;
                dr = node.ringtone;
                DB = node.icon;
                // Icon data is decoded only when present. Invalid base64 makes
                // Convert.FromBase64String throw FormatException, which is traced and swallowed,
                // leaving dq at its previous value.
                if (node.icondata != null)
                {
                    try
                    {
                        dq = Convert.FromBase64String(node.icondata);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }

                // Any non-zero dirty or stared value maps to true. For example, 2 reads as true
                // and is exported back as 1.
                dp = node.dirty == 0 ? false : true;
                du = node.stared == 0 ? false : true;
            }

            /// <summary>
            /// Clone
            /// </summary>
            public override Object Clone()
            {
                // The copy comes from WVD.Clone. This override only casts the result back to GH.
                GH copy = (GH) base.Clone();
                return copy;
            }

            /// <summary>
            /// Update
            /// </summary>
            /// <param name="state">Update state</param>
            public ContactResponse.ContactNode EB(YVD state)
            {
                // node.id is set for every state. Only Add and Modify fill the rest, so a Delete
                // or Unchanged export is a node carrying just the id.
                ContactResponse.ContactNode node = new ContactResponse.ContactNode();
                node.id = this.I;
                switch (state)
                {
                case YVD.Add:
                case YVD.Modify:
                    {
                        node.sourceid = dj;
                        node.nameid = Z;
                        node.contactid = AB;
                        node.accountname = dk;
                        node.accounttype = dl;
                        node.version = BB;
                        node.name = dn.DB;
                        node.givenname = dn.I;
                        node.middlename = dn.Z;
                        node.familyname = dn.AB;
                        node.name = dm;
                        node.prefix = dn.BB;
                        node.suffix = dn.CB;
                        node.phoneticgiven = FB;
                        node.phoneticmiddle = HB;
                        node.phoneticfamily = GB;
                        node.ringtone = dr;
                        node.icon = DB;
                        // Icon bytes are base64-encoded only when present. A null dq leaves
                        // node.icondata unset.
                        if (dq != null)
                        {
                            try
                            {
                                node.icondata = Convert.ToBase64String(dq);
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine(ex.Message);
                            }
                        }

                        // The bools are written as 0 or 1, the inverse of the mapping used when
                        // loading.
                        node.dirty = (dp == false) ? 0 : 1;
                        node.stared = (du == false) ? 0 : 1;
                    }
                    break;
                }

                return node;
            }

            #endregion
        }

        /// <summary>
        /// Multi Contact List
        /// </summary>
        /// <typeparam name="TEntry"></typeparam>
        internal partial class HH<TItem, TEntry> : ZALRELIN.Device.DataItemList<TItem, TEntry>, GLH<TEntry> where TItem : class, XVD, TEntry, new() where TEntry : class, TLH
        {
            /// <summary>
            /// Contact device
            /// </summary>
            protected GI contact;

            // PublicConstructor
            public HH()
            {
            }

            // PublicConstructor
            public HH(GI contact)
            {
                // This constructor stores the contact for derived lists such as KH, which pass it
                // on to new SH items. The lists built without a contact leave the field null.
                this.contact = contact;
            }

            // PublicConstructor
            public HH(GI contact, IEnumerable<TEntry> list)
                : this(list)
            {
                this.contact = contact;
            }

            #region IDataItemList<TEntry> Members
            /// <summary>
            /// The new item comes from TItem's parameterless constructor, so it gets a random local
            /// id and no other values, and it is added before being returned. Callers fill in its
            /// fields afterwards, as IH.JB and JH.JB do.
            /// </summary>
            public virtual TItem JB()
            {
                TItem item = new TItem();
                this.Add(item);
                return item;
            }

            /// <summary>
            /// The explicit GLH members forward to the class's own JB, UD and the base
            /// RejectChanges, so code holding only the interface reaches the same list.
            /// </summary>
            TEntry GLH<TEntry>.JB()
            {
                return JB();
            }

            TEntry GLH<TEntry>.UD(Int32 id)
            {
                return UD(id);
            }

            void GLH<TEntry>.RejectChanges()
            {
                base.RejectChanges();
            }

            #endregion
        }

        /// <summary>
        /// Phone Contact Collection
        /// </summary>
        internal class IH<TItem, TEntry> : HH<TItem, TEntry>, ILH<TEntry> where TItem : class, TEntry, new() where TEntry : class, ULH
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="IH{TItem, TEntry}"/> class.
            /// </summary>
            public IH()
            {

            }

            /// <summary>
            /// Initializes a new instance of the <see cref="IH{TItem, TEntry}"/> class.
            /// </summary>
            /// <param name="list">List</param>
            public IH(IEnumerable<TEntry> list)
                : base(list)
            {

            }

            /// <summary>
            /// Find item by display name.
            /// </summary>
            /// <param name="name">Name</param>
            /// <returns>Contact item</returns>
            public TEntry GZ(string name)
            {
                // This is a linear scan comparing GE with the == string operator, which is ordinal
                // and case-sensitive. It returns the first match, or null when no entry matches or
                // the list is empty.
                TItem item;
                foreach (TEntry entry in this)
                {
                    // TItem and TEntry are separate type parameters with no conversion declared
                    // between them, so the cast goes through object. It succeeds because every
                    // entry in these lists is a TItem.
                    item = (TItem) ((Object) entry);
                    if (item.GE == name)
                    {
                        TEntry found = (TEntry) ((Object) item);
                        return found;
                    }
                }

                return (TEntry) ((Object) null);
            }

            #region ILH<TEntry> Members

            /// <summary>
            /// Add Contact Item
            /// </summary>
            /// <param name="display">Display Name</param>
            /// <returns>Contact Item</returns>
            public TEntry JB(string display)
            {
                // The new entry is created and added by HH.JB, then labelled. The returned entry
                // is already in the list, so the caller must not add it again.
                TEntry entry = base.JB();
                entry.GE = display;
                return entry;
            }

            /// <summary>
            /// Add Contact Item
            /// </summary>
            /// <param name="id">Id</param>
            /// <returns>Contact Item</returns>
            public TEntry JB(Int32 id)
            {
                // The id is turned into its decimal text and used as the display name. For
                // example, JB(3) creates an entry whose GE is "3".
                return JB(id.ToString());
            }

            TEntry ILH<TEntry>.JB(string display)
            {
                return JB(display);
            }

            TEntry ILH<TEntry>.JB(Int32 id)
            {
                return JB(id);
            }

            #endregion
        }

        /// <summary>
        /// Phone Contact Collection
        /// </summary>
        internal class JH<TItem, TEntry> : IH<TItem, TEntry> where TItem : class, TEntry, new() where TEntry : class, XLH
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="JH{TItem, TEntry}"/> class.
            /// </summary>
            public JH()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="JH{TItem, TEntry}"/> class.
            /// </summary>
            /// <param name="list">List</param>
            public JH(IEnumerable<TEntry> list)
                : base(list)
            {
            }

            /// <summary>
            /// Add Contact Item
            /// </summary>
            /// <param name="display">Display Name</param>
            /// <param name="value">Value</param>
            /// <returns>Contact Item</returns>
            public TEntry JB(string display, string value)
            {
                // The entry is created and labelled through IH.JB(display), then its value is set.
                // The result is one new list entry with both fields filled.
                TEntry entry = JB(display);
                entry.SG = value;
                return entry;
            }


            /// <summary>
            /// Add Contact Item
            /// </summary>
            /// <param name="id">Id</param>
            /// <param name="value">Value</param>
            /// <returns>Contact Item</returns>
            public TEntry JB(Int32 id, string value)
            {
                // The same decimal-text conversion as IH.JB(Int32) is applied, so JB(2, value)
                // labels the entry "2".
                return JB(id.ToString(), value);
            }
        }

        /// <summary>
        /// Group List
        /// </summary>
        internal class KH : HH<SH, WLH>, HLH, FI
        {
            /// <summary>
            /// Group List
            /// </summary>
            /// <param name="contact"></param>
            public KH(GI contact)
                : base(contact)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="KH"/> class.   
            /// </summary>
            /// <param name="contact">Contact</param>
            /// <param name="list">Collection</param>
            public KH(GI contact, IEnumerable<WLH> list)
                : base(contact, list)
            {
            }

            /// <summary>
            /// Add new term
            /// </summary>
            /// <param name="id">Id</param>
            /// <returns>Group</returns>
            public WLH JB(Int32 id)
            {
                // The id given here is stored as the group id (RG), not as the entry's own id. The
                // SH keeps a fresh random local id and is bound to this list's contact, so its GE
                // lookup works.
                WLH item = new SH(this.contact, id);
                this.Add(item);
                return item;
            }

            /// <summary>
            /// Checks if the list contains the specific group id.
            /// </summary>
            /// <param name="groupid">Id</param>
            /// <returns>id exists</returns>
            public Boolean Contains(int groupid)
            {
                // Membership is tested against RG, the group id, not against WC. For example,
                // Contains(5) is true when any entry refers to group 5, whatever its local id.
                foreach (SH group in this)
                {
                    if (group.RG == groupid)
                    {
                        return true;
                    }
                }

                return false;
            }

            #region IOldId Members

            /// <summary>
            /// Set the Oldid to new id
            /// </summary>
            /// <param name="oldId">Old id</param>
            /// <param name="newId">New Id</param>
            public void OG(Int32 oldId, Int32 newId)
            {
                // The entry is found by its current id through UD. Only its WC changes; RG stays
                // the same.
                SH item = UD(oldId);
                if (item != null)
                {
                    item.WC = newId;
                }
            }

            #endregion
        }

        /// <summary>
        /// Contact Number List
        /// </summary>
        internal class LH : JH<UH, XLH>, KLH, FI
        {
            /// <summary>
            /// Number List
            /// </summary>
            public LH()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="LH"/> class.
            /// </summary>
            /// <param name="list">Collection</param>
            public LH(IEnumerable<XLH> list)
                : base(list)
            {
            }

            #region IOldId Members

            /// <summary>
            /// Set the Oldid to new id
            /// </summary>
            /// <param name="oldId">Old id</param>
            /// <param name="newId">New Id</param>
            public void OG(Int32 oldId, Int32 newId)
            {
                // As in every FI list here, an oldId with no matching entry is ignored rather than
                // treated as an error.
                UH item = UD(oldId);
                if (item != null)
                {
                    item.WC = newId;
                }
            }

            #endregion

            /// <summary>
            /// The JLH members forward to JH.JB, so the entry is created, labelled and given its
            /// value in one step.
            /// </summary>
            XLH JLH<XLH>.JB(string display, string value)
            {
                return JB(display, value);
            }

            XLH JLH<XLH>.JB(Int32 id, string value)
            {
                return JB(id, value);
            }
        }

        /// <summary>
        /// Im List
        /// </summary>
        internal class MH : JH<WH, YLH>, LLH, FI
        {
            /// <summary>
            /// Im List
            /// </summary>
            public MH()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MH"/> class.
            /// </summary>
            /// <param name="list">Collection</param>
            public MH(IEnumerable<YLH> list)
                : base(list)
            {
            }

            #region IOldId Members

            /// <summary>
            /// Set the Oldid to new id
            /// </summary>
            /// <param name="oldId">Old id</param>
            /// <param name="newId">New Id</param>
            public void OG(Int32 oldId, Int32 newId)
            {
                // MH remaps IM ids through UD in the same way as LH, setting WC on the matching
                // WH.
                WH item = UD(oldId);
                if (item != null)
                {
                    item.WC = newId;
                }
            }

            #endregion

            YLH JLH<YLH>.JB(string display, string value)
            {
                return JB(display, value);
            }

            YLH JLH<YLH>.JB(Int32 id, string value)
            {
                return JB(id, value);
            }
        }

        /// <summary>
        /// Address List
        /// </summary>
        internal class NH : IH<AI, AMH>, PLH, FI
        {
            /// <summary>
            /// Address List
            /// </summary>
            public NH()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="NH"/> class.
            /// </summary>
            /// <param name="list">Collection</param>
            public NH(IEnumerable<AMH> list)
                : base(list)
            {
            }

            #region IOldId Members

            /// <summary>
            /// Set the Oldid to new id
            /// </summary>
            /// <param name="oldId">Old id</param>
            /// <param name="newId">New Id</param>
            public void OG(Int32 oldId, Int32 newId)
            {
                // Address entries are remapped by their current id, in the same way as numbers.
                AI item = UD(oldId);
                if (item != null)
                {
                    item.WC = newId;
                }
            }

            #endregion
        }

        /// <summary>
        /// Nickname List
        /// </summary>
        internal class OH : HH<YH, ZLH>, MLH, FI
        {
            /// <summary>
            /// Nickname List
            /// </summary>
            public OH()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="OH"/> class.
            /// </summary>
            /// <param name="list">Collection</param>
            public OH(IEnumerable<ZLH> list)
                : base(list)
            {
            }

            /// <summary>
            /// Add new terms
            /// </summary>
            /// <param name="value">Value</param>
            /// <returns>Nickname</returns>
            public ZLH JB(string value)
            {
                // The nickname or note is created with a random local id and the given value, and
                // added before it is returned. That id is sent with DataUpdateState.Add and later
                // replaced by OG when the device reports it as an oldid.
                YH item = new YH(value);
                this.Add(item);
                return item;
            }

            #region IOldId Members

            /// <summary>
            /// Set the Oldid to new id
            /// </summary>
            /// <param name="oldId">Old id</param>
            /// <param name="newId">New Id</param>
            public void OG(Int32 oldId, Int32 newId)
            {
                // Remapping finds the YH by its random local id and sets the device id.
                YH item = UD(oldId);
                if (item != null)
                {
                    item.WC = newId;
                }
            }

            #endregion
        }

        /// <summary>
        /// Organization list
        /// </summary>
        internal class PH : IH<CI, BMH>, NLH, FI
        {
            /// <summary>
            /// Organization List
            /// </summary>
            public PH()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="PH"/> class.
            /// </summary>
            /// <param name="list">Collection</param>
            public PH(IEnumerable<BMH> list)
                : base(list)
            {
            }

            /// <summary>
            /// Add new terms
            /// </summary>
            /// <param name="display">Display Name</param>
            /// <param name="company">Company</param>
            /// <param name="title">Title</param>
            /// <returns>Organization</returns>
            public BMH JB(string display, string company, string title)
            {
                // The organization gets a random id plus name, company and title. Department, job
                // description, symbol, phonetic name and office location stay null until set.
                CI item = new CI(display, company, title);
                this.Add(item);
                return item;
            }

            /// <summary>
            /// Add new terms
            /// </summary>
            /// <param name="id">Id</param>
            /// <param name="company">Company</param>
            /// <param name="title">Title</param>
            /// <returns>Organization</returns>
            public BMH JB(Int32 id, string company, string title)
            {
                // The id becomes the decimal-text display name, as in IH.JB(Int32).
                return JB(id.ToString(), company, title);
            }

            #region IOldId Members

            /// <summary>
            /// Set the Oldid to new id
            /// </summary>
            /// <param name="oldId">Old id</param>
            /// <param name="newId">New Id</param>
            public void OG(Int32 oldId, Int32 newId)
            {
                CI item = UD(oldId);
                if (item != null)
                {
                    item.WC = newId;
                }
            }

            #endregion
        }

        /// <summary>
        /// Date List
        /// </summary>
        internal class QH : IH<EI, VLH>, OLH, FI
        {
            /// <summary>
            /// Date List
            /// </summary>
            public QH()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="QH"/> class.
            /// </summary>
            /// <param name="list">Collection</param>
            public QH(IEnumerable<VLH> list)
                : base(list)
            {
            }

            /// <summary>
            /// Add Date
            /// </summary>
            /// <param name="display">Display</param>
            /// <param name="value">Date</param>
            /// <returns>Date</returns>
            public VLH JB(string display, DateTime value)
            {
                // The date is stored exactly as passed, with no conversion to UTC, unlike dates
                // parsed from a node, which DI.EB converts.
                VLH item = new EI(display, value);
                this.Add(item);
                return item;
            }

            /// <summary>
            /// Add Date
            /// </summary>
            /// <param name="id">Id</param>
            /// <param name="value">Date</param>
            /// <returns></returns>
            public VLH JB(Int32 id, DateTime value)
            {
                // JB(4, value) creates an entry named "4" holding the given date.
                return JB(id.ToString(), value);
            }

            #region IOldId Members

            /// <summary>
            /// Set the Oldid to new id
            /// </summary>
            /// <param name="oldId">Old id</param>
            /// <param name="newId">New Id</param>
            public void OG(Int32 oldId, Int32 newId)
            {
                // Date entries are remapped by their current id, in the same way as the other
                // lists.
                EI item = UD(oldId);
                if (item != null)
                {
                    item.WC = newId;
                }
            }

            #endregion
        }

        /// <summary>
        /// Contact Group
        /// </summary>
        internal class SH : VVD<SH.RH>, WLH
        {
            #region Media
            /// <summary>
            /// Contact
            /// </summary>
            private GI contact;
            #endregion

            #region Internal
            /// <summary>
            /// Mobile Media Class
            /// </summary>
            public class RH : WVD
            {
                /// <summary>
                /// Local Id
                /// </summary>
                public Int32 I;

                /// <summary>
                /// Group Id
                /// </summary>
                public Int32 Z;

                // PublicConstructor
                /// <summary>
                /// Initializes a new instance of the <see cref="RH"/> class.
                /// </summary>
                public RH()
                {
                    // A newly created group record has a random local id and group id 0 until the
                    // constructor or RG sets it.
                    Random random = new Random(Guid.NewGuid().GetHashCode());
                    this.I = random.Next();
                }

                /// <summary>
                /// Paser 
                /// </summary>
                /// <param name="group"></param>
                public void EB(ContactResponse.GroupItem group)
                {
                    // Both the entry id and the group id are taken from the response item.
                    this.I = group.id;
                    this.Z = group.groupid;
                }

                /// <summary>
                /// To group
                /// </summary>
                /// <returns>Group</returns>
                public ContactResponse.GroupItem EB(YVD state)
                {
                    // The item id is always set. Add marks the item with DataUpdateState.Add,
                    // Modify leaves the state field unset, and Delete marks it Remove with only
                    // the id. Other states return just the id.
                    ContactResponse.GroupItem item = new ContactResponse.GroupItem();
                    item.id = this.I;
                    switch (state)
                    {
                    case YVD.Add:
                    case YVD.Modify:
                        {
                            if (state == YVD.Add)
                            {
                                item.state = DataUpdateState.Add;
                            }
                            item.id = this.I;
                            item.groupid = Z;
                        }
                        break;
                    case YVD.Delete:
                        item.state = DataUpdateState.Remove;
                        break;
                    }

                    return item;
                }
            }
            #endregion

            // PublicConstructor
            public SH()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="SH"/> class.
            /// </summary>
            /// <param name="contact">Contact</param>
            /// <param name="groupId">Group Id</param>
            internal SH(GI contact, int groupId)
            {
                // The group id is stored while the local id stays random. This constructor is used
                // by KH.JB(Int32).
                this.contact = contact;
                this.AQ.Z = groupId;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="SH"/> class.
            /// </summary>
            /// <param name="contact">Contact</param>
            /// <param name="group">Group Data</param>
            internal SH(GI contact, ContactResponse.GroupItem group)
            {
                // The group is loaded from a response item, so both ids come from the device.
                this.contact = contact;
                this.AQ.EB(group);
            }

            /// <summary>
            /// Create Copy
            /// </summary>
            public virtual Object Clone()
            {
                // The copy shares the contact reference with the source but gets its own RH clone,
                // so changing RG on one does not affect the other.
                SH copy = (SH) base.MemberwiseClone();
                copy.AQ = (RH) this.AQ.Clone();
                return copy;
            }

            #region Properties

            /// <summary>
            /// Id
            /// </summary>
            public Int32 WC
            {
                get
                {
                    return this.AQ.I;
                }
                set
                {
                    this.AQ.I = value;
                }
            }

            /// <summary>
            /// Group Id
            /// </summary>
            public Int32 RG
            {
                get
                {
                    return this.AQ.Z;
                }
                set
                {
                    this.AQ.Z = value;
                }
            }

            /// <summary>
            /// Display Name
            /// </summary>
            public String GE
            {
                get
                {
                    // The name is resolved on every read by looking up RG in the phone's group
                    // list. An unknown group id yields an empty string, and there is no setter. A
                    // contact must have been supplied through a two-argument constructor, because
                    // the parameterless one leaves it null.
                    QLH group = this.contact.Phone.ZF.UD(RG);
                    if (group != null)
                    {
                        return group.GE;
                    }
                    return string.Empty;
                }
            }
            #endregion
        }

        /// <summary>
        /// Contact Number
        /// </summary>
        internal class UH : VVD<UH.TH>, XLH
        {
            /// <summary>
            /// Mobile Media Class
            /// </summary>
            public class TH : WVD
            {
                /// <summary>
                /// Local Id
                /// </summary>
                public Int32 I;

                /// <summary>
                /// Display Name
                /// </summary>
                public String dv;

                /// <summary>
                /// Value
                /// </summary>
                public String Z;

                /// <summary>
                /// Primary
                /// </summary>
                public Int32 dw;
                
                // PublicConstructor
                /// <summary>
                /// Initializes a new instance of the <see cref="TH"/> class.
                /// </summary>
                public TH()
                {
                    // A new number record has a random local id and a null label and value.
                    Random random = new Random(Guid.NewGuid().GetHashCode());
                    this.I = random.Next();
                }

                #region Internal
                /// <summary>
                /// Set the value from textitem
                /// </summary>
                /// <param name="item">Number</param>
                public void EB(ContactResponse.TextItem item)
                {
                    // The record is loaded from a TextItem: id, label, value and the primary flag
                    // as an int.
                    this.I = item.id;
                    dv = item.name;
                    Z = item.value;
                    dw = item.primary;
                }

                /// <summary>
                /// Export Contact Number Item
                /// </summary>
                /// <returns>Item</returns>
                public ContactResponse.TextItem EB(YVD state)
                {
                    // Add and Modify export the label, value and primary flag, and only Add sets
                    // DataUpdateState.Add. Delete sends the id with Remove. Any other state sends
                    // only the id.
                    ContactResponse.TextItem item = new ContactResponse.TextItem();
                    item.id = this.I;
                    switch (state)
                    {
                    case YVD.Add:
                    case YVD.Modify:
                        if (state == YVD.Add)
                        {
                            item.state = DataUpdateState.Add;
                        }
                        item.name = dv;
                        item.value = Z;
                        item.primary = dw;
                        break;
                    case YVD.Delete:
                        item.state = DataUpdateState.Remove;
                        break;
                    }

                    return item;
                }

                /// <summary>
                /// Export Contact Name less Item
                /// </summary>
                /// <returns>Item</returns>
                public ContactResponse.NamelessItem rz(YVD state)
                {
                    // This is the nameless form used for websites. Only the value is written, so a
                    // label stored in dv is dropped.
                    ContactResponse.NamelessItem item = new ContactResponse.NamelessItem();
                    item.id = this.I;
                    switch (state)
                    {
                    case YVD.Add:
                    case YVD.Modify:
                        if (state == YVD.Add)
                        {
                            item.state = DataUpdateState.Add;
                        }
                        item.value = Z;
                        break;
                    case YVD.Delete:
                        item.state = DataUpdateState.Remove;
                        break;
                    }

                    return item;
                }
                #endregion
            }

            // PublicConstructor
            public UH()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="UH"/> class.
            /// </summary>
            /// <param name="item">Number</param>
            public UH(ContactResponse.TextItem item)
            {
                // This constructor is used for numbers, emails and SIP accounts loaded from the
                // device. The id is the device id.
                this.AQ.EB(item);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="UH"/> class.
            /// </summary>
            /// <param name="item">Number</param>
            public UH(ContactResponse.NamelessItem item)
            {
                // Only the id and value are set. The label stays null, which matches how rz
                // exports websites.
                this.AQ.I = item.id;
                this.AQ.Z = item.value;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="UH"/> class.
            /// </summary>
            /// <param name="name">Name</param>
            /// <param name="value">Phone</param>
            public UH(string name, string value)
            {
                // A locally created entry gets a label and value, while its id stays random until
                // a save response remaps it.
                this.AQ.dv = name;
                this.AQ.Z = value;
            }

            /// <summary>
            /// Create Duplicated Instance 
            /// </summary>
            public virtual Object Clone()
            {
                // The copy has its own TH record, so changes to the copy's fields do not reach the
                // source.
                UH copy = (UH) base.MemberwiseClone();
                copy.AQ = (TH) this.AQ.Clone();
                return copy;
            }

            #region Properties

            /// <summary>
            /// Id
            /// </summary>
            public Int32 WC
            {
                get
                {
                    return this.AQ.I;
                }
                set
                {
                    this.AQ.I = value;
                }
            }

            /// <summary>
            /// Display Name
            /// </summary>
            public String GE
            {
                get
                {
                    return this.AQ.dv;
                }
                set
                {
                    this.AQ.dv = value;
                }
            }

            /// <summary>
            /// Value
            /// </summary>
            public String SG
            {
                get
                {
                    return this.AQ.Z;
                }
                set
                {
                    this.AQ.Z = value;
                }
            }

            /// <summary>
            /// Primary
            /// </summary>
            public int TG
            {
                get
                {
                    // The primary flag is kept as the raw int from the TextItem and sent back
                    // unchanged, unlike dates, which convert it to a bool.
                    return this.AQ.dw;
                }
                set
                {
                    this.AQ.dw = value;
                }
            }

            #endregion
        }

        /// <summary>
        /// Contact Im
        /// </summary>
        internal class WH : VVD<WH.VH>, YLH
        {
            /// <summary>
            /// Mobile Media Class
            /// </summary>
            public class VH : WVD
            {
                /// <summary>
                /// Local Id
                /// </summary>
                public Int32 I;

                /// <summary>
                /// Display Name
                /// </summary>
                public String dx;

                /// <summary>
                /// Custom Protocol Name
                /// </summary>
                public String Z;

                /// <summary>
                /// Value
                /// </summary>
                public String AB;

                /// <summary>
                /// Primary
                /// </summary>
                public Int32 dy;

                // PublicConstructor
                /// <summary>
                /// Initializes a new instance of the <see cref="VH"/> class.
                /// </summary>
                public VH()
                {
                    // A new IM record has a random local id. Its label, protocol name and account
                    // stay null until set.
                    Random random = new Random(Guid.NewGuid().GetHashCode());
                    this.I = random.Next();
                }

                #region Internal
                /// <summary>
                /// Set the value from textitem
                /// </summary>
                /// <param name="item">Im</param>
                public void EB(ContactResponse.TextItem item)
                {
                    // The response has a single name field, so it fills both the display name and
                    // the protocol name.
                    this.I = item.id;
                    dx = item.name;
                    Z = item.name;
                    AB = item.value;
                    dy = item.primary;
                }

                /// <summary>
                /// Export Contact Im Item
                /// </summary>
                /// <returns>Item</returns>
                public ContactResponse.TextItem EB(YVD state)
                {
                    ContactResponse.TextItem item = new ContactResponse.TextItem();
                    item.id = this.I;
                    switch (state)
                    {
                    case YVD.Add:
                    case YVD.Modify:
                        if (state == YVD.Add)
                        {
                            item.state = DataUpdateState.Add;
                        }
                        // When the display name is null or empty, the protocol name is sent
                        // instead. For example, dx "" and Z "custom" give item.name "custom".
                        item.name = dx;
                        if (string.IsNullOrEmpty(item.name))
                        {
                            item.name = Z;
                        }
                        item.value = AB;
                        item.primary = dy;
                        break;
                    case YVD.Delete:
                        item.state = DataUpdateState.Remove;
                        break;
                    }

                    return item;
                }

                /// <summary>
                /// Export Contact Name less Item
                /// </summary>
                /// <returns>Item</returns>
                public ContactResponse.NamelessItem sa(YVD state)
                {
                    // This nameless export carries only the account value and drops both name
                    // fields.
                    ContactResponse.NamelessItem item = new ContactResponse.NamelessItem();
                    item.id = this.I;
                    switch (state)
                    {
                    case YVD.Add:
                    case YVD.Modify:
                        if (state == YVD.Add)
                        {
                            item.state = DataUpdateState.Add;
                        }
                        item.value = AB;
                        break;
                    case YVD.Delete:
                        item.state = DataUpdateState.Remove;
                        break;
                    }

                    return item;
                }
                #endregion
            }

            // PublicConstructor
            public WH()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="WH"/> class.
            /// </summary>
            /// <param name="item">Im</param>
            public WH(ContactResponse.TextItem item)
            {
                this.AQ.EB(item);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="WH"/> class.
            /// </summary>
            /// <param name="item">Im</param>
            public WH(ContactResponse.NamelessItem item)
            {
                // Only the id and account value are filled, so the label and protocol name start
                // out null.
                this.AQ.I = item.id;
                this.AQ.AB = item.value;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="WH"/> class.
            /// </summary>
            /// <param name="name">Name</param>
            /// <param name="value">Account</param>
            public WH(string name, string value)
            {
                // The label goes to dx only. The protocol name Z stays null, so export uses the
                // label.
                this.AQ.dx = name;
                this.AQ.AB = value;
            }

            /// <summary>
            /// Create Duplicated Instance 
            /// </summary>
            public virtual Object Clone()
            {
                WH copy = (WH) base.MemberwiseClone();
                copy.AQ = (VH) this.AQ.Clone();
                return copy;
            }

            #region Properties

            /// <summary>
            /// Id
            /// </summary>
            public Int32 WC
            {
                get
                {
                    return this.AQ.I;
                }
                set
                {
                    this.AQ.I = value;
                }
            }

            /// <summary>
            /// Display Name
            /// </summary>
            public String GE
            {
                get
                {
                    return this.AQ.dx;
                }
                set
                {
                    this.AQ.dx = value;
                }
            }

            /// <summary>
            /// Im name
            /// </summary>
            public String UG
            {
                get
                {
                    // UG reads and writes the protocol name, the fallback that VH.EB uses when the
                    // display name is empty.
                    return this.AQ.Z;
                }
                set
                {
                    this.AQ.Z = value;
                }
            }

            /// <summary>
            /// Value
            /// </summary>
            public String SG
            {
                get
                {
                    return this.AQ.AB;
                }
                set
                {
                    this.AQ.AB = value;
                }
            }

            /// <summary>
            /// Primary
            /// </summary>
            public int TG
            {
                get
                {
                    return this.AQ.dy;
                }
                set
                {
                    this.AQ.dy = value;
                }
            }

            #endregion
        }

        /// <summary>
        /// Contact Nameless Item
        /// </summary>
        internal class YH : VVD<YH.XH>, ZLH
        {
            /// <summary>
            /// Mobile Media Class
            /// </summary>
            public class XH : WVD
            {
                /// <summary>
                /// Local Id
                /// </summary>
                public Int32 I;

                /// <summary>
                /// Value
                /// </summary>
                public String dz;

                // PublicConstructor
                /// <summary>
                /// Initializes a new instance of the <see cref="XH"/> class.
                /// </summary>
                public XH()
                {
                    // A new nickname or note record has a random id and a null value.
                    Random random = new Random(Guid.NewGuid().GetHashCode());
                    this.I = random.Next();
                }

                #region Interal
                /// <summary>
                /// Parse 
                /// </summary>
                /// <param name="item">Nickname</param>
                public void EB(ContactResponse.NamelessItem item)
                {
                    // Only the id and value are read, since NamelessItem has no label.
                    this.I = item.id;
                    dz = item.value;
                }

                /// <summary>
                /// Export
                /// </summary>
                /// <returns>Item</returns>
                public ContactResponse.NamelessItem EB(YVD state)
                {
                    // Unlike the other item types, Add and Modify are separate cases, but the
                    // result is the same: Add carries the Add state and the value, Modify carries
                    // only the value, and Delete carries Remove.
                    ContactResponse.NamelessItem item = new ContactResponse.NamelessItem();
                    item.id = this.I;
                    switch (state)
                    {
                    case YVD.Add:
                        item.state = DataUpdateState.Add;
                        item.value = dz;
                        break;
                    case YVD.Modify:
                        item.value = dz;
                        break;
                    case YVD.Delete:
                        item.state = DataUpdateState.Remove;
                        break;
                    }

                    return item;
                }
                #endregion
            }

            // PublicConstructor
            public YH()
            {
            }

            // PublicConstructor
            public YH(string value)
            {
                // A locally created value keeps its random id until OG remaps it after a save.
                this.AQ.dz = value;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="YH"/> class.
            /// </summary>
            /// <param name="item">Nickname</param>
            public YH(ContactResponse.NamelessItem item)
            {
                // The device's id and value are copied from the NamelessItem.
                this.AQ.EB(item);
            }

            /// <summary>
            /// Create new instance from current
            /// </summary>
            /// <returns>Instance</returns>
            public virtual Object Clone()
            {
                // The copy gets its own XH record, in the same pattern as the other item classes.
                YH copy = (YH) base.MemberwiseClone();
                copy.AQ = (XH) this.AQ.Clone();
                return copy;
            }

            #region Properties

            /// <summary>
            /// Id
            /// </summary>
            public Int32 WC
            {
                get
                {
                    return this.AQ.I;
                }
                set
                {
                    this.AQ.I = value;
                }
            }

            /// <summary>
            /// Value
            /// </summary>
            public string SG
            {
                get
                {
                    return this.AQ.dz;
                }
                set
                {
                    this.AQ.dz = value;
                }
            }

            #endregion
        }

        /// <summary>
        /// Contact Address
        /// </summary>
        internal class AI : VVD<AI.ZH>, AMH
        {
            /// <summary>
            /// Mobile Media Class
            /// </summary>
            public class ZH : WVD
            {
                /// <summary>
                /// Local Id
                /// </summary>
                public Int32 I;

                /// <summary>
                /// Display Name
                /// </summary>
                public String ea;

                /// <summary>
                /// Address
                /// </summary>
                public String Z;

                /// <summary>
                /// Country
                /// </summary>
                public String AB;

                /// <summary>
                /// Province
                /// </summary>
                public String BB;

                /// <summary>
                /// City
                /// </summary>
                public String CB;

                /// <summary>
                /// Street
                /// </summary>
                public String DB;

                /// <summary>
                /// Postcode
                /// </summary>
                public String eb;

                /// <summary>
                /// Post Box
                /// </summary>
                public String FB;

                /// <summary>
                /// Neighborhood
                /// </summary>
                public String GB;

                // PublicConstructor
                /// <summary>
                /// Initializes a new instance of the <see cref="ZH"/> class.
                /// </summary>
                public ZH()
                {
                    // A new address record has a random id and null text fields.
                    Random random = new Random(Guid.NewGuid().GetHashCode());
                    this.I = random.Next();
                }

                #region Internal

                /// <summary>
                /// Parse 
                /// </summary>
                /// <param name="item">Contact Address</param>
                public void EB(ContactResponse.AddressItem item)
                {
                    // All nine text fields of AddressItem are copied one-to-one into the record.
                    this.I = item.id;
                    ea = item.name;
                    Z = item.address;
                    AB = item.country;
                    BB = item.province;
                    CB = item.city;
                    DB = item.street;
                    eb = item.postcode;
                    FB = item.pobox;
                    GB = item.neighborhood;
                }

                /// <summary>
                /// Export
                /// </summary>
                /// <returns>Item</returns>
                public ContactResponse.AddressItem EB(YVD state)
                {
                    // Add and Modify write all nine fields back, and only Add sets the Add state.
                    // Delete sends the id with Remove.
                    ContactResponse.AddressItem item = new ContactResponse.AddressItem();
                    item.id = this.I;
                    switch (state)
                    {
                    case YVD.Add:
                    case YVD.Modify:
                        if (state == YVD.Add)
                        {
                            item.state = DataUpdateState.Add;
                        }
                        item.name = ea;
                        item.address = Z;
                        item.country = AB;
                        item.province = BB;
                        item.city = CB;
                        item.street = DB;
                        item.postcode = eb;
                        item.pobox = FB;
                        item.neighborhood = GB;
                        break;
                    case YVD.Delete:
                        item.state = DataUpdateState.Remove;
                        break;
                    }

                    return item;
                }
                #endregion
            }
      

            // PublicConstructor
            public AI()
            {
            }

            // PublicConstructor
            public AI(string name)
            {
                // Only the display label is set. The address parts stay null until the properties
                // are used.
                this.AQ.ea = name;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="AI"/> class.
            /// </summary>
            /// <param name="item">Address</param>
            public AI(ContactResponse.AddressItem item)
            {
                // The address is loaded from the device item, including its id.
                this.AQ.EB(item);
            }

            /// <summary>
            /// Create Instance 
            /// </summary>
            public virtual Object Clone()
            {
                // The copy has its own ZH record, so editing its address parts leaves the source
                // untouched.
                AI copy = (AI) base.MemberwiseClone();
                copy.AQ = (ZH) this.AQ.Clone();

                return copy;
            }

            #region Properties

            /// <summary>
            /// Id
            /// </summary>
            public Int32 WC
            {
                get
                {
                    return this.AQ.I;
                }
                set
                {
                    this.AQ.I = value;
                }
            }

            /// <summary>
            /// Display Name
            /// </summary>
            public String GE
            {
                get
                {
                    return this.AQ.ea;
                }
                set
                {
                    this.AQ.ea = value;
                }
            }

            /// <summary>
            /// Full Address
            /// </summary>
            public string VG
            {
                get
                {
                    // VG holds the full address text from item.address, stored apart from the
                    // country, province, city and other parts.
                    return this.AQ.Z;
                }
                set
                {
                    this.AQ.Z = value;
                }
            }

            /// <summary>
            /// Country
            /// </summary>
            public string WG
            {
                get
                {
                    return this.AQ.AB;
                }
                set
                {
                    this.AQ.AB = value;
                }
            }

            /// <summary>
            /// Province
            /// </summary>
            public string XG
            {
                get
                {
                    return this.AQ.BB;
                }
                set
                {
                    this.AQ.BB = value;
                }
            }

            /// <summary>
            /// City
            /// </summary>
            public string YG
            {
                get
                {
                    return this.AQ.CB;
                }
                set
                {
                    this.AQ.CB = value;
                }
            }

            /// <summary>
            /// Street
            /// </summary>
            public string ZG
            {
                get
                {
                    return this.AQ.DB;
                }
                set
                {
                    this.AQ.DB = value;
                }
            }

            /// <summary>
            /// Postcode
            /// </summary>
            public string AH
            {
                get
                {
                    return this.AQ.eb;
                }
                set
                {
                    this.AQ.eb = value;
                }
            }

            /// <summary>
            /// Pobox
            /// </summary>
            public string BH
            {
                get
                {
                    return this.AQ.FB;
                }
                set
                {
                    this.AQ.FB = value;
                }
            }

            /// <summary>
            /// Neighborhood
            /// </summary>
            public string CH
            {
                get
                {
                    // This property reads and writes the neighborhood field GB.
                    return this.AQ.GB;
                }
                set
                {
                    this.AQ.GB = value;
                }
            }

            #endregion
        }

        /// <summary>
        /// Organization Items
        /// </summary>
        internal class CI : VVD<CI.BI>, BMH
        {
            /// <summary>
            /// Mobile Media Class
            /// </summary>
            public class BI : WVD
            {
                /// <summary>
                /// Local id
                /// </summary>
                public Int32 I;

                /// <summary>
                /// Name
                /// </summary>
                public String ec;

                /// <summary>
                /// Company
                /// </summary>
                public String Z;

                /// <summary>
                /// Department
                /// </summary>
                public String AB;

                /// <summary>
                /// Job Description
                /// </summary>
                public String BB;

                /// <summary>
                /// Title
                /// </summary>
                public String CB;

                /// <summary>
                /// Symbol
                /// </summary>
                public String DB;

                /// <summary>
                /// Phonetic Name
                /// </summary>
                public String ed;

                /// <summary>
                /// Officelocation
                /// </summary>
                public String FB;

                // PublicConstructor
                /// <summary>
                /// Initializes a new instance of the <see cref="BI"/> class.
                /// </summary>
                public BI()
                {
                    // The random local id is generated the same way as in the other records,
                    // written as a single expression.
                    this.I = new Random(Guid.NewGuid().GetHashCode()).Next();
                }

                #region Internal
                /// <summary>
                /// Parse 
                /// </summary>
                /// <param name="item"></param>
                public void EB(ContactResponse.OrganizationItem item)
                {
                    // All eight text fields of OrganizationItem are copied, with name going to ec
                    // and company to Z.
                    this.I = item.id;
                    ec = item.name;
                    Z = item.company;
                    AB = item.department;
                    BB = item.jobdescription;
                    CB = item.title;
                    DB = item.symbol;
                    ed = item.phoneticname;
                    FB = item.officelocation;
                }

                /// <summary>
                /// Export Item
                /// </summary>
                /// <returns>Item</returns>
                public ContactResponse.OrganizationItem EB(YVD state)
                {
                    // Add and Modify write every organization field back, and only Add sets the
                    // Add state. Delete sends the id with Remove.
                    ContactResponse.OrganizationItem item = new ContactResponse.OrganizationItem();
                    item.id = this.I;
                    switch (state)
                    {
                    case YVD.Add:
                    case YVD.Modify:
                        if (state == YVD.Add)
                        {
                            item.state = DataUpdateState.Add;
                        }
                        item.name = ec;
                        item.company = Z;
                        item.department = AB;
                        item.jobdescription = BB;
                        item.title = CB;
                        item.symbol = DB;
                        item.phoneticname = ed;
                        item.officelocation = FB;
                        break;
                    case YVD.Delete:
                        item.state = DataUpdateState.Remove;
                        break;
                    }

                    return item;
                }
                #endregion
            }

            // PublicConstructor
            public CI()
            {
            }

            // PublicConstructor
            public CI(string name, string company, string title)
            {
                // Only name, company and title are set here, into ec, Z and CB.
                this.AQ.ec = name;
                this.AQ.Z = company;
                this.AQ.CB = title;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="CI"/> class.
            /// </summary>
            /// <param name="item"></param>
            public CI(ContactResponse.OrganizationItem item)
            {
                // The organization is loaded from the device item, including its id.
                this.AQ.EB(item);
            }

            /// <summary>
            /// Clone
            /// </summary>
            public virtual Object Clone()
            {
                // The copy gets its own BI record.
                CI copy = (CI) base.MemberwiseClone();
                copy.AQ = (BI) this.AQ.Clone();
                return copy;
            }

            #region Public Properties

            /// <summary>
            /// Id
            /// </summary>
            public Int32 WC
            {
                get
                {
                    return this.AQ.I;
                }
                set
                {
                    this.AQ.I = value;
                }
            }

            /// <summary>
            /// Display Name
            /// </summary>
            public String GE
            {
                get
                {
                    return this.AQ.ec;
                }
                set
                {
                    this.AQ.ec = value;
                }
            }

            /// <summary>
            /// Department
            /// </summary>
            public string DH
            {
                get
                {
                    return this.AQ.AB;
                }
                set
                {
                    this.AQ.AB = value;
                }
            }

            /// <summary>
            /// Company
            /// </summary>
            public string EH
            {
                get
                {
                    // EH is the company, stored in Z and exported as item.company.
                    return this.AQ.Z;
                }
                set
                {
                    this.AQ.Z = value;
                }
            }

            /// <summary>
            /// Job Description
            /// </summary>
            public string FH
            {
                get
                {
                    return this.AQ.BB;
                }
                set
                {
                    this.AQ.BB = value;
                }
            }

            /// <summary>
            /// Title
            /// </summary>
            public string GC
            {
                get
                {
                    return this.AQ.CB;
                }
                set
                {
                    this.AQ.CB = value;
                }
            }

            /// <summary>
            /// Symbol
            /// </summary>
            public string GH
            {
                get
                {
                    return this.AQ.DB;
                }
                set
                {
                    this.AQ.DB = value;
                }
            }

            /// <summary>
            /// Phonetic Name
            /// </summary>
            public string HH
            {
                get
                {
                    return this.AQ.ed;
                }
                set
                {
                    this.AQ.ed = value;
                }
            }

            /// <summary>
            /// Office Location
            /// </summary>
            public string IH
            {
                get
                {
                    return this.AQ.FB;
                }
                set
                {
                    this.AQ.FB = value;
                }
            }

            #endregion
        }

        /// <summary>
        /// Contact Date
        /// </summary>
        internal class EI : VVD<EI.DI>, VLH
        {
            /// <summary>
            /// Mobile Media Class
            /// </summary>
            public class DI : WVD
            {
                /// <summary>
                /// Local Id
                /// </summary>
                public Int32 I;

                /// <summary>
                /// Name
                /// </summary>
                public String ee;

                /// <summary>
                /// Date
                /// </summary>
                public DateTime ef;

                /// <summary>
                /// Primary
                /// </summary>
                public bool eg;

                // PublicConstructor
                /// <summary>
                /// Initializes a new instance of the <see cref="DI"/> class.
                /// </summary>
                public DI()
                {
                    // A new date record starts with a random id, DateTime.MinValue and primary
                    // false.
                    Random random = new Random(Guid.NewGuid().GetHashCode());
                    this.I = random.Next();
                }

                #region Internal
                /// <summary>
                /// Set the value from textitem
                /// </summary>
                /// <param name="item">Date</param>
                public void EB(ContactResponse.TextItem item)
                {
                    // The text is first parsed exactly with the UN.I(1868) pattern and invariant
                    // culture, then with the general parser. AssumeUniversal alone makes a
                    // successful parse return local time, which the final ToUniversalTime turns
                    // back into UTC. If both parses fail, ef holds DateTime.MinValue before that
                    // conversion.
                    this.I = item.id;
                    ee = item.name;
                    eg = item.primary == 0 ? false : true;
                    if (!DateTime.TryParseExact(item.value, UN.I(1868), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out ef))
                    {
                        DateTime.TryParse(item.value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out ef);
                    }
                    ef = ef.ToUniversalTime();
                }

                /// <summary>
                /// Export Contact Date Item
                /// </summary>
                /// <returns>Item</returns>
                public ContactResponse.TextItem EB(YVD state)
                {
                    ContactResponse.TextItem item = new ContactResponse.TextItem();
                    item.id = this.I;
                    switch (state)
                    {
                    case YVD.Add:
                    case YVD.Modify:
                        if (state == YVD.Add)
                        {
                            item.state = DataUpdateState.Add;
                        }
                        item.name = ee;
                        // The bool primary flag is sent as 0 or 1. On load, any non-zero value
                        // reads as true.
                        item.primary = eg == false ? 0 : 1;
                        // The date is written with the same UN.I(1868) pattern and invariant
                        // culture that the loader tries first, so a stored value parses back on
                        // the exact path.
                        item.value = ef.ToString(UN.I(1868), CultureInfo.InvariantCulture);
                        break;
                    case YVD.Delete:
                        item.state = DataUpdateState.Remove;
                        break;
                    }

                    return item;
                }
                #endregion
            }

            // PublicConstructor
            public EI()
            {
            }

            // PublicConstructor
            public EI(string name, DateTime value)
            {
                // The name and date are stored as given. No UTC conversion happens here, unlike
                // DI.EB.
                this.AQ.ee = name;
                this.AQ.ef = value;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="EI"/> class.
            /// </summary>
            /// <param name="item">Date</param>
            public EI(ContactResponse.TextItem item)
            {
                // The label, primary flag and parsed date are loaded from the device item.
                this.AQ.EB(item);
            }

            /// <summary>
            /// Create Duplicated Instance 
            /// </summary>
            public virtual Object Clone()
            {
                // The copy has its own DI record, so its date and label can change independently.
                EI copy = (EI) base.MemberwiseClone();
                copy.AQ = (DI) this.AQ.Clone();
                return copy;
            }

            #region Properties

            /// <summary>
            /// Value
            /// </summary>
            public DateTime SG
            {
                get
                {
                    // SG is the stored DateTime. After loading it is in UTC; a date set through
                    // this setter or EI(name, value) is kept with whatever Kind it had.
                    return this.AQ.ef;
                }
                set
                {
                    this.AQ.ef = value;
                }
            }

            /// <summary>
            /// Id
            /// </summary>
            public Int32 WC
            {
                get
                {
                    return this.AQ.I;
                }
                set
                {
                    this.AQ.I = value;
                }
            }

            /// <summary>
            /// Display Name
            /// </summary>
            public String GE
            {
                get
                {
                    return this.AQ.ee;
                }
                set
                {
                    this.AQ.ee = value;
                }
            }

            #endregion
        }

        /// <summary>
        /// Contact Item List
        /// </summary>
        internal interface FI
        {
            /// <summary>
            /// Set the Oldid to new id
            /// </summary>
            /// <param name="oldId">Old id</param>
            /// <param name="newId">New Id</param>
            void OG(Int32 oldId, Int32 newId);
        }

        #endregion
    }
}
