using System;
using System.Collections.Generic;

using A;

namespace A
{
    /// <summary>
    /// 组集合
    /// </summary>
    class ContactGroupEntryList : PUB<ContactGroupEntry, BAI>, MZH, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        const string MQFilename = "Groups.list";
        ContactStore app;               
        int id = 0;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="iTunesApp"></param>
        public ContactGroupEntryList(ContactStore iTunesApp)
        {
            this.app = iTunesApp;
        }


        protected override bool XQ(ITK task, object state)
        {
            // As with contacts, the list is cleared first so a reload does not duplicate groups; a
            // missing file still counts as success.
            base.ListClear();
            BEB Root = app.PS.RC.NHB<BEB>(KHB.I(816));
            if (Root != null)
            {
                foreach (PEB Dictionary in Root.Groups)
                {
                    ContactGroupEntry Group = new ContactGroupEntry(app, Dictionary);
                    base.ListAdd(Group);
                    Group.AU();
                    id = Math.Max(id, Group.TB);

                }
                return true;
            }
            else return true;
        }

        protected override bool IR(ITK task, object state)
        {

            BEB Root = new BEB();
            Root.Groups = GetRecords<PEB>();

            bool B = app.PS.RC.NHB(KHB.I(816), Root);

            // Changes are accepted only after a successful write, so failed saves keep their
            // pending edits.
            if (B)
                this.AcceptChanges();

            return B;
        }

        #region ITunesApp 成员

        /// <summary>
        /// 新建一个组
        /// </summary>
        /// <returns></returns>
        public BAI I()
        {
            ContactGroupEntry Group = new ContactGroupEntry(app);
            // Ids come from a counter that loading raises to the highest loaded id, so a new group
            // never takes an id a loaded group already has.
            Group.TB = ++id;

            base.Add(Group);
            return Group;
        }
       
        /// <summary>
        /// 新建一个组
        /// </summary>
        /// <returns></returns>
        public BAI I(string Name)
        {
            BAI Group = I( );
            Group.BE = Name;
            return Group;
        }
         
        /// <summary>
        /// 按ID查找组
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        public BAI OD(int Index)
        {
            foreach (BAI Group in this)
            {
                if (Group.TB == Index)
                    return Group;
            }
            return null;
        }

        /// <summary>
        /// 按名称查找组
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public BAI OD(string Name)
        {
            foreach (BAI Group in this)
            {
                // Returns the first group whose name matches through the shared comparison helper;
                // duplicate names are not prevented.
                if( OHB.I(Group.BE, Name)  )
                    return Group;
            }
            return null;
        }

        /// <summary>
        /// 删除一个组
        /// </summary>
        /// <param name="Index"></param>
        void MZH.RemoveAt(int Index)
        {
            this.RemoveAt(Index);
        }
        #endregion

        #region WMLibrary 成员

        BAI MZH.get_SN(int Index)
        {
            return this[Index];
        }
        #endregion
    }
}
