/*
 * A task result with the step's parent progress task, name and value, a settable user value and
 * Handled flag, and a Cancel flag settable through ICancelable.
 */
namespace Tasks {
    using System;
    using System.Runtime.InteropServices;

    [InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("9D84926E-B3A0-4303-AA88-C80406B08387"), ComVisible(true)]
    public interface ITaskStepResult : ITaskResult, ICancelable {
        IProgressTask ParentTask { get; }
        string Name { get; }
        object Value { get; }
        string ValueName { get; }
        object UserValue { get; set; }
        bool Handled { get; set; }
    }
}
