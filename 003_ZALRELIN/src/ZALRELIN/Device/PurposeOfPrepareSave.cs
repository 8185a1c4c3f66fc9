namespace ZALRELIN.Device
{
    /// <summary>
    /// Why a list is prepared before it is saved.
    /// </summary>
    public enum PurposeOfPrepareSave
    {
        Mobile = 0,
        Pc = 1,
        ClearAll = 2,
        DummyBackup = 3,
        Full = 4,
        Update = 5,
        Pack = 6,
        Upload = 7,
        Overwrite = 8,
        BackupFile = 9,
        SaveToDevice = 10,
        Restore = 11,
        Backup = 12,
        Sync = 13,
        ToCreate = 14,
        ToModify = 15,
        ToLoadAndClearOld = 16,
        PC2Mobile = 17,
        Mobile2PC = 18,
        Replace = 19,
        Merge = 20,
        PreProcessing = 21,
        FirstTimeWriteBase = 22,
        TryClearThenWrite = 23,
        Add = 24,
        AddOrUpdate = 25,
        ReadAndModify = 26,
        Write = 27,
        Clear = 28,
        Reload = 29,
        Save = 30,
        ViewDiff = 31,
        Scan = 32,
        ClearUp = 33,
    }
}
