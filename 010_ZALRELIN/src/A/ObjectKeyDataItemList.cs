/*
 * List that finds an item by id. OD scans in order and returns the first item whose TB equals id
 * under object.Equals, or null when none matches.
 */
namespace A {
    internal class ObjectKeyDataItemList<I, Z> : ZALRELIN.Device.DataItemList<I, Z> where I : class, IDeviceItem, Z where Z : class, IObjectIdentifiable {
        public ObjectKeyDataItemList() {
        }

        public Z OD(object id) {
            foreach (Z item in this) {
                if (object.Equals(item.TB, id)) {
                    return item;
                }
            }

            return null;
        }
    }
}
