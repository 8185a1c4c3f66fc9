/*
 * Flags for the load and save operations a data set supports; Read and Write are the base bits and
 * ReadWrite combines them.
 */
namespace ZALRELIN.Device
{
    using System;
    
    /// <summary>
    /// 表示指定支持操作的方式。
    /// </summary>
    [Flags]
    public enum MobileSyncSupports
    {
        None=0 ,
        /// <summary>
        /// 支持一次性加载。
        /// </summary>
        Read = 0x01,

        /// <summary>
        /// 支持一次性保存。
        /// </summary>
        Write = 0x02,

        /// <summary>
        /// 支持一次性加载和保存。
        /// </summary>
        ReadWrite = Read | Write,
        // Names other versions' files give the members above.
        Load = Read, ReadOnly = Read, ReadSync = Read, ReadSupported = Read, ReadOnlySync = Read,
        ReadAll = Read, ReadFromPhone = Read, SyncLoad = Read, ReadRequiredLoad = Read, Info = Read,
        /// <summary>
        /// NotifyBeforeSync aliases Read and NotifyAfterSync aliases Write, so they cannot be told
        /// apart from plain reads and writes.
        /// </summary>
        Picture = Read, NotifyBeforeSync = Read, NotifyAfterSync = Write,
        Save = Write, WriteSupported = Write, WriteToPhone = Write, SyncSave = Write,
        /// <summary>
        /// All and Full equal ReadWrite (3) and cover none of the bits from Add (0x4) up.
        /// </summary>
        ReadAndWrite = ReadWrite, Both = ReadWrite, ReadWriteSync = ReadWrite, All = ReadWrite,
        Full = ReadWrite,
        /// <summary>
        /// UserModified forward-references MobileModify, 0x40.
        /// </summary>
        UserModified = MobileModify,
        // Members only other versions' files name.
        Add = 0x4, AddOrUpdate = 0x8, Remove = 0x10, ClearAll = 0x20, MobileModify = 0x40, Changed = 0x80,
        Incremental = 0x100, AutoSync = 0x200, Count = 0x400, FileOperation = 0x800, Force = 0x1000,
        Mobile = 0x2000, NonAsynch = 0x4000,
        Reload = 0x20000, Music = 0x40000, SupportExportMedia = 0x100000,
        SupportImportMedia = 0x200000,
    }

}
