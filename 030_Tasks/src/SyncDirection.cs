/*
 * Synchronization directions; Both is the default value 0.
 */
namespace Tasks {
    public enum SyncDirection {
        Both = 0,
        ToDevice = 1,
        FromDevice = 2,
    }
}
