/*
 * Gathers the task system's enums and the event delegate signatures for state, step, completion,
 * execution and queue changes.
 */
namespace MobileTrans
{
    // 任务Event定义
    public enum TaskState     { None, Waiting, Running, Paused, Stopped, Finished, Failed, Cancelled }
    /// <summary>
    /// ManualStart is an alias of TaskRequest, not a separate value, so a switch cannot give the
    /// two different case labels.
    /// </summary>
    public enum TaskScheduleReason { TaskRequest, TaskFinish, TaskStateChange, TaskStepChange, SchedulePolicyChange, ManualStart = TaskRequest }
    public enum TaskExecuteMode { Asynchronous, Synchronous }
    public enum TaskListChangeType { Add, Remove}

    // 任务状态改状态修改通知
    public delegate void TaskStateChangedEventHandler(object sender, TaskStateChangedEventArgs e);
    // 任务执行步骤改变通知
    public delegate void TaskStepChangedEventHandler<TaskType, TaskStepType>(object sender, TaskStepChangedEventArgs<TaskType, TaskStepType> e) where TaskType : TaskItem;
    // 任务状态变化通知
    public delegate void TaskCompletedEventHandler(object sender, TaskCompletedEventArgs e);
    // 任务执行事件通知
    public delegate void TaskEventHandler(object sender, TaskEventArgs e);
    // 任务队列事件通知
    public delegate void TaskListEventHandler(object sender, TaskListEventArgs e);

}
