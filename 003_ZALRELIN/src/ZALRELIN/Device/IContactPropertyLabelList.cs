using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactPropertyLabelList : IEnumerable<IContactPropertyLabel>
    {
        int Count { get; }
        IContactPropertyLabel this[int index] { get; }
        IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind);
        IContactPropertyLabel[] GetLabels(PropertyLabelType type);
        IContactPropertyLabel Find(int id, PropertyLabelType type);
        IContactPropertyLabel Find(string idName, PropertyLabelType type);
    }
}
