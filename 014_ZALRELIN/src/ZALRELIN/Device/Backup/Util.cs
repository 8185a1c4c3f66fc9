/*
 * Shared helpers for the backup code: one native call that reports the backup folder, a pair of
 * local/UTC time conversions that leave DateTime.MinValue untouched, and a lookup that tells which
 * storage medium a path lies on by comparing its start with each medium's root path.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Backup
{
    static class Util
    {
        /// <summary>
        /// The folder where the BlackBerry desktop software keeps its backups, asked of the
        /// program's native helper library.
        /// </summary>
        [DllImport("iMobileDevice.dylib", ExactSpelling = true)]
        public static extern int GetBerryBackupPath([MarshalAs(UnmanagedType.BStr)] out string outPath);

        /// <summary>
        /// DateTime.MinValue passes through both conversions unchanged, so an unset time stays
        /// equal to MinValue after a round trip; CallItem stores times through LocalToUtc and reads
        /// them back through UtcToLocal.
        /// </summary>
        public static DateTime LocalToUtc(DateTime value)
        {
            if (value != DateTime.MinValue)
            {
                return value.ToUniversalTime();
            }
            return value;
        }
        public static DateTime UtcToLocal(DateTime value)
        {
            if (value != DateTime.MinValue)
            {
                return value.ToLocalTime();
            }
            return value;
        }

        /// <summary>
        /// Roots are tried in the order Card, ExternalCard, Memory, and the first prefix match
        /// wins: with Card root "/a" and ExternalCard root "/a/b", the path "/a/b/c" gives Card. A
        /// null or empty path, or one under none of the roots, gives Unknown.
        /// </summary>
        public static StoreMedium GetStoreMedium(IStorageSpaceInfos storageInfos, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (path.StartsWith(storageInfos.Card.RootPath))
                {
                    return StoreMedium.Card;
                }
                if (path.StartsWith(storageInfos.ExternalCard.RootPath))
                {
                    return StoreMedium.ExternalCard;
                }
                if (path.StartsWith(storageInfos.Memory.RootPath))
                {
                    return StoreMedium.Memory;
                }
                return StoreMedium.Unknown;
            }
            return StoreMedium.Unknown;
        }
    }
}
