/*
 * Confirmation choices passed as CancelConfirm when adding a scheduled task.
 */
namespace Tasks {
    using System.Runtime.CompilerServices;

    public enum CancelConfirmation {
        None = 0,
        Ask = 1,
        Always = 2,
        Never = 3,
    }
}
