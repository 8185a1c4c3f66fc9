/*
 * Content state bit flags; LoadedModified is Loaded | Modified, value 3.
 */
namespace Tasks {
    using System;

    [Flags]
    public enum ContentFlags {
        None = 0,
        Loaded = 1,
        Modified = 2,
        LoadedModified = 3,
        Locked = 4,
    }
}
