using System;
using ZALRELIN.Serialization;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// The virtual mobile device object structure.
    /// </summary>
    /// <remarks>
    /// The structure holds the mobile device object data.
    /// </remarks>
    public abstract class BaseDeviceObject<T> : DataItem<T>
        where T : class, ICloneable, new()
    {
        /// <summary>
        /// Records must be cloneable classes with a parameterless constructor, as the base data
        /// item requires.
        /// </summary>
        public BaseDeviceObject()
        {
        }

        public BaseDeviceObject(T record)
            : base(record)
        {
        }
    }
}
