/*
 * Flags for how a data list syncs: per-item Batch, cached Smart, and Transaction, with many alias
 * names mapped onto those and onto higher bits.
 */
namespace ZALRELIN.Device
{
    using System;

    [Flags]
    public enum MobileSyncMethods
    {
        None = 0x00,

        /// <summary>
        /// All is Batch | Smart = 3 and excludes Transaction (4) and the higher bits.
        /// </summary>
        All = Batch | Smart,

        /// <summary>
        /// 批量操作，即每次操作都提交并返回(iPhone)。
        /// </summary>
        Batch = 0x01,

        /// <summary>
        /// 智能模式操作。此模式下将整个批量数据复制到缓存。
        /// </summary>
        Smart = 0x02,

        /// <summary>
        /// 事务操作。
        /// </summary>
        Transaction = 0x04,
        // Names other versions' files give the members above.
        Add = Batch, WriteItem = Batch, Item = Batch, SingleItem = Batch, OneByOne = Batch, SingleLine = Batch,
        Incremental = Batch, AppendOnly = Batch, PartSync = Batch, Update = Batch,
        Save = Smart, SaveAll = Smart, List = Smart, AllItem = Smart, Cover = Smart, Replace = Smart,
        Full = Smart, FullSync = Smart, FullBackup = Smart, ListSync = Smart, LoadSave = Smart,
        ReadWrite = Smart, Write = Smart, WriteOnly = Smart, WriteSync = Smart,
        BatchSave = Transaction,
        Mix = All, ListOrBatch = All,
        /// <summary>
        /// These names equal None (0); a HasFlag test against a zero value is true for any input,
        /// so they cannot be tested as bits.
        /// </summary>
        Read = None, ReadOnly = None, ReadSync = None, Load = None, AlwaysRead = None, Pull = None,
        Enumerate = None, LoadFromBackup = None,
        /// <summary>
        /// Clear, Asynchronous, NormalSync and TrickSync point forward to bits declared further
        /// down.
        /// </summary>
        Clear = ClearAll,
        Asynchronous = Async, AllNonBlock = Async,
        NormalSync = Normal,
        TrickSync = FastSync,
        // Members only other versions' files name.
        ClearAll = 0x8, Delete = 0x10, Export = 0x20, Async = 0x40, BackEnd = 0x80, Normal = 0x100,
        FastSync = 0x200, PrepareSaveSync = 0x400, Tethered = 0x800, RetentionSync = 0x1000,
        LocalMergeToPC = 0x2000, Automatically = 0x4000, AllManually = 0x8000, ItemEvent = 0x10000,
    }
    
}
