/*
 * Adapts a ContactGroupRecord to the BAI group interface. Name, note, id and account fields read
 * and write straight through BT, which the record constructor sets. SI is an index kept only on
 * this object. QI finds members by scanning every contact of the owning ALC for a membership whose
 * VH equals this group's id, so membership is stored on the contacts rather than on the group.
 */
using System.Collections.Generic;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace A
{
    internal class ContactGroup : DeviceObject<ContactGroupRecord>, BAI, IDeviceItem, IIntIdentifiable, GZH, ISyncItem
    {
        #region Private Variable
        private ALC owner;
        private int index;
        #endregion

        #region Constructors
        public ContactGroup( ALC owner )
        {
            this.owner = owner;
        }

        public ContactGroup( ALC owner, ContactGroupRecord record ) : this( owner )
        {
            this.BT = record;
        }
        #endregion

        #region Properties
        #region Implementation of ZALRELIN.Device.BlackBerry.Backup.IGroup
        public string BE
        {
            get { return this.BT.Name; }
            set { this.BT.Name = value; }
        }

        public string RI
        {
            get { return this.BT.Note; }
            set { this.BT.Note = value; }
        }

        /// <summary>
        /// Kept only on this object; it is never written into the record.
        /// </summary>
        public int SI
        {
            get { return this.index; }
            set { this.index = value; }
        }

        public PZH[] QI
        {
            get
            {
                // The array is rebuilt on every read, and the cost grows with the number of
                // contacts times their memberships.
                int id = this.TB;
                List<PZH> members = new List<PZH>();
                foreach ( PZH contact in this.owner.KQ )
                {
                    foreach ( HAI membership in FOC.I( contact ).EH )
                    {
                        if ( membership.VH == id )
                        {
                            members.Add( (PZH) contact );
                            // Stops at the first matching membership, so a contact that lists this
                            // group twice is added only once.
                            break;
                        }
                    }
                }
                return members.ToArray();
            }
        }
        #endregion

        #region Implementation of ZALRELIN.Device.BlackBerry.Backup.IRecord
        public int TB
        {
            get { return this.BT.Id; }
            set { this.BT.Id = value; }
        }

        public string MG
        {
            get { return this.BT.AccountName; }
            set { this.BT.AccountName = value; }
        }

        public string NG
        {
            get { return this.BT.AccountType; }
            set { this.BT.AccountType = value; }
        }
        #endregion
        #endregion

        #region Implementation of ZALRELIN.Device.BlackBerry.Utility.ICloneable
        /// <summary>
        /// Explicit ISyncItem entry point that forwards to the public AB with the same handler and
        /// state.
        /// </summary>
        IDeviceTask ISyncItem.AB( ZALRELIN.Device.SyncItemCompletedHandler handler, object state )
        {
            return this.AB( handler, state );
        }
        #endregion
    }
}
