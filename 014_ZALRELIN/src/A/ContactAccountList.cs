/*
 * Keeps an in-memory list of ContactAccount entries for the owning ALC, with factory and lookup
 * helpers on top of the NUB<CAI> base. XQ and IR do no work and return true, so entries exist only
 * once they are created through I.
 */
using System.Collections.Generic;
using System.Collections;

namespace A
{
    internal class ContactAccountList : NUB<CAI>, NZH, IEditable, ICollection<CAI>, IEnumerable<CAI>, IEnumerable, ISyncVersioned, ICommittable
    {
        #region Private Variables
        private const string ListFileName = "Accounts.list";
        private ALC owner;
        #endregion

        #region Constructors
        internal ContactAccountList( ALC owner )
        {
            this.owner = owner;
        }
        #endregion

        #region Implementation of ZALRELIN.Device.BlackBerry.Utility.CustomWalkerBase<T>
        protected override bool XQ( ITK walker, object state )
        {
            return true;
        }

        protected override bool IR( ITK walker, object state )
        {
            return true;
        }
        #endregion

        #region Implementation of ZALRELIN.Device.BlackBerry.Backup.IList<IAccount>
        public ContactAccount I()
        {
            // The empty account is added to the list before it is returned, so the caller fills in
            // the fields of an item that is already stored.
            ContactAccount account = new ContactAccount();
            base.Add( account );
            return account;
        }

        CAI NZH.I()
        {
            return this.I();
        }

        public CAI I( string name )
        {
            ContactAccount account = this.I();
            // Goes through the parameterless I, so the named account is already in the list when
            // its name is set.
            account.BE = name;
            return account;
        }

        public CAI OD( string name )
        {
            // Linear, case-insensitive scan that returns the first match. Of two accounts whose
            // names differ only in case, only the earlier is ever found. A null name matches an
            // account whose BE is null, because string.Compare treats two nulls as equal.
            foreach ( CAI account in this )
            {
                if ( string.Compare( account.BE, name, true ) == 0 )
                    return account;
            }
            return null;
        }

        void NZH.RemoveAt( int index )
        {
            base.RemoveAt( index );
        }
        #endregion

        #region Implementation of ZALRELIN.Device.BlackBerry.Backup.IList2<IAccount>
        CAI NZH.this[ int index ]
        {
            get { return this[ index ]; }
        }
        #endregion
    }
}
