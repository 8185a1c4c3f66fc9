/*
 * Runs a backup with SZE.AB always added to the options, sets EB on every file event and accepts
 * every file through WB.
 */
namespace A
{
    public class FullBackupTask : BackupTask
    {
        public FullBackupTask(XYE device, EJL source, SZE options, ZALRELIN.Device.SyncCompletedHandler callback, object state)
            : base(device, source, options | SZE.AB, callback, state)
        {
        }
        /// <summary>
        /// Wraps the path in FNK; adding SZE.AB again changes nothing.
        /// </summary>
        public FullBackupTask(XYE device, string source, SZE options, ZALRELIN.Device.SyncCompletedHandler callback, object state)
            : this(device, new FNK(source), options | SZE.AB, callback, state)
        {
        }
        protected override void VB(BackupFileEventArgs settings)
        {
            settings.EB = true;
        }
        protected override bool WB(string I, string Z, string AB, NJL BB)
        {
            return true;
        }
    }
}
