/*
 * Keeps one combined item list for a device and refreshes it through a sync task. KB wraps RunSync
 * in an RLK, sets the state and calls FB on the task. RunSync clears the DJ list and runs
 * device.PB.KB; if task.EE accepts that result, it copies every PB.KL item in. It then does the
 * same with device.QB.KB and the IT entries of each QB.PS playlist, calling YQ on each copied
 * item. syncState holds the outcome for SyncState, and the category list is built on the first
 * read of PI.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace A
{
    internal class CJ : HJH, YMH, WJK, UJK, QJK, TJK, FJH, EJH, IJH
    {
        /// <summary>
        /// Created on the first read of PI and reused afterwards, so every caller gets the same EJ
        /// instance.
        /// </summary>
        private EJ categoryList;

        /// <summary>
        /// Set by KB before the task runs, then overwritten by RunSync with Failure or Successful
        /// on each of its exits.
        /// </summary>
        private RJK syncState;

        private UF device;

        private LNH sourceInfo;

        private DJ items;

        public CJ(UF device)
        {
            this.device = device;
            // DJ keeps device.PB as its media source, which its JB lookup queries, and device.QB
            // as its playlist source.
            this.items = new DJ(device.PB, device.QB);
            // Read once here, so SI returns this reference rather than reading device.PB.SI again.
            this.sourceInfo = this.device.PB.SI;
        }

        public KJH OI
        {
            get
            {
                return this.items;
            }
        }

        public LJH PI
        {
            get
            {
                if (this.categoryList == null)
                {
                    this.categoryList = new EJ(this);
                }
                return this.categoryList;
            }
        }

        public string[] QI(MediaCategoryType category)
        {
            throw new NotImplementedException();
        }

        public OIH RI(MediaType mediaType, MediaCategoryType category)
        {
            throw new NotImplementedException();
        }

        public MMK LB(BKK callback, DKK option, object userState)
        {
            throw new NotImplementedException();
        }

        public VJK OB
        {
            get
            {
                return VJK.Support;
            }
        }

        public MMK KB(BKK callback, object userState)
        {
            // The state changes before FB is called on the task, and RunSync later replaces it
            // with the final outcome.
            RLK rLK = this.CreateSyncTask(callback, userState);
            this.syncState = RJK.Loadding;
            bool flag = rLK.FB();
            return rLK;
        }

        private RLK CreateSyncTask(BKK callback, object userState)
        {
            // RunSync becomes the task's DLK delegate, and the callback and userState passed in
            // are handed to the task.
            RLK result = new RLK(new DLK(this.RunSync), null, callback, userState);
            return result;
        }

        /// <summary>
        /// Synchronized locks on this CJ instance, so two RunSync calls on the same object run one
        /// after the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private bool RunSync(RLK task, object userState)
        {
            MMK mMK = this.device.PB.KB(null, userState);
            // The list is emptied before the first result is checked, so a failure at this step
            // leaves it empty.
            lock (this.items.SyncRoot)
            {
                this.items.ListClear();
            }
            if (!task.EE(mMK))
            {
                Trace.WriteLine(UN.I(4223));
                this.syncState = RJK.Failure;
                return false;
            }
            lock (this.items.SyncRoot)
            {
                foreach (ZIH current in this.device.PB.KL)
                {
                    this.items.ListAdd(current);
                    current.YQ();
                }
            }
            // This step runs only after the first one succeeded, so if it fails, the PB.KL items
            // added above stay in the list while the state reads Failure.
            MMK mMK2 = this.device.QB.KB(null, userState);
            if (!task.EE(mMK2))
            {
                Trace.WriteLine(UN.I(4190));
                this.syncState = RJK.Failure;
                return false;
            }
            lock (this.items.SyncRoot)
            {
                foreach (SNH playlist in this.device.QB.PS)
                {
                    foreach (RNH rNH in playlist.IT)
                    {
                        // The cast throws InvalidCastException for any RNH entry that is not also
                        // a ZIH.
                        this.items.ListAdd((ZIH)rNH);
                        rNH.YQ();
                    }
                }
            }
            this.syncState = RJK.Successful;
            return true;
        }

        public RJK SyncState
        {
            get
            {
                return this.syncState;
            }
        }

        public int SyncVersion
        {
            get
            {
                return ((TVD)this.items).HZ;
            }
        }

        public SJK PB
        {
            get
            {
                return SJK.Support;
            }
        }

        public MMK LB(BKK callback, object userState)
        {
            throw new NotImplementedException();
        }

        public MMK AB(BKK callback, object userState)
        {
            throw new NotImplementedException();
        }

        public MMK BB(ZMH item, BKK callback, object userState)
        {
            throw new NotImplementedException();
        }

        public MMK CB(ZMH item, BKK callback, object userState)
        {
            return null;
        }

        public LNH SI
        {
            get
            {
                return this.sourceInfo;
            }
        }

        public YNH UI
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public YNH VI
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public YNH WI
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string[] GB
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public OIH HB
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public JJH IB
        {
            get
            {
                return JJH.SupportAll;
            }
        }
    }
}
