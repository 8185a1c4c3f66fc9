/*
 * Maps a browsermark XML element; each public field becomes a same-named child element, and the
 * public parameterless constructor XmlSerializer needs is declared explicitly.
 */
using System.Xml.Serialization;
using System.Reflection;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    [Obfuscation]
    [XmlRoot("browsermark")]
    public class BrowsermarkPacket
    {
        public int id;
        public string name;
        public string location;
        public int visitnumber;
        public double lastvisit;
        public double creation;

        public BrowsermarkPacket()
        { }
    }
}
