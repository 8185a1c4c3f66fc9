/*
 * Runs a WJ request that keeps completion callbacks keyed by delegate, each with its own user
 * state. It raises them once the base has handled the last page of the response. A callback added
 * after the task completed is started asynchronously at once. m_SyncRoot guards the dictionary,
 * and raising works on a copy of it.
 */
namespace AndroidDevice
{
    using A;
    using System.Collections.Generic;
    using ZALRELIN.Device.Android.Protocols.Packets;

    /// <summary>
    /// 带同步完成回调的请求任务
    /// </summary>
    internal class SyncQueryOperation : WJ
    {
        private object m_SyncRoot;
        private FKK m_SyncType;
        private Dictionary<DKK, object> m_Callbacks;

        public SyncQueryOperation(IQPacket packet, IQResponseEventHandler handler, DKK callback, object userState, object owner, FKK syncType)
            : base(packet, handler, userState)
        {
            m_SyncRoot = new object();
            m_Callbacks = new Dictionary<DKK, object>();
            // A null callback is simply not stored, so an operation can start with no callbacks.
            AddCallback(callback, userState);
            base.UF = owner;
            m_SyncType = syncType;
        }

        protected internal override void GB(object sender, IQResponseEventArgs e)
        {
            base.GB(sender, e);
            // A response that comes in several pages raises the callbacks only once, after its
            // last page.
            if (e.IsLastPage)
            {
                RaiseCallbacks(e.ToSyncItemCompletedEventArgs(Z, base.UF, m_SyncType));
            }
        }

        /// <summary>
        /// 添加完成回调，任务已完成时立即异步调用
        /// </summary>
        public void AddCallback(DKK callback, object userState)
        {
            if (callback != null)
            {
                lock (m_SyncRoot)
                {
                    // Adding the same delegate again keeps its first user state. If the task has
                    // already completed, the duplicate is still invoked below.
                    if (!m_Callbacks.ContainsKey(callback))
                    {
                        m_Callbacks.Add(callback, userState);
                    }
                }
                if (IsCompleted)
                {
                    // Runs the callback on the thread pool through delegate BeginInvoke, with the
                    // user state given here.
                    callback.BeginInvoke(this, new EKK(userState, base.UF, RC, QC, CB, m_SyncType), null, YN.I);
                }
            }
        }

        /// <summary>
        /// 移除完成回调
        /// </summary>
        public void RemoveCallback(DKK callback)
        {
            if (callback != null)
            {
                lock (m_SyncRoot)
                {
                    m_Callbacks.Remove(callback);
                }
            }
        }

        /// <summary>
        /// 调用所有完成回调
        /// </summary>
        public void RaiseCallbacks(EKK e)
        {
            Dictionary<DKK, object> callbacks;
            lock (m_SyncRoot)
            {
                // The copy is taken under the lock and the callbacks run outside it, so adding or
                // removing a callback during raising only affects later raises.
                callbacks = new Dictionary<DKK, object>(m_Callbacks);
            }
            foreach (KeyValuePair<DKK, object> pair in callbacks)
            {
                if (pair.Key != null)
                {
                    // Each callback gets an EKK carrying its own stored user state.
                    pair.Key(this, new EKK(pair.Value, base.UF, RC, QC, CB, m_SyncType));
                }
            }
        }

        public FKK SyncType
        {
            get { return m_SyncType; }
        }
    }
}
