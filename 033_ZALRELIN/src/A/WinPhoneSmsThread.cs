/*
 * Represents one SMS thread backed by a MsgThreadRecord in BT, with its messages in a
 * WinPhoneSmsItemList. Times are converted with WinPhoneUtil.LocalToUtc when stored, and the OP
 * property converts them back with UtcToLocal on read. The sync methods return TTK tasks built
 * with false, and LO creates nothing.
 */
namespace A
{
    #region Using Directives

    using System;

    using ZALRELIN.Device;
    using ZALRELIN.Device.WinPhone.Serialization;

    #endregion

    #region Class WinPhoneSmsThread

    internal class WinPhoneSmsThread : GTB<MsgThreadRecord>, IMessageThread, IDeviceItem, IIntIdentifiable, ISyncItem
    {
        private WinPhoneSMSManager owner;
        private WinPhoneSmsItemList messages;

        #region Private Fields

        private bool flagged;

        #endregion

        #region Constructors

        /// <summary>
        /// The record is used as given, with no time conversion.
        /// </summary>
        internal WinPhoneSmsThread(WinPhoneSMSManager owner, MsgThreadRecord record)
        {
            this.owner = owner;
            BT = record;
            messages = new WinPhoneSmsItemList(this);
        }

        /// <summary>
        /// The numbers array reference is stored as is, so later changes made by the caller show
        /// through BQ.
        /// </summary>
        internal WinPhoneSmsThread(WinPhoneSMSManager owner, int id, string[] numbers, DateTime time)
        {
            this.owner = owner;
            messages = new WinPhoneSmsItemList(this);
            BT.Id = id;
            BT.Numbers = numbers;
            BT.Time = WinPhoneUtil.LocalToUtc(time);
        }

        /// <summary>
        /// Same as the full constructor with flagged set to false.
        /// </summary>
        internal WinPhoneSmsThread(WinPhoneSMSManager owner, int id, string number, int contactId, string contactName, string snippet, DateTime time)
            : this(owner, id, number, contactId, contactName, snippet, time, false)
        {
        }

        internal WinPhoneSmsThread(WinPhoneSMSManager owner, int id, string number, int contactId, string contactName, string snippet, DateTime time, bool flagged)
        {
            this.owner = owner;

            this.flagged = flagged;

            messages = new WinPhoneSmsItemList(this);
            BT.Id = id;
            BT.Snippet = snippet;
            BT.Time = WinPhoneUtil.LocalToUtc(time);

            // A looked-up contact is used only when no contactName was given and the number is
            // non-empty. The resulting name is written to the record as its display name.
            string name = contactName;
            if (string.IsNullOrEmpty(name))
            {
                if (!string.IsNullOrEmpty(number))
                {
                    // Lookup goes through owner.PS.EC.KQ.CG; when no contact is found the name
                    // stays empty or null.
                    PZH contact = owner.PS.EC.KQ.CG(number);
                    if (contact != null)
                    {
                        contactId = ((IIntIdentifiable)contact).TB;
                        name = contact.SG;
                    }
                }
            }

            BT.DisplayName = name;

            // This constructor stores a single-entry array, even when the number is null or empty.
            BT.Numbers = new string[] { number };
        }


        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Thread changes are accepted first, then the message list's.
        /// </summary>
        public override void AU()
        {
            base.AU();

            HBB.AcceptChanges();
        }
        #endregion

        #region Implemented Interfaces

        #region IBaseSyncUtility

        /// <summary>
        /// Thread-level sync returns a TTK built with false instead of running any work.
        /// </summary>
        public IDeviceTask Z(SyncCompletedHandler completed, object state)
        {
            return new TTK(false, completed, state);
        }


        public IDeviceTask AB(SyncItemCompletedHandler completed, object state)
        {
            return new TTK(false, completed, state);
        }

        #endregion

        #region IGroupInfo

        /// <summary>
        /// Sending through the thread is not handled: both the out task and the return value are
        /// null.
        /// </summary>
        public IThreadMessage LO(string name, string number, GEI info, SyncCompletedHandler completed, out IDeviceTask result)
        {
            result = null;

            return null;
        }
        #endregion

        #endregion

        #region Properties

        internal WinPhoneSMSManager IGB
        {
            get { return owner; }
        }

        /// <summary>
        /// Only code in the same assembly can change the id.
        /// </summary>
        public int TB
        {
            get { return BT.Id; }
            internal set { BT.Id = value; }
        }

        public int WP
        {
            get { return BT.MessageCount; }
            set { BT.MessageCount = value; }
        }

        public int YP
        {
            get { return BT.UnReadCount; }
            set { BT.UnReadCount = value; }
        }

        public string ZP
        {
            get { return BT.Snippet; }
            set { BT.Snippet = value; }
        }

        /// <summary>
        /// Stored in the record in the WinPhoneUtil form. It is converted on every get and set, so callers
        /// only ever see a DateTime.
        /// </summary>
        public DateTime OP
        {
            get { return WinPhoneUtil.UtcToLocal(BT.Time); }
            set { BT.Time = WinPhoneUtil.LocalToUtc(value); }
        }

        public bool AQ
        {
            get { return BT.AllRead; }
            set { BT.AllRead = value; }
        }

        /// <summary>
        /// Returns the record's array itself, not a copy.
        /// </summary>
        public string[] BQ
        {
            get { return BT.Numbers; }
        }

        public string XC
        {
            get { return BT.DisplayName; }
        }

        public WinPhoneSmsItemList HBB
        {
            get { return messages; }
        }

        IThreadMessageCollection IMessageThread.HBB
        {
            get { return messages; }
        }

        /// <summary>
        /// Set only by the constructor, so the value cannot change afterwards.
        /// </summary>
        public bool NHB
        {
            get { return flagged; }
        }

        public JEI[] CQ
        {
            get { return null; }
        }
        #endregion
    }

    #endregion
}
