/*
 * Carries one request through TaskManager.DoSchedule: the triggering task (null for a policy
 * change), the reason, and a Handled flag that stops later schedulers and the ManualStart
 * fallback.
 */
using System;


namespace MobileTrans
{
    public class TaskScheduleEventArgs : EventArgs
    {
        private TaskItem senderTaskItem;
        private TaskScheduleReason reason;
        private bool handled;

        public TaskScheduleEventArgs(TaskItem senderTaskItem, TaskScheduleReason reason)
        {
            this.senderTaskItem = senderTaskItem;
            this.reason = reason;
        }

        public TaskItem TaskItem
        {
            get { return senderTaskItem; }
        }

        public TaskScheduleReason Reason
        {
            get { return reason; }
        }

        public bool Handled
        {
            get { return handled; }
            set { handled = value; }
        }
    }
}
