/*
 * Exposes a read-only flag telling whether the object is loaded.
 */
namespace Tasks {
    public interface ILoadable {
        bool IsLoaded { get; }
    }
}
