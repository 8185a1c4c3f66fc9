/*
 * Read and write bit flags; ReadWrite is both, value 3.
 */
namespace Tasks {
    using System;

    [Flags]
    public enum SyncCapabilities {
        None = 0,
        Read = 1,
        Write = 2,
        ReadWrite = 3,
    }
}
