/*
 * Runs a device backup on a thread-pool thread as an RFJ task and reports progress and the final
 * state through the base class. FB queues Run, which creates the BackupAndRestore helper and
 * starts AdvanceProgress for early ticks. Run then passes BackupDirectory and this object to the
 * helper's backup method, so the backup's progress updates arrive here. AB depends on Run having
 * created the helper first.
 */
using System;
using System.IO;
using System.Threading;
using ZALRELIN;
using ZALRELIN.Device;
using WUL.Localization;

namespace A
{
  internal class IDJ
  : RFJ
  {
    /// <summary>
    /// Per-device path built from device.KB and device.HB. Stays empty when the device is null or
    /// KB is empty.
    /// </summary>
    public string I;

    private BackupAndRestore helper;
    private PEJ device;
    /// <summary>
    /// Set just before the backup call. AdvanceProgress stops once it sees true.
    /// </summary>
    private bool busy;

    public IDJ(PEJ I, BKK Z)
      : base(false, null, Z)
    {
            this.I = string.Empty;
            device = I;
            
            if (device != null)
            {
                if (!String.IsNullOrEmpty(device.KB))
                {
                    this.I = System.IO.Path.Combine(device.KB, device.HB);
                }
            }
    }
    /// <summary>
    /// Returns immediately; all the work happens in Run on the thread pool.
    /// </summary>
    public void FB()
    {
      ThreadPool.QueueUserWorkItem(new WaitCallback(Run));
    }

    private void Run(object I)
    {
        base.LC(0);

        helper = new BackupAndRestore(device);
        string val = string.Empty;

        ThreadPool.QueueUserWorkItem(new WaitCallback(AdvanceProgress));

        // A nonzero device.Z is treated as an error code: it is copied to QC with state (AKK)2,
        // and no backup is attempted.
        int dispose = device.Z;

        // If the state is already (AKK)4, BackupDirectory is passed to NGJ.Z and Run returns
        // without calling NC.
        if (base.UF == (AKK)4)
        {
            // we bail
            if (!String.IsNullOrEmpty(helper.BackupDirectory))
            {
                bool ret4 = NGJ.Z(helper.BackupDirectory);
            }

            return;
        }

        if (dispose != 0)
        {
            OUK.I(ZHJ.I(YHJ.I(12453), dispose.ToString()), (NUK)16);
            base.UF = (AKK)2;
            base.QC = dispose;
            base.UF = YHJ.I(12528);
        }
        else
        {
            base.LC(10);

            busy = true;

            val = helper.BackupDirectory;
            bool result = helper.Z(helper.BackupDirectory, this);

            busy = false;

            if (result)
            {
                base.UF = (AKK)1;
            }
            else
            {
                // On failure, BackupDirectory is passed to NGJ.Z and QC becomes -3.
                if (!String.IsNullOrEmpty(helper.BackupDirectory))
                {
                    bool ret3 = NGJ.Z(helper.BackupDirectory);
                }

                base.QC = -3;
                base.UF = YHJ.I(12577);

                base.RC = (AKK)2;
            }
        }

        NC();
    }

        /// <summary>
        /// Reports completion with state (AKK)1 without running a backup. It reads
        /// helper.BackupDirectory, so a previous Run must already have set helper.
        /// </summary>
        private void RunSkipped(object I)
        {
            base.LC(0);

            string val = string.Empty;

            ThreadPool.QueueUserWorkItem(new WaitCallback(AdvanceProgress));

            base.LC(10);

            busy = true;

            val = helper.BackupDirectory;

            busy = false;

            base.UF = (AKK)1;

            NC();
        }

        /// <summary>
        /// Reports 0 through 9, one step every 1.8 seconds, until busy is true or the state is
        /// (AKK)4 or (AKK)2. Once busy is seen as true the loop ends for good, so clearing busy
        /// later does not restart it.
        /// </summary>
        private void AdvanceProgress(object I)
        {
            int tiker = 0;

            while (!busy)
            {
                if (base.UF == (AKK)4 || base.UF == (AKK)2)
                {
                    break;
                }

                if (tiker >= 0 && tiker <= 9)
                {
                    base.LC(tiker);
                    tiker++;
                    
                    System.Threading.Thread.Sleep(1800);
                }
            }
        }
       
        /// <summary>
        /// After the base call, stops the processes through helper.I(this), which sets RC to (AKK)4
        /// or (AKK)2. helper is null until Run has started.
        /// </summary>
        public override void AB()
        {
            base.AB();


            bool res = helper.I(this);
        }
    }
}
