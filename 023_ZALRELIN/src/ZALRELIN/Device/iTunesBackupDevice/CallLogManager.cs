/*
 * Exposes the call log of a backup device through the manager interface. The constructor creates
 * one CallItemList bound to this manager, and the list reads its database paths through the Device
 * property. Everything that would act on a live phone is inert: hangup and clear-all throw
 * NotSupportedException, the capability set is None, and call-in subscriptions are dropped.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using ITAll;
    using ZALRELIN.Device.Backup;
    
    /// <summary>
    /// 通话记录管理器
    /// </summary>
    internal class CallLogManager : ZALRELIN.Device.ICallManager, IMobileClearAll
    {
        #region 成员
        /// <summary>
        /// owner
        /// </summary>
        private iTunesBackupDevice device;

        /// <summary>
        /// 通话记录
        /// </summary>
        private CallItemList callList;
        #endregion

        #region 构造方法

        public CallLogManager(iTunesBackupDevice device)
        {
            this.device = device;
            // The list is created once and lives as long as the manager, so repeated loads refill
            // the same instance.
            callList = new CallItemList(this);
        }

        #endregion

        #region 接口实现

        /// <summary>
        /// 所有通话记录
        /// </summary>
        public ICallItemList CallLog
        {
            get { return callList; }
        }


        /// <summary>
        /// 所属设备
        /// </summary>
        public iTunesBackupDevice Device
        {
            get { return device; }
        }

        /// <summary>
        /// 来电呼叫通知
        /// </summary>
        public event CallInEventHandler CallInNotification
        {
            // Both accessors do nothing, so handlers are never stored and never called.
            add { }
            remove { }
        }

        /// <summary>
        /// 通讯能力
        /// </summary>
        public CallCapacitabilities Capacitabilities
        {
            get { return CallCapacitabilities.None; }
        }

        /// <summary>
        /// 终止电话
        /// </summary>
        /// <param name="completed"></param>
        /// <returns></returns>
        public IAsyncTask Hangup(SyncCompletedHandler completed)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 清空所有通话记录
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            // Backup data cannot be erased through this manager, so the call always throws.
            throw new NotSupportedException();
        }
        #endregion
    }
}
