using System.Collections.Generic;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    partial class Contact
    {
        internal partial class PropertyList<T, TI>
        {
            /// <summary>
            /// A list holding the given items (each an item of this list's kind).
            /// </summary>
            public PropertyList(IEnumerable<TI> collection)
            {
                foreach (TI item in collection)
                {
                    Add((T)item);
                }
            }

            /// <summary>
            /// The item with that id, or null.
            /// </summary>
            public T Find(int id)
            {
                foreach (T item in this)
                {
                    if (item.Id == id)
                    {
                        return item;
                    }
                }
                return null;
            }
        }
    }
}
