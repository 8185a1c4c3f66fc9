/*
 * Holds one account entry as plain fields (name, value, kind, flag and a number) exposed through
 * the CAI property set. ND copies name, value, kind and flag from any CAI and leaves number
 * untouched. LG returns a shallow MemberwiseClone.
 */
using System;
using System.Runtime.Serialization;

namespace A
{
    internal class ContactAccount : CAI, HHK
    {
        #region Protected Variables
        protected string name;
        protected string value;
        protected int number;
        protected DAI kind;
        protected bool flag;
        #endregion

        #region Constructors
        public ContactAccount()
        {
        }

        /// <summary>
        /// number is not a parameter, so it stays 0 until NHB is set.
        /// </summary>
        public ContactAccount( string name, string value, DAI kind, bool flag )
        {
            this.name = name;
            this.value = value;
            this.kind = kind;
            this.flag = flag;
        }
        #endregion

        #region Implementation of ZALRELIN.Device.BlackBerry.Utility.ISerializable
        public void ND( object other )
        {
            // Anything that is not a CAI, including null, leaves this object unchanged.
            CAI source = other as CAI;
            if ( source != null )
            {
                this.name = source.BE;
                this.value = source.UI;
                this.kind = source.VI;
                this.flag = source.WI;
            }
        }
        #endregion

        #region Implementation of ZALRELIN.Device.BlackBerry.Utility.ICloneable
        public virtual object LG()
        {
            // Shallow copy: all five fields, number included, are copied as they stand, and any
            // reference-typed field is shared with the original.
            ContactAccount copy = MemberwiseClone() as ContactAccount;
            return copy;
        }
        #endregion

        #region Properties
        #region Implementation of ZALRELIN.Device.BlackBerry.Backup.IAccount
        public string BE
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string UI
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public DAI VI
        {
            get { return this.kind; }
            set { this.kind = value; }
        }

        public int NHB
        {
            get { return this.number; }
            set { this.number = value; }
        }

        public bool WI
        {
            get { return this.flag; }
            set { this.flag = value; }
        }
        #endregion
        #endregion
    }
}
