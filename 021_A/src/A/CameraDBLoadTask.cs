/*
 * Copies the device's photo database and two companion files into a local directory so CameraDB
 * can open them from disk. I(state) works out the local paths and skips the copy when a local
 * database exists and no forced copy was asked for. Otherwise it copies while holding the lock
 * object device.I returns for the Camera key, and only when device.Z is true. The order is fixed:
 * database, then the first companion, then the second. Database wraps the resulting path in a new
 * CameraDB for the device's version.
 */
using System;
using System.IO;
using ZALRELIN.Device.IOS.Protocols;
using Path = System.IO.Path;
namespace A
{
    internal class CameraDBLoadTask : ITK
    {
        private const string PhotoDataDirectory = "/PhotoData/";
        private const string DatabaseFileName = "Photos.sqlite";
        private const string WalFileName = "Photos.sqlite-wal";
        private const string ShmFileName = "Photos.sqlite-shm";
        private const string DatabaseDevicePath = "/PhotoData/Photos.sqlite";
        private const string WalDevicePath = "/PhotoData/Photos.sqlite-wal";
        private const string ShmDevicePath = "/PhotoData/Photos.sqlite-shm";
        private XYE device;
        private string databasePath;
        private bool forceCopy;
        public CameraDBLoadTask(XYE device, bool forceCopy, ZALRELIN.Device.SyncCompletedHandler callback, object state)
            : base(callback, state)
        {
            this.device = device;
            this.forceCopy = forceCopy;
        }
        protected override bool I(object state)
        {
            string photoDataDirectory = ZOK.I(GMK.Z.Z.BB, device.I, XDF.I(23769));
            databasePath = ZOK.I(photoDataDirectory, XDF.I(23780));
            string walPath = Path.Combine(photoDataDirectory, XDF.I(23807));
            string shmPath = Path.Combine(photoDataDirectory, XDF.I(23842));
            // Without forceCopy, any existing local copy is reused and the device is not touched.
            bool exists = File.Exists(databasePath);
            if (!forceCopy)
            {
                if (exists)
                {
                    return true;
                }
            }
            VPK.I(XDF.I(23877), UPK.INFO);
            base.VF = 3;
            AFCFileService connection = device.I;
            lock (device.I(AMDeviceResKey.Camera))
            {
                if (device.Z)
                {
                    if (base.UE(connection.EB(XDF.I(23924), databasePath, null, JFF.I)))
                    {
                        base.ZF();
                        // Old local companions are deleted before copying so they are never paired
                        // with the new database; File.Delete does not throw when the file is
                        // absent.
                        File.Delete(walPath);
                        File.Delete(shmPath);
                        if (!base.RB)
                        {
                            // When connection.FB returns false for this file, the copy is skipped
                            // and the chain goes on; otherwise the copy must succeed for the next
                            // step to run.
                            if (!connection.FB(XDF.I(23973)) || base.UE(connection.EB(XDF.I(23973), walPath, null, JFF.I)))
                            {
                                base.ZF();
                                if (!base.RB)
                                {
                                    if (!connection.FB(XDF.I(24030)) || base.UE(connection.EB(XDF.I(24030), shmPath, null, JFF.I)))
                                    {
                                        base.ZF();
                                        VPK.I(XDF.I(24087), UPK.INFO);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when any step fails or stops early. The result is whether a local database
            // file now exists, so a file from an earlier copy can still give true after a failed
            // forced copy.
            exists = File.Exists(databasePath);
            if (!exists)
            {
                if (!base.RB)
                {
                    if (((QBF)connection).EB)
                    {
                        ((KTK)this).CB = XDF.I(24130);
                    }
                }
            }
            return exists;
        }
        /// <summary>
        /// Assigned only inside I(state), so it is null until the task has run.
        /// </summary>
        public string DatabasePath
        {
            get
            {
                return databasePath;
            }
        }
        public CameraDB Database
        {
            get
            {
                Version version = device.I.I;
                int major = version.Major;
                // Major versions below 5 are rejected. Each call returns a new CameraDB, which the
                // caller must dispose.
                if (major >= 5)
                {
                    return new CameraDB(version, databasePath);
                }
                throw new NotSupportedException(string.Format(XDF.I(24169), major));
            }
        }
    }
}
