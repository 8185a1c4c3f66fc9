/*
 * Maps a browsermark XML element for XmlSerializer, each public field becoming a same-named child
 * element.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    [System.Xml.Serialization.XmlRoot("browsermark")]
    public class BrowsermarkPacket
    {
        public int id;
        public string name;
        public string location;
        public int visitnumber;
        public double lastvisit;
        public double creation;
    }
}
