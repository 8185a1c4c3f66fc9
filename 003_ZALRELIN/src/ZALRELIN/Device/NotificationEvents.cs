using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Raised when the device reports a new text message.
    /// </summary>
    public class SmsNotificationEventArgs : EventArgs
    {
    }

    public delegate void SmsNotificationEventHandler(object sender, SmsNotificationEventArgs e);

    /// <summary>
    /// Raised when the device reports a change of its battery.
    /// </summary>
    public class BatteryNotifyEventArgs : EventArgs
    {
    }

    public delegate void BatteryNotifyEventHandler(object sender, BatteryNotifyEventArgs e);

    public delegate void CallInEventHandler(object sender, EventArgs e);
}
