/*
 * Backup, privacy-data scan and app scan operations, each returned as a task with a completion
 * callback.
 */
namespace ZALRELIN.Device
{
    using System.Collections.Generic;
    using System.Collections;
    
    public interface IScanManager
    {
        #region property
        string DeviceBackupPath{get;}

        RecoverDataType CurrDataType { get;}
        List<IAppItem> Apps { get; }
        int AppsCount { get; }


        #endregion
        
        IAsyncTask BackupData(SyncCompletedHandler callback);

        /// <summary>
        /// dataTypeList and scanList are untyped IList values; typeCountDict holds counts keyed by
        /// RecoverDataType.
        /// </summary>
        IAsyncTask ScanPrivacyData(IList dataTypeList,
            Dictionary<RecoverDataType, int> typeCountDict,
            IList scanList,
            string scanPath, SyncCompletedHandler callback);

        IAsyncTask ScanAppsData(SyncCompletedHandler callback);

        IAsyncTask GetApps(SyncCompletedHandler callback);
        
    }
}
