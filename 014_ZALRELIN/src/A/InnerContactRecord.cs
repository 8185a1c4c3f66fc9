/*
 * Lazily creates a ContactRecord and a list of ContactGroupRecord for a contact being assembled.
 * Each getter builds its object on first read and returns the same instance afterwards.
 */
using System.Collections.Generic;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace A
{
    internal class InnerContactRecord
    {
        private ContactRecord contact;
        private List<ContactGroupRecord> groups;

        #region Constructors
        public InnerContactRecord()
        {
        }
        #endregion

        #region Properties
        public ContactRecord Record
        {
            get
            {
                if ( this.contact == null )
                {
                    // The four array properties start empty rather than null, so code that
                    // iterates them needs no null check.
                    this.contact = new ContactRecord();
                    this.contact.IMAddresses = new ContactRecord.IMAddressPropertyRecord[ 0 ];
                    this.contact.Sips = new ContactRecord.NormalPropertyRecord[ 0 ];
                    this.contact.Notes = new ContactRecord.StringPropertyRecord[ 0 ];
                    this.contact.NickNames = new ContactRecord.StringPropertyRecord[ 0 ];
                }

                return this.contact; 
            }
        }

        public List<ContactGroupRecord> Groups
        {
            get
            {
                if ( this.groups == null )
                    this.groups = new List<ContactGroupRecord>();
                return this.groups; 
            }
        }
        #endregion
    }
}
