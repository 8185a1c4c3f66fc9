namespace A
{
    using System.Threading;

    internal class NKJ : PMJ
    {
        private NLJ device = null;
        private int count = 0;

        public NKJ(NLJ device, ZALRELIN.Device.SyncCompletedHandler handler) : base(false, null, handler)
        {
            this.device = device;
        }

        public void IB()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.Run));
        }

        /// <summary>
        /// Reports 0 before counting and 0x63 when done, then raises completion with the count
        /// available through VF.
        /// </summary>
        private void Run(object state)
        {
            base.JC(0);
            CKJ reader = new CKJ(this.device);
            this.count = reader.kt();
            base.JC(0x63);
            base.VF = IHK.ZB;
            base.RC = 0;
            this.OC();
        }

        public int VF
        {
            get
            {
                return this.count;
            }
        }
    }
}
