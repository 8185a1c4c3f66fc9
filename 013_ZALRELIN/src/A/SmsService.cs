/*
 * Loads device entries and their message records into two lists on the owning BEC object, and
 * holds storage-usage figures for SMS text, attachments and MMS. XEC.I marks both lists as
 * processing and clears them. For each YEC entry it then adds an HEC to one list and an EEC for
 * each of that entry's records to the other, finally setting both states to succeeded, or to
 * failed on an exception. YEC carries the fields of one entry, ZEC exposes three BFC usage objects
 * and a change event, and BFC stores total, used and free counts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry;

namespace A
{
    internal class XEC : ITK
    {
        private BEC owner;
         
        public XEC(BEC device, SyncCompletedHandler onCompletedCallback, object asyncState)
            : base(onCompletedCallback, asyncState)
        {
            owner = device;
        }

        /// <summary>
        /// Both lists are cleared before loading, so an exception part-way leaves whatever was
        /// added before it, with both states set to Failed.
        /// </summary>
        protected override bool I(object state)
        {
            owner.mp.SyncState = ZGK.Processing;
            owner.mo.SyncState = ZGK.Processing;

            owner.mp.ListClear();
            owner.mo.ListClear();

            try 
            {
                List<YEC> list = owner.PS.VC.I(false);

                using (List<YEC>.Enumerator enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        YEC current = enumerator.Current;
                        // Each EEC is created with the HEC built for its own YEC entry, which ties
                        // every record to its entry.
                        HEC device = new HEC(owner, current);
                        owner.mo.Add(device);
                        SmsRecord[] records = current.nr;
                        
                        for (int i = 0; i < records.Length; i++)
                        {
                            SmsRecord record = records[i];
                            EEC item = new EEC(device, record);
                            owner.mp.Add(item);
                        }
                    }
                }

                owner.mp.SyncState = ZGK.Succeed;
                owner.mo.SyncState = ZGK.Succeed;

                return true;
            }
            catch (System.Exception ex)
            {
                owner.mp.SyncState = ZGK.Failed;
                owner.mo.SyncState = ZGK.Failed;

                Trace.WriteLine(LFC.I(24705) + ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }

            // The flush runs only on the failure path, since success returns before reaching it.
            Trace.Flush();
            return false;
        }
    }


    public class YEC : HTB
    {
        public int I;
        public int Z;
        public int AB;
        public bool nm;
        public string nn;
        public DateTime no;
        public string[] np;
        public string nq;
        public SmsRecord[] nr;
        public JEI[] ns;
        public string nt;
        public List<int> nu;

        /// <summary>
        /// Formats nq, I, Z, AB and nn with one pattern string.
        /// </summary>
        public override string ToString()
        {
            return string.Format(LFC.I(24764), this.nq, this.I, this.Z, this.AB, this.nn);
        }
    }


    internal class ZEC : VEI, ISyncVersioned
    { 
        private TZB context;
        private BFC textInfo;
        private BFC attachmentInfo;
        private BFC mmsInfo;
        private int syncVersion;
        private EventHandler changed;

        /// <summary>
        /// The three usage objects start with only a kind and a label; their figures stay zero
        /// until FB or the setters are called.
        /// </summary>
        public ZEC(TZB context) 
        {
            this.context = context;
            textInfo = new BFC(PXH.SmsText, LFC.I(24940));
            attachmentInfo = new BFC(PXH.SmsAttachment, LFC.I(24951));
            mmsInfo = new BFC(PXH.Mms, LFC.I(24960));
        }


        /// <summary>
        /// Copying the field to a local means a handler removed on another thread between the null
        /// check and the call cannot cause a call on null.
        /// </summary>
        private void OnChanged()
        {
            EventHandler handler = this.changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void OHB()
        {
        }

        public WEI DD
        {
            get
            {
                return textInfo;
            }
        }

        public WEI UQ
        {
            get
            {
                return attachmentInfo;
            }
        }

        public WEI VQ
        {
            get
            {
                return mmsInfo;
            }
        }

        /// <summary>
        /// The add and remove accessors retry CompareExchange until the field still holds the
        /// delegate they read, so concurrent subscribers do not overwrite each other's change.
        /// </summary>
        public event EventHandler WQ
        {
            add
            {
                EventHandler current = changed;
                EventHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange(ref changed, (EventHandler)System.Delegate.Combine(previous, value), current);
                }
                while (current != previous);
            }
            remove
            {
                EventHandler current = changed;
                EventHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange(ref changed, (EventHandler)System.Delegate.Remove(previous, value), current);
                }
                while (current != previous);
            }
        }
        
        public IDeviceTask Z(SyncCompletedHandler I, object Z)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always reports Succeed.
        /// </summary>
        public ZGK SyncState
        {
            get
            {
                return ZGK.Succeed;
            }
        }

        public AHK CB
        {
            get
            {
                return AHK.Customer;
            }
        }

        /// <summary>
        /// Each read returns the current value and then adds one, so the first read gives 0 and the
        /// next gives 1.
        /// </summary>
        public int SyncVersion
        {
            get
            {
                return syncVersion++;
            }
        }
    }

    internal class BFC : WEI
    {
        private long total;
        private long used;
        private long free;
        private PXH kind;
        private string label = string.Empty;
 
        public BFC(PXH I, string Z)
        {
            kind = I;
            label = Z;
        } 

        /// <summary>
        /// Negative total or used values are clamped to 0, while free is the plain difference and
        /// can be negative; e.g. total 100 and used 30 give free 70, and total 50 and used 80 give
        /// -30.
        /// </summary>
        public void FB(PXH I, long Z, long AB, string BB)
        {
            kind = I;
            total = Math.Max(0L, Z);
            used = Math.Max(0L, AB);
            free = total - used;
            label = BB;
        }

        /// <summary>
        /// The setters store each figure as given, with no clamping and no recalculation of free.
        /// </summary>
        public long I
        {
            get
            {
                return total;
            }
            set
            {
                total = value;
            }
        }
        
        public long Z
        {
            get
            {
                return used;
            }
            set
            {
                used = value;
            }
        }
        
        public long AB
        {
            get
            {
                return free;
            }
            set
            {
                free = value;
            }
        }
        
        public PXH BB
        {
            get
            {
                return kind;
            }
        }
        
        public string CB
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }
        
        public XEI DB
        {
            get
            {
                throw new NotSupportedException();
            }
        }
        
        public bool EB
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
