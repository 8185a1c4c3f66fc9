using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactList : IEnumerable<IContact>
    {
        IContact Add();
        IContact Add(string givenName, string middleName, string familyName);
        IContact this[int index] { get; }
        void RemoveAt(int index);
        IContact Find(int id);
        IContact FindByNumber(string number);
        int Count { get; }
    }
}
