/*
 * Converts DateTime values between local time and UTC, leaving DateTime.MinValue alone, and maps a
 * file path to the storage medium whose root it starts with.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone;

namespace ZALRELIN.Device.Backup
{
    static class Util
    {
        /// <summary>
        /// MinValue comes back unchanged, so the zone offset never shifts it; every other value
        /// goes through ToUniversalTime.
        /// </summary>
        public static DateTime LocalToUtc(this DateTime value)
        {
            if (value != DateTime.MinValue)
                return value.ToUniversalTime();
            else
                return value;
        }

        public static DateTime UtcToLocal(this DateTime value)
        {
            if (value != DateTime.MinValue)
                return value.ToLocalTime();
            else
                return value;
        }

        public static StoreMedium GetStoreMedium(IStorageSpaceInfos storageInfos, string path)
        {
            if (!String.IsNullOrEmpty(path))
            {
                // Roots are tested in the order Card, ExternalCard, Memory, so when one root is a
                // prefix of another the earlier match wins.
                if (path.StartsWith(storageInfos.Card.RootPath))
                    return StoreMedium.Flash;
                if (path.StartsWith(storageInfos.ExternalCard.RootPath))
                    return StoreMedium.SD;
                if (path.StartsWith(storageInfos.Memory.RootPath))
                    return StoreMedium.Memory;
                return StoreMedium.Unknown;
            }
            return StoreMedium.Unknown;
        }
    }
}
