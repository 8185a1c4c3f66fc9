/*
 * Carries a task, the kind of list change and its position. TaskCollection builds one after an
 * add, insert or removal and hands it to TaskManager, which passes it to TaskAdded or TaskRemoved
 * subscribers.
 */
using System;


namespace MobileTrans
{
    /// <summary>
    /// 任务列表（TaskCollection）事件参数
    /// TaskCollection will invoke these events
    /// </summary>
    public class TaskListEventArgs : TaskEventArgs
    {
        private TaskListChangeType eventType;
        private int index;

        public TaskListEventArgs(TaskItem item, TaskListChangeType eventType, int index) : base(item)
        {
            this.eventType = eventType;
            this.index = index;
        }

        /// <summary>
        /// 任务列表事件类型
        /// </summary>
        public TaskListChangeType EventType
        {
            get { return eventType; }
        }

        /// <summary>
        /// 任务项所属列表索引
        /// </summary>
        public int Index
        {
            get { return index; }
        }
    }
}
