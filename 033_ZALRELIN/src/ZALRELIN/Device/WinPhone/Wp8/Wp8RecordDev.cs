/*
 * Base for Windows Phone 8 record features; its BeginGetRecord completes at once with a false
 * result instead of fetching items.
 */
using System;
using ZALRELIN.Core.I18n;
using ZALRELIN.Device.WinPhone.Backup;
using ZALRELIN.Device;

namespace ZALRELIN.Device.WinPhone.Wp8
{
    #region Wp8RecordDev

    internal abstract class Wp8RecordDev<T> : DeviceRecordBase<T>
        where T : class, ICloneable, new()
    {
        public IDeviceAsyncResult BeginGetRecord( SyncItemCompletedHandler itemCallback, object state )
        {
            return new CompletedAsyncResult( false, itemCallback, state );
        }
    }

    #endregion
}
