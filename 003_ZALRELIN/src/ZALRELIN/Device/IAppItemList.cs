using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// The apps of a device; Add makes the entry a package is then put into.
    /// </summary>
    public interface IAppItemList : IEnumerable<IDeviceAppItem>, IMobileSync
    {
        int Count { get; }
        IDeviceAppItem this[int index] { get; }
        IDeviceAppItem Add(string fileName);
        bool Remove(IDeviceAppItem value);
        void RemoveAt(int index);
        void Clear();
    }
}
