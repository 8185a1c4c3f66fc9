/*
 * COM-visible dual account of how a task ended: its status, success and cancel flags, a result
 * object, the error as exception, code and text, and the caller's user state.
 */
namespace Tasks {
    using System;
    using System.Runtime.InteropServices;

    [Guid("BE8A0F24-245D-4EDC-8F69-0347D3E18AAA"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITaskResult {
        IBackgroundTask Task { get; }
        TaskProgressStatus Status { get; }
        bool IsSuccessCompleted { get; }
        bool Cancelled { get; }
        object Result { get; }
        Exception Error { get; }
        int ErrorCode { get; }
        string ErrorText { get; }
        object UserState { get; }
    }
}
