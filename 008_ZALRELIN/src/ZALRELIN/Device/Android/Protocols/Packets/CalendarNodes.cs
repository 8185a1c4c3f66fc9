namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// What a saved sub-item asks the device to do with it; no state element means update.
    /// </summary>
    public enum DataUpdateState
    {
        Add = 1,
        Remove = 2
    }

    public class CalendarReminderNode
    {
        [XmlAttribute]
        public int id;

        public long minutes;

        [DefaultValue((DataUpdateState)0)]
        public DataUpdateState state;
    }

    public class CalendarAttendeeNode
    {
        [XmlAttribute]
        public int id;

        public string name;

        public string email;

        [DefaultValue((DataUpdateState)0)]
        public DataUpdateState state;
    }

    public class CalendarAlertTimeNode
    {
        public long alarmtime;
    }
}
