namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;

    internal class SKJ : PMJ
    {
        private string backupPath = string.Empty;
        private WipeScan cleaner = null;
        private ZALRELIN.Device.SyncCompletedHandler completedHandler = null;
        private List<RecoverDataType> categories = null;
        private bool cancelled = false;
        private Dictionary<RecoverDataType, int> itemCounts = null;
        private float baseProgress = 0f;
        private RecoverDataType currentCategory = RecoverDataType.BRW;
        private float categoryProgress = 0f;
        private Dictionary<RecoverDataType, List<CLJ>> items;
        private NLJ device = null;

        public SKJ(NLJ device, System.Collections.IList categories, Dictionary<RecoverDataType, int> itemCounts, System.Collections.IList options, string path, ZALRELIN.Device.SyncCompletedHandler handler) : base(false, null, handler)
        {
            this.categories = EQJ.I(categories);
            this.itemCounts = itemCounts;
            this.backupPath = path;
            this.completedHandler = handler;
            this.items = new Dictionary<RecoverDataType, List<CLJ>>();
            foreach (RecoverDataType xpc in this.categories)
            {
                this.items.Add(xpc, new List<CLJ>());
            }
            this.baseProgress = 0f;
            this.device = device;
        }

        public void IB()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.Run));
        }

        private void Run(object state)
        {
            ZALRELIN.Device.SyncCompletedEventArgs args = CQJ.I;
            try
            {
                this.cleaner = new WipeScan(this.device);
                foreach (RecoverDataType xpc in this.categories)
                {
                    // Cancellation is checked only between categories; the current category runs
                    // to completion.
                    if (this.cancelled)
                    {
                        break;
                    }
                    bool processed = this.cleaner.I(xpc, this.backupPath, new QJJ(this.OnProgress));
                    base.RC = 0;
                    Trace.WriteLine(string.Format(WOJ.I(0x33D7), processed));
                    if (processed)
                    {
                        base.SC = IHK.ZB;
                        base.VF = string.Empty;
                        // Pads the result list with placeholder items so its length matches the
                        // expected count for the category. Example: an expected count of 5 with 2
                        // reported items adds 3 placeholders.
                        int missing = this.items[xpc].Count;
                        if (this.itemCounts[xpc] > missing)
                        {
                            missing = this.itemCounts[xpc] - missing;
                            for (int i = 0; i < missing; i++)
                            {
                                CLJ item = new CLJ();
                                item.I = xpc;
                                item.dn = this.itemCounts[xpc];
                                this.items[xpc].Add(item);
                            }
                        }
                        args = new ZALRELIN.Device.SyncCompletedEventArgs(this.items[xpc], xpc, IHK.ZB, 0, string.Empty, DQJ.I);
                    }
                    else
                    {
                        this.currentCategory = xpc;
                        // Failure resets the category's count to zero by removing the key and
                        // adding it again.
                        if (!this.itemCounts.ContainsKey(xpc))
                        {
                            this.itemCounts.Add(xpc, 0);
                        }
                        else
                        {
                            this.itemCounts.Remove(xpc);
                            this.itemCounts.Add(xpc, 0);
                        }
                        if (this.baseProgress > 0f)
                        {
                            base.JC((int)(this.baseProgress + this.categoryProgress));
                        }
                        base.SC = IHK.AW;
                        base.VF = WOJ.I(0x33F8);
                        args = new ZALRELIN.Device.SyncCompletedEventArgs(new List<CLJ>(), xpc, base.SC, 0, base.VF, DQJ.I);
                    }
                    this.TC(args);
                }
                this.OC();
                this.cleaner.lh();
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message);
                Trace.WriteLine(exception.StackTrace);
                args = new ZALRELIN.Device.SyncCompletedEventArgs(this, IHK.AW, 0, exception.Message);
                this.TC(args);
                this.OC();
            }
        }

        private int OnProgress(RecoverDataType category, int count, int progress, int position, string title, string detail)
        {
            // A VF value of HB on the base stops the cleaner and returns without recording
            // progress.
            if (base.VF == IHK.HB)
            {
                this.cleaner.lh();
                return 0;
            }
            if (count > 0)
            {
                Trace.WriteLine(WOJ.I(0x340B) + category + WOJ.I(0x341E) + progress + WOJ.I(0x3433) + count + WOJ.I(0x3442) + title + WOJ.I(0x3455) + detail);
            }
            if ((!string.IsNullOrEmpty(title) || !string.IsNullOrEmpty(detail)) && (((category == RecoverDataType.PB) || (category == RecoverDataType.TB)) && this.cleaner.I(category, title, detail, position)))
            {
                return 0;
            }
            // The cleaner's per-category offset is reset whenever the category changes, so the
            // count - offset below starts fresh.
            if (this.cleaner.Z != category)
            {
                this.cleaner.Z = category;
                this.cleaner.I = 0;
            }
            if (!this.itemCounts.ContainsKey(category))
            {
                this.itemCounts.Add(category, count - this.cleaner.I);
            }
            else
            {
                this.itemCounts.Remove(category);
                this.itemCounts.Add(category, count - this.cleaner.I);
            }
            // When the category changes, the finished category's share is folded into the base so
            // the overall progress keeps rising.
            if (this.currentCategory != category)
            {
                this.currentCategory = category;
                this.baseProgress += this.categoryProgress;
            }
            // Integer division before conversion to float: with 3 categories, a progress of 50
            // gives 16, not 16.67.
            this.categoryProgress = progress / this.categories.Count;
            if (this.items != null)
            {
                if (!string.IsNullOrEmpty(title) || !string.IsNullOrEmpty(detail))
                {
                    if (category != RecoverDataType.PB)
                    {
                        CLJ item = new CLJ();
                        item.I = category;
                        item.dn = count;
                        item.dp = title;
                        item.dq = detail;
                        string resolved = string.Empty;
                        if (this.cleaner.I(category, item.dp, out resolved))
                        {
                            item.dp = resolved;
                        }
                        if (this.items.ContainsKey(category))
                        {
                            this.items[category].Add(item);
                        }
                    }
                }
            }
            // At 100 the full reported count replaces the offset-adjusted value stored above.
            if (progress == 100)
            {
                this.itemCounts[category] = count;
            }
            base.JC((int)(this.baseProgress + this.categoryProgress));
            return 0;
        }

        public override void AB()
        {
            this.cancelled = true;
            base.AB();
        }

        public RecoverDataType WF
        {
            get
            {
                return this.currentCategory;
            }
        }
    }
}
