/*
 * Holds every contact entry of a store and moves the entries to and from storage. XQ clears the
 * list and builds one ContactEntry per stored record, and IR writes all the records back and
 * accepts the changes only when the write succeeds. New contacts get ids from a per-instance
 * counter, and the lookups scan the list in order.
 */
using System;
using System.Collections.Generic;

using A;
namespace A
{
    /// <summary>
    /// 联系人集合
    /// </summary>
    class ContactEntryList : PUB<ContactEntry, PZH>,LZH, IEditable, ILoadable, ISyncVersioned, ICommittable, HWH
    {
        const string MQFilename = "Contacts.list";
        ContactStore app;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="iTunesApp"></param>
        public ContactEntryList( ContactStore iTunesApp )
        {
            this.app = iTunesApp;
        }


        /// <summary>
        /// Clears first so that a reload does not keep old entries, then calls AU on each new entry
        /// so that freshly loaded entries start committed. A missing root also returns true,
        /// leaving the list empty.
        /// </summary>
        protected override bool XQ(ITK task, object state)
        {
            base.ListClear();


            DEB Root = app.PS.RC.NHB<DEB>(KHB.I(789));
            if (Root != null)
            {
                foreach (NEB Dictionary in Root.Contacts)
                {
                    ContactEntry Contact = new ContactEntry(app, Dictionary);
                    base.ListAdd(Contact);
                    Contact.AU();

                }
                return true;
            }
            else return true;
        }

        /// <summary>
        /// Writes the records into a new root under the same key; AcceptChanges runs only when NHB
        /// reports success.
        /// </summary>
        protected override bool IR(ITK task, object state)
        {

            DEB Root = new DEB();
            Root.Contacts = GetRecords<NEB>();

            bool B = app.PS.RC.NHB(KHB.I(789), Root);

            if (B)
                this.AcceptChanges();

            return B;
        }

        /// <summary>
        /// Counter for new ids: on a fresh list the first I() gives Id 1 and the next gives Id 2.
        /// </summary>
        int id = 0;
        /// <summary>
        /// 新建一个联系人
        /// </summary>
        /// <returns></returns>
        public ContactEntry I()
        {
            ContactEntry Contact = new ContactEntry(app );
            Contact.TB = ++id;

            base.Add(Contact);
            return Contact;
        }
        #region ITunesApp 成员

        PZH LZH.I()
        {
            return I();
        }


        /// <summary>
        /// 新增联系人
        /// </summary>
        /// <param name="GivenName"></param>
        /// <param name="MiddleName"></param>
        /// <param name="FamilyName"></param>
        /// <returns></returns>
        public PZH I(string GivenName, string MiddleName, string FamilyName)
        {
            ContactEntry Contact = I();
            Contact.OG = GivenName;
            Contact.QG = MiddleName;
            Contact.RG = FamilyName;
            return Contact;
        }

        /// <summary>
        /// 按ID查找联系人
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        public PZH OD(int Index)
        {
            // Finds by Id (TB), not by position; returns the first match or null.
            foreach (PZH contact in this)
            {
                if (contact.TB == Index)
                    return contact;
            }
            return null;              
        }

        /// <summary>
        /// 按电话号码查找联系人
        /// </summary>
        /// <param name="PhoneNumber"></param>
        /// <returns></returns>
        public PZH CG(string PhoneNumber)
        {
            // Scans the contacts and then each contact's phone numbers in list order, and returns
            // the first contact whose number BPK.CB matches, or null when none does.
            foreach (ContactEntry contact in this)
            {
                foreach (IAI Phone in contact.GH)
                {
                    if (BPK.CB(Phone.WH, PhoneNumber, false))
                    {
                        return contact;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 删除一个联系人
        /// </summary>
        /// <param name="Index"></param>
        void LZH.RemoveAt(int Index)
        {
            // Removes by position, whereas OD finds by Id.
            this.RemoveAt(Index);
        }
        #endregion

        #region IUrlTechListV 成员

        PZH LZH.get_SN(int Index)
        {
            return this[Index];
        }

        #endregion
    }
}
