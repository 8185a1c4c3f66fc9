/*
 * Linear searches and removal over a device file list, matching entries by full path or by name
 * with ordinal, case-sensitive comparison.
 */
using System;

namespace ZALRELIN.Device
{
    public static class IDeviceFileInfoListHelper
    {
        public static bool Contains(this IDeviceFileInfoList This, string fullName)
        {
            foreach (var item in This)
            {
                if (string.Equals(item.FullName, fullName))
                    return true;
            }
            return false;
        }
        public static bool ContainsByName(this IDeviceFileInfoList This, string name)
        {
            foreach (var item in This)
            {
                if (string.Equals(item.Name, name))
                    return true;
            }
            return false;
        }


        public static bool RemoveByName(this IDeviceFileInfoList This, string name)
        {
            bool success = false;
            // Walks backwards so that removing index i leaves the indices still to visit
            // unchanged. Every matching entry is removed, and the result tells whether any was.
            for (int i = This.Count - 1; i >= 0; i--)
            {
                var obj = This[i];
                // Each entry must implement IDataItem for the casts below. It is marked deleted
                // before removal and accepted afterwards, which commits the deletion on the item
                // itself.
                if (string.Equals(obj.Name, name))
                {
                    ((IDataItem)obj).Delete();
                    This.RemoveAt(i);
                    ((IDataItem)obj).AcceptChanges();

                    success = true;
                }
            }
            return success;
        }


    }
}
