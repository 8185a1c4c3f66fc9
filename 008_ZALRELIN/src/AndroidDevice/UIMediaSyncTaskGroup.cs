/*
 * Runs a list of WJ requests one after another against an HM device and reports combined progress
 * weighted by each task's hw. RunTask starts index 0. On a task's last page, OnTaskCompleted
 * passes the response to that task's GB, adds the task's weight and reports. It then starts the
 * next task, or closes the group when QB is true or no tasks remain. Closing calls LB, then the
 * taskCompleted callback, then base.GC. AB calls AB on the current task and on every later task.
 */
namespace AndroidDevice
{
    using A;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using ZALRELIN.Device;
    using ZALRELIN.Device.Android.Protocols.Packets;

    /// <summary>
    /// UI兼容的多媒体项同步异步任务组
    /// </summary>
    internal class UIMediaSyncTaskGroup : TLK, MMK, IAsyncResult, IAsyncTaskEvents, NMK, IDisposable
    {
        #region Field

        private HM i_Device;
        private List<WJ> m_Tasks;
        private MMK m_CurrentTask;
        /// <summary>
        /// m_CurrentTaskIndex starts at 0, so CurrentQueryOperation and AB refer to the first task
        /// until RunTask moves on.
        /// </summary>
        private int m_CurrentTaskIndex;

        /// <summary>
        /// percent is the summed hw of finished tasks and totalWeight is the hw of all tasks. Both
        /// are integers, so progress values are rounded down.
        /// </summary>
        private int percent;
        private int totalWeight;
        private IQResponseType m_state = IQResponseType.response;
        /// <summary>
        /// The taskCompleted argument, invoked once in OnTaskClosed after LB.
        /// </summary>
        private BKK m_pacedProgressTaskCallback;
        #endregion

        #region Constructor
        /// <summary>
        /// 构造一个多媒体项同步异步任务组的实例
        /// </summary>
        /// <param name="device">扩展设备的实例</param>
        /// <param name="pacedCallback"></param>
        /// <param name="userState">任务结束参数</param>
        public UIMediaSyncTaskGroup(HM device, BKK pacedCallback, object userState)
            : this(device, pacedCallback, null, userState)
        {
        }

        /// <summary>
        /// 构造一个多媒体项同步异步任务组的实例
        /// </summary>
        /// <param name="device">扩展设备的实例</param>
        /// <param name="pacedCallback"></param>
        /// <param name="taskCompleted"></param>
        /// <param name="userState">任务结束参数</param>
        public UIMediaSyncTaskGroup(HM device, BKK pacedCallback, BKK taskCompleted, object userState)
            : base(pacedCallback, userState)
        {
            i_Device = device;
            m_Tasks = new List<WJ>();
            m_pacedProgressTaskCallback = taskCompleted;
        }

        #endregion

        #region Method

        /// <summary>
        /// 添加到列表
        /// </summary>
        /// <param name="packetType">数据包类型</param>
        /// <param name="videoQuery">请求内容</param>
        /// <param name="handler">请求文件的回调函数</param>
        /// <param name="userState">与此请求关联的可选回调参数</param>
        public void Add(IQPacketType packetType, IQQuery videoQuery, IQResponseEventHandler handler, object userState)
        {
            Add(new IQPacket(packetType, videoQuery),
                    handler,
                    userState);
        }

        public void Add(IQPacket packet, IQResponseEventHandler handler, object userState)
        {
            WJ operation
                = new WJ(packet, handler, userState);
             m_Tasks.Add(operation);
        }

        public void Add(IQPacket packet, IQResponseEventHandler handler, object userState, int weight)
        {
            Add(packet,handler, null, userState, weight);
        }

        /// <summary>
        /// 添加到列表
        /// </summary>
        /// <param name="packet"></param>
        /// <param name="handler"></param>
        /// <param name="uiCallback"></param>
        /// <param name="userState"></param>
        /// <param name="weight"></param>
        public void Add(IQPacket packet, IQResponseEventHandler handler, WMH uiCallback, object userState, int weight)
        {
            WJ operation = new WJ(packet, handler,
                 uiCallback, null, userState, weight);
            m_Tasks.Add(operation);
        }

        /// <summary>
        /// 添加到列表
        /// </summary>
        /// <param name="operation"></param>
        public void Add(WJ operation)
        {
            if (operation != null)
            {
             m_Tasks.Add(operation);
            }
        }

        /// <summary>
        /// OnTaskCompleted is called for every page, but only the last page advances the group.
        /// With weights 2, 3 and 5, finishing the first task gives percent 2 and LC(20), and the
        /// second gives 5 and LC(50).
        /// </summary>
        private void OnTaskCompleted(object sender, IQResponseEventArgs e)
        {
            WJ task = CurrentQueryOperation;
            task.GB(sender, e);

            if (e.IsLastPage)
            {
                int index = m_CurrentTaskIndex + 1;
                percent += task.hw;
                LC((percent * 100) / totalWeight);
                m_state = e.State;
                // QB is checked only between tasks. When it is true, the next task is not started
                // and the group closes with state cancelled and this as sender.
                if (QB)
                {
                    m_state = IQResponseType.cancelled;
                    OnTaskClosed(this, new IQResponseEventArgs(m_state, Z));
                }
                else if (index < m_Tasks.Count)
                {
                    RunTask(index);
                }
                else
                {
                    // After the last task, the group closes with that task's own sender and
                    // arguments, so its state becomes the group's result.
                    OnTaskClosed(sender, e);
                }
            }
        }

        private void OnTaskClosed(object sender, IQResponseEventArgs e)
        {
            CKK eventArgs = e.ToSyncCompletedEventArgs(Z);
            LB(eventArgs);
            BKK tempCallback = m_pacedProgressTaskCallback;

            if (tempCallback != null)
            {
                tempCallback(this, eventArgs);
            }

            base.GC();
        }

        public void RunTask()
        {
            RunTask(0);
        }

        /// <summary>
        /// 执行任务
        /// </summary>
        /// <param name="index">下标</param>
        private void RunTask(int index)
        {
            // An empty list reaches the else branch. OnTaskCompleted calls RunTask only with an
            // index below Count.
            if (index < m_Tasks.Count)
            {
                if (index == 0)
                {
                    // The total weight is summed only when starting from index 0, so tasks added
                    // later are not counted.
                    totalWeight = 0;

                    foreach (var item in m_Tasks)
                    {
                        totalWeight += item.hw;
                    }
                }

                m_CurrentTaskIndex = index;

               {
                    WJ currentTask = m_Tasks[index];
                    // The MMK returned by FB must also be an NMK so OnProgressChanged can be
                    // attached to ZE; otherwise the cast throws InvalidCastException.
                    m_CurrentTask = currentTask.FB(
                        i_Device, OnTaskCompleted);
                    ((NMK)m_CurrentTask).ZE += OnProgressChanged;

                    if (index == 0)
                    {
                        // LC(0) is reported only after the first task has been started.
                        LC(0);
                    }
                }
            }
            else
            {
                // Even an empty group completes on a pool thread, with LC(100) and a response
                // state, not inside RunTask.
                bool result = System.Threading.ThreadPool.QueueUserWorkItem(OnTaskCompleted, Z);
            }
        }

        private void OnTaskCompleted(object item)
        {
            LC(100);
            OnTaskClosed(null, new IQResponseEventArgs(IQResponseType.response, item));
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            WJ currentTask = m_Tasks[m_CurrentTaskIndex];
            // Finished weight plus the current task's share: with weights 2, 3 and 5, the second
            // task at 40% gives (2 + 120/100) * 100 / 10 = 30.
            LC((percent + ((e.ProgressPercentage * currentTask.hw) / 100)) * 100 / totalWeight);
        }

        /// <summary>
        /// 取消异步操作
        /// </summary>
        public override void AB()
        {
            base.AB();

            if (m_CurrentTask != null)
            {
                m_CurrentTask.AB();
            }

            // Tasks that have already finished are left alone. Only the current task and those not
            // yet started get AB.
            int index = m_CurrentTaskIndex + 1;
            while (index < m_Tasks.Count)
            {
                WJ task = m_Tasks[index];
                task.AB();
                index++;
            }
        }
        #endregion

        #region Property

        /// <summary>
        /// The task at m_CurrentTaskIndex, which RunTask sets just before starting it.
        /// </summary>
        private WJ CurrentQueryOperation
        {
            get { return m_Tasks[m_CurrentTaskIndex]; }
        }

        #endregion
    }
}
