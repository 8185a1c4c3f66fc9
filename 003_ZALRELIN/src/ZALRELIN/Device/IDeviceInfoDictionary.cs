using System.Collections;

namespace ZALRELIN.Device
{
    public interface IDeviceInfoDictionary
    {
        ICollection Keys { get; }
        ICollection Values { get; }
        bool ContainsKey(string key);
        bool ContainsValue(object value);
        object this[string key] { get; }
        bool TryGetValue(string key, out object value);
    }
}
