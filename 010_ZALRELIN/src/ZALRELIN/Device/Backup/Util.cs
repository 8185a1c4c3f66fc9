/*
 * Provides small helpers for the backup data. The two time helpers convert between local time and
 * UTC but pass DateTime.MinValue through unchanged as an "unset" marker. GetStoreMedium maps a
 * path to a storage medium by checking it against the root paths of the device's storage entries.
 */
using System;

namespace ZALRELIN.Device.Backup
{
    internal static class Util
    {
        public static DateTime LocalToUtc(DateTime value)
        {
            // DateTime.MinValue is returned untouched so that an unset time stays recognizable
            // after conversion, whatever the local time zone offset.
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

        public static StoreMedium GetStoreMedium(IStorageSpaceInfos storageInfos, string path)
        {
            // A null or empty path gives Unknown without reading storageInfos.
            if (!string.IsNullOrEmpty(path))
            {
                // The checks run in order Card, ExternalCard, Memory, and the first matching
                // prefix wins. The match is a case-sensitive, culture-sensitive StartsWith, and an
                // empty root path matches every path. For example, with root "Card", the path
                // "Card/DCIM/a.mp4" gives StoreMedium.Card.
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
                    return StoreMedium.Phone;
                }

                return StoreMedium.Unknown;
            }
            else
            {
                return StoreMedium.Unknown;
            }
        }

    }
}
