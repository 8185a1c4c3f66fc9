/*
 * Runs a sync query for one data item and picks the sync kind from the owner's BU state. After the
 * response, it calls YQ on the owner when the query succeeded. It calls VT when the query failed,
 * and also when it is cancelled through AB. For deletes, an error response can still become a
 * success when a follow-up task, built from hs.me and the owner's NC, passes EE.
 */
namespace AndroidDevice
{
    using A;
    using ZALRELIN.Device.Android.Protocols.Packets;

    /// <summary>
    /// 数据项的同步请求任务
    /// </summary>
    internal class DataItemQueryOperation : SyncQueryOperation
    {
        public DataItemQueryOperation(XVD owner, IQPacket packet, DKK callback, object userState)
            : base(packet, null, callback, userState, owner, GetSyncType(owner.BU))
        {
        }

        public DataItemQueryOperation(XVD owner, IQPacket packet, IQResponseEventHandler handler, DKK callback, object userState)
            : base(packet, handler, callback, userState, owner, GetSyncType(owner.BU))
        {
        }

        protected internal override void GB(object sender, IQResponseEventArgs e)
        {
            // Only delete syncs try this recovery. Add and update responses go straight to the
            // checks below.
            if (SyncType == FKK.Delete)
            {
                XIH item = Owner as XIH;
                if (item != null && hs != null)
                {
                    if (!string.IsNullOrEmpty(hs.me))
                    {
                        RLK task = A.I.I(hs.me, item.NC, null, YN.I);
                        if (task != null)
                        {
                            // A true EE result rewrites the response state to success, so the
                            // checks below treat the delete as done.
                            bool result = EE(task);
                            if (result)
                            {
                                e.State = IQResponseType.response;
                            }
                        }
                    }
                }
            }
            // YQ runs before base.GB, and base.GB raises the completion callbacks on the last
            // page, so callbacks see the owner already settled.
            if (e.State == IQResponseType.response)
            {
                Owner.YQ();
            }
            base.GB(sender, e);
            // On a failed response, VT runs after base.GB has already raised the callbacks.
            if (e.State != IQResponseType.response)
            {
                Owner.VT();
            }
        }

        /// <summary>
        /// Cancelling has the same effect on the owner as a failed response: VT is called.
        /// </summary>
        public override void AB()
        {
            base.AB();
            if (Owner != null)
            {
                Owner.VT();
            }
        }

        /// <summary>
        /// Added maps to Add, Deleted to Delete and Modified to Update. Any other state, such as
        /// Detached, gives FKK.None.
        /// </summary>
        private static FKK GetSyncType(YVD state)
        {
            switch (state)
            {
                case YVD.Added:
                    return FKK.Add;

                case YVD.Deleted:
                    return FKK.Delete;

                case YVD.Modified:
                    return FKK.Update;
            }
            return FKK.None;
        }

        public XVD Owner
        {
            get { return (XVD)base.UF; }
        }
    }
}
