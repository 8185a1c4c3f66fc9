/*
 * Synchronization states, from Unknown (0, the default) to Failed (4).
 */
namespace Tasks {
    public enum SyncStatus {
        Unknown = 0,
        Synchronized = 1,
        Pending = 2,
        Synchronizing = 3,
        Failed = 4,
    }
}
