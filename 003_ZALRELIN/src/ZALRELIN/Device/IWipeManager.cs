/*
 * Full wipes choose WipeCategory bits and partial wipes WipeSomeCategory bits; both report
 * WipeStep changes through the step handler and pass state along.
 */
namespace ZALRELIN.Device
{
    using System;
    
    public interface IWipeManager
    {
        IAsyncTask FullWipe(WipeLevel level, WipeCategory category, SyncCompletedHandler callback,
            WipeStepChangedEventHandler stepChanged, object state);

        IAsyncTask PartWipe(WipeLevel level,  WipeSomeCategory somecategory, SyncCompletedHandler callback,
            WipeStepChangedEventHandler stepChanged, object state);

        bool DeEncryBackup(String backupPassword);

    }
}
