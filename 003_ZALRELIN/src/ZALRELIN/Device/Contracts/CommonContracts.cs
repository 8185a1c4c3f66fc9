/*
 * Holds the shared contracts used across the device layer: identity interfaces, item capability
 * and state flags, transfer, match, copy and sort enums, content kinds, and the event handler
 * delegates. None of it has behaviour.
 */
using System;

namespace ZALRELIN.Device.Contracts
{
    public interface IIntIdentifiable
    {
        int Id { get; }
    }

    public interface IObjectIdentifiable
    {
        object Id { get; }
    }

    public interface ILongIdentifiable
    {
        long Id { get; }
    }

    /// <summary>
    /// The writable variants add a setter and also derive from IDeviceItem, which the read-only
    /// IIntIdentifiable and ILongIdentifiable do not.
    /// </summary>
    public interface IWritableIntIdentifiable : IDeviceItem
    {
        int Id { get; set; }
    }

    public interface IWritableLongIdentifiable : IDeviceItem
    {
        long Id { get; set; }
    }

    public interface INamed
    {
        string Name { get; }
    }

    /// <summary>
    /// A mutable struct with public fields. Assigning or passing it copies all three fields, and
    /// changes to the copy do not reach the original.
    /// </summary>
    public struct KeyedValue
    {
        public string Key;
        public int Index;
        public string Value;
    }

    [Flags]
    public enum ItemCapabilities : int
    {
        None = 0,
        CanRead = 1,
        CanWrite = 2,
        CanDelete = 4,
        CanRename = 8,
        CanCreate = 16,
    }

    /// <summary>
    /// Flags combine; for example, Modified | Failed gives 18.
    /// </summary>
    [Flags]
    public enum ItemStates : int
    {
        None = 0,
        Added = 1,
        Modified = 2,
        Deleted = 4,
        Synchronized = 8,
        Failed = 16,
    }

    public enum TransferState : int
    {
        Idle = 0,
        Running = 1,
        Completed = 2,
        Failed = 3,
    }

    /// <summary>
    /// None and Default are both 0, and Any at 3 equals Exact | Partial, so HasFlag(Exact) is true
    /// for Any.
    /// </summary>
    [Flags]
    public enum MatchMode : int
    {
        None = 0,
        Default = 0,
        Exact = 1,
        Partial = 2,
        Any = 3,
    }

    [Flags]
    public enum CopyMode : int
    {
        None = 0,
        Default = 0,
        Overwrite = 1,
    }

    public enum SortDirection : int
    {
        Ascending = 0,
        Descending = 1,
    }

    /// <summary>
    /// No member is 0, so an empty ContentKinds value has no name. Music | Photo gives 5.
    /// </summary>
    [Flags]
    public enum ContentKinds : int
    {
        Music = 1,
        Video = 2,
        Photo = 4,
        Contact = 8,
        Message = 16,
        Calendar = 32,
        Application = 64,
        File = 128,
    }

    /// <summary>
    /// Each delegate takes a sender plus its own event-args type.
    /// </summary>
    public delegate void ConnectionChangedHandler(object sender, ConnectionChangedEventArgs e);

    public delegate void ProgressHandler(object sender, ProgressEventArgs e);

    public delegate void StorageChangedHandler(object sender, StorageChangedEventArgs e);

    public delegate void ApplicationEventHandler(object sender, ApplicationEventArgs e);

    public delegate void DevicePropertyChangedHandler(object sender, DevicePropertyChangedEventArgs e);
}
