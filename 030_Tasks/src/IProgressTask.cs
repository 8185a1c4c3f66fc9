/*
 * Contract for a task that adds up progress from subtasks and units of work. Subtasks and work are
 * registered through AddSubtask and AddWork overloads, which can carry an item count, a described
 * object and a weight given as a double; each returns a bool. Progress then comes in through
 * ReportProgress and CompleteItems, and the UpdateStage flags name which stages, its own or its
 * children's, are left unchanged.
 */
namespace Tasks {
    using System;
    using ZALRELIN.Device;

    public interface IProgressTask : IBackgroundTask, IAsyncTaskEvents, ITaskNotifications, IAsyncResult, IDisposable {
        bool Start();
        bool AddSubtask(IBackgroundTask what);
        bool AddSubtask(IBackgroundTask what, double improvement);
        bool AddSubtask(IBackgroundTask key, string objectType, object objectValue, double improvement);
        bool AddSubtask(IBackgroundTask key, string objectType, object objectValue, string workDescription, double improvement);
        bool AddWork(IBackgroundTask what);
        bool AddWork(IBackgroundTask what, int byItems);
        bool AddWork(IBackgroundTask what, int byItems, double workload);
        bool AddWork(IBackgroundTask key, string objectType, object objectValue, double workload);
        bool AddWork(IBackgroundTask key, int itemCount, string itemType, object itemValue, string workDescription, double workload);
        /// <summary>
        /// Opens one described, weighted stage and returns a disposable step handle that can be
        /// completed explicitly.
        /// </summary>
        IWorkStep BeginStep(string workDescription, object objectValue, string objectType, double workload);
        bool SetCurrentObject(string objectType, object objectValue);
        /// <summary>
        /// The fullest overload, carrying the description, object, workload, complexity and status
        /// flags together.
        /// </summary>
        void ReportProgress(string workDescription, object objectValue, double workload, int taskComplexity, TaskProgressStatus progressFlags);
        void ReportProgress(int workCompleted, double workSpent);
        void ReportProgress(double workSpent);
        void CompleteItems(int itemsCompleted);
        void UpdateStage(bool dontUpdateMyStage);
        void UpdateStage(bool dontUpdateMyStage, bool dontUpdateChildStage);
    }
}
