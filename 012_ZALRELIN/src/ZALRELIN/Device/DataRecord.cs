/*
 * Base record type whose Clone returns a shallow MemberwiseClone copy.
 */
using System;

namespace ZALRELIN.Device
{
    public class DataRecord : ICloneable
    {
        public DataRecord()
        {
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

    }
}
