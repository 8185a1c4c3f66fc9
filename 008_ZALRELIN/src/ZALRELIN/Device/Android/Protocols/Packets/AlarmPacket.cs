/*
 * Maps an alarm XML element; XmlSerializer writes each public field as a same-named child element.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    [System.Xml.Serialization.XmlRoot("alarm")]
    public class AlarmPacket
    {
        public int id;
        public long time;
        public bool enable;
        public bool vibrate;
        public string label;
        public AlarmRepeatType repeat;
    }
}
