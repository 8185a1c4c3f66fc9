using System.Collections.Generic;
using ZALRELIN.Device.BlackBerry.Serialization;
using System.Collections;

namespace A
{
    internal class ContactGroupList : PUB< ContactGroup, BAI >, MZH, ICollection< BAI >, IEnumerable< BAI >, IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        #region Private Variables
        private ALC owner;
        /// <summary>
        /// Largest id seen so far, whether from loaded records or from I; the next new group gets
        /// lastId + 1.
        /// </summary>
        private int lastId;
        #endregion

        #region Constructors
        public ContactGroupList( ALC owner )
        {
            this.owner = owner;
        }
        #endregion

        #region Implementation of ZALRELIN.Device.BlackBerry.Utility.CustomWalkerBase<T>
        protected override bool XQ( ITK walker, object state )
        {
            ContactGroupRecord[] records = this.owner.PS.RC.PHB< ContactGroupRecord >();
            // A null array means there are no stored groups; the list stays as it is and the step
            // still reports success.
            if ( records == null )
                return true;
            foreach ( ContactGroupRecord record in records )
            {
                ContactGroup group = new ContactGroup( this.owner, record );
                // ListAdd is used here rather than Add, and AU is called only after the group is
                // in the list.
                this.ListAdd( group );
                group.AU();
                // For example, records with ids 3 and 7 leave lastId at 7, so the next I() assigns
                // id 8.
                if ( group.TB > this.lastId )
                    this.lastId = group.TB;
            }
            return true;
        }

        protected override bool IR( ITK walker, object state )
        {
            return true;
        }
        #endregion

        #region Implementation of ZALRELIN.Device.BlackBerry.Backup.IList2<T>
        public BAI I()
        {
            ContactGroup group = new ContactGroup( this.owner );
            // Pre-increment, so an id is never 0 from this counter; ids from seeded records are
            // counted.
            group.TB = ++this.lastId;
            this.Add( group );
            return group;
        }
        #endregion

        #region Implementation of ZALRELIN.Device.BlackBerry.Backup.IList
        public BAI I( string name )
        {
            BAI group = this.I();
            group.BE = name;
            return group;
        }

        public BAI OD( int id )
        {
            foreach ( BAI group in this )
            {
                if ( group.TB == id )
                    return group;
            }
            return null;
        }

        public BAI OD( string name )
        {
            foreach ( BAI group in this )
            {
                // Exact, case-sensitive comparison, unlike the case-insensitive name search in
                // ContactAccountList.
                if ( group.BE == name )
                    return group;
            }
            return null;
        }

        void MZH.RemoveAt( int index )
        {
            base.RemoveAt( index );
        }

        BAI MZH.this[ int index ]
        {
            get { return base[ index ]; }
        }
        #endregion
    }
}
