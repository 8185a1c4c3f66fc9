using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IDeviceInfoDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        ICollection Keys { get; }
        ICollection Values { get; }
        bool ContainsKey(string key);
        bool ContainsValue(object value);
        object this[string key] { get; }
        bool TryGetValue(string key, out object value);
    }
}
