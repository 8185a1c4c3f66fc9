using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IContactPropertyLabelList : IEnumerable<IContactPropertyLabel>
    {
        int Count { get; }
        IContactPropertyLabel this[int index] { get; }
        IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind);
        IContactPropertyLabel[] GetLabels(PropertyLabelType type);
    }
}
