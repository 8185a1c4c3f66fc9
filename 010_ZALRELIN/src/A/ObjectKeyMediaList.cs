/*
 * Adds a lookup by path. OD(string) returns the first item whose LB equals path, ignoring case
 * under the current culture, or null. The lookup by object id is inherited.
 */
namespace A {
    internal class ObjectKeyMediaList<I, Z> : ObjectKeyDataItemList<I, Z> where I : class, IDeviceItem, Z where Z : class, IObjectIdentifiable, IMediaCache {
        public ObjectKeyMediaList() {
        }

        public Z OD(string path) {
            foreach (Z entry in this) {
                Z item = entry;
                string itemPath = item.LB;
                bool matches = string.Equals(itemPath, path, System.StringComparison.CurrentCultureIgnoreCase);
                if (matches) {
                    return item;
                }
            }

            return null;
        }
    }
}
