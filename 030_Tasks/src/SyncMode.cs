/*
 * Full (0) or incremental synchronization.
 */
namespace Tasks {
    public enum SyncMode {
        Full = 0,
        Incremental = 1,
    }
}
