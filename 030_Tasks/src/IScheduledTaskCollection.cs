/*
 * Indexable collection of scheduled tasks; Add builds a task from four strings, a
 * cancel-confirmation choice and a user state, and returns it.
 */
namespace Tasks {
    using System.Collections;
    using System.Runtime.CompilerServices;

    public interface IScheduledTaskCollection : ICollection, IEnumerable {
        IScheduledTask Add(string Start, string Cancel, string ShowPercents, string BreakCondition, CancelConfirmation CancelConfirm, object UserState);
        void Remove(IScheduledTask task);
        void Clear();
        [IndexerName("Item")]
        IScheduledTask this[int index] { get; }
    }
}
