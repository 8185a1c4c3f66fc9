/*
 * List whose items carry an object Id. Find scans the items in order, compares each Id with
 * Object.Equals, and returns the first match or null. A null id matches an item whose Id is null.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class ObjectKeyDataItemList<T, TI> : DataItemList<T, TI>
        where T : class, IDataItem, TI
        where TI : class, IObjectIdKeyDataItem
    {
        public ObjectKeyDataItemList()
            : base()
        {
        }

        public TI Find(Object id)
        {
            foreach (TI item in this)
            {
                if (Object.Equals(item.Id, id))
                {
                    return item;
                }
            }
            
            return null;
        }
    }
}
