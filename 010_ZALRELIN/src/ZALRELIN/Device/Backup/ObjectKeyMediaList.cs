/*
 * Adds lookup by path to the object-keyed list. The scan is linear and compares paths
 * case-insensitively using the current culture, returning the first match or null.
 */
using System;

namespace ZALRELIN.Device.Backup
{
    internal class ObjectKeyMediaList<T, TI> : ObjectKeyDataItemList<T, TI>
        where T : class, IDataItem, TI
        where TI : class, IObjectIdKeyDataItem, IFileMedia
    {
        public ObjectKeyMediaList()
            : base()
        {
        }

        public TI Find(String path)
        {
            foreach (TI item in this)
            {
                if (String.Equals(item.Path, path, StringComparison.CurrentCultureIgnoreCase))
                {
                    return item;
                }
            }

            return null;
        }
    }
}
