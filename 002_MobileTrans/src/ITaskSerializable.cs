/*
 * Lets a task read itself from, and write itself to, an XML element.
 */
using System.Xml;

namespace MobileTrans
{
    public interface ITaskSerializable
    {
        bool Load(XmlElement node);

        bool Save(XmlElement node);
    }
}
