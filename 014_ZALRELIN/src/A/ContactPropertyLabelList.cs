/*
 * Stores ContactPropertyLabel entries for an ALC owner and resolves them by id, key or kind. XQ
 * and IR do no work, so labels come only from I. The lookup rules differ: id lookups require kind
 * to be equal, while key lookups accept any shared kind and scope bit and ignore case.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace A
{
    internal class ContactPropertyLabelList : NUB<IZH>, HZH, ISyncVersioned, IEditable, ICollection, IEnumerable, ICommittable
    {
        #region Private Variables
        private const string ListFileName = "Labels.list";
        private ALC owner;
        #endregion

        #region Constructors
        public ContactPropertyLabelList( ALC owner )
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

        #region Implementation of ZALRELIN.Device.BlackBerry.Backup.IList<IFileLabel>
        public IZH I( int id, string key, string name, KZH kind, JZH scope )
        {
            ContactPropertyLabel label = new ContactPropertyLabel( id, key, name, kind, scope );
            base.Add( label );
            return label;
        }

        public IZH OD( int id, KZH kind )
        {
            // Both the id and the exact kind must match, so a label whose kind has extra bits is
            // not returned.
            foreach ( IZH label in this )
            {
                if ( label.TB == id )
                {
                    if ( label.BJ == kind )
                        return label;
                }
            }
            return null;
        }

        public IZH OD( string key, KZH kind )
        {
            int id;
            // int.TryParse accepts surrounding whitespace and a sign. "12" or " 12" therefore goes
            // to the id lookup with exact kind, while "home" goes to a key search across every
            // scope.
            if ( int.TryParse( key, out id ) )
                return this.OD( id, kind );
            return this.OD( key, kind, JZH.All );
        }

        public IZH OD( string key, KZH kind, JZH scope )
        {
            foreach ( IZH label in this )
            {
                // One overlapping bit in kind and one in scope are enough; the first
                // case-insensitive key match wins.
                if ( ( label.BJ & kind ) != 0 )
                {
                    if ( ( label.VI & scope ) != 0 )
                    {
                        if ( String.Compare( key, label.AJ, true ) == 0 )
                            return label;
                    }
                }
            }
            return null;
        }

        public IZH[] YI( KZH kind )
        {
            List<IZH> labels = new List<IZH>();
            // Because lastName starts as the empty string, a first matching label with an empty
            // name is skipped.
            String lastName = String.Empty;
            foreach ( IZH label in this )
            {
                // Requires every bit of kind. Only consecutive duplicate names are dropped: names
                // A, A, B, A give A, B, A.
                if ( ( label.BJ & kind ) == kind )
                {
                    if ( label.BE != lastName )
                    {
                        lastName = label.BE;
                        labels.Add( label );
                    }
                }
            }
            return labels.ToArray();
        }
        #endregion

        #region Implementation of ZALRELIN.Device.BlackBerry.Backup.IList2<IFileLabel>
        IZH HZH.this[ int index ]
        {
            get { return this[ index ]; }
        }
        #endregion
    }
}
