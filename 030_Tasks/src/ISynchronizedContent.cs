/*
 * A sync source that can also be updated and exposes content flags.
 */
namespace Tasks {
    public interface ISynchronizedContent : ISyncSource, IUpdatable {
        ContentFlags Content { get; }
    }
}
