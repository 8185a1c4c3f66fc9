using System.Collections.Generic;

namespace A
{
    /// <summary>
    /// The values of one contact field under their obfuscated names (the twin of
    /// ZALRELIN.Device.IContactPropertyList): I adds an empty value, OD finds one by id.
    /// </summary>
    public interface RZH<T> : IList<T>
    {
        T I();

        T OD(int id);

        void RejectChanges();
    }
}
