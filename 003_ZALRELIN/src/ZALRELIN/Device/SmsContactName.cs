namespace ZALRELIN.Device
{
    /// <summary>
    /// A contact taking part in a message thread: its id, the name shown and the number used.
    /// </summary>
    public class SmsContactName
    {
        public int ContactId { get; set; }

        public string ContactName { get; set; }

        public string Number { get; set; }
    }
}
