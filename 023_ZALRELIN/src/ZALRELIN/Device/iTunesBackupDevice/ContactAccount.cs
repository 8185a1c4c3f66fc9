/*
 * Holds one contact account's id, name, type, kind and add permission as plain settable fields,
 * plus a read-only sync value and a shallow copy through Clone.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    class ContactAccount : IContactAccount
    {
        protected String name = null;
        protected String type = null;
        /// <summary>
        /// Protected, so derived types can fill name, type and sync directly; sync has no setter
        /// here and stays 0 unless a subclass assigns it.
        /// </summary>
        protected int sync = 0;
        private int id;
        private AccountKind kind;
        private bool canAdd;

        public ContactAccount()
        {
            // New accounts allow additions by default; a caller must set CanAdd to false to block
            // them.
            canAdd = true;
        }

        #region IContactAccount
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public AccountKind Kind
        {
            get
            {
                return kind;
            }
            set
            {
                kind = value;
            }
        }

        public int Sync
        {
            get 
            {
                return sync;
            }
        }

        public bool CanAdd
        {
            get
            {
                return canAdd;
            }
            set
            {
                canAdd = value;
            }
        }
        #endregion

        public virtual object Clone()
        {
            // MemberwiseClone copies every field bit for bit, so the clone refers to the same name
            // and type string instances and keeps the extra fields of any subclass.
            ContactAccount account = (ContactAccount)this.MemberwiseClone();
            return account;
        }
    }
}
