namespace ZALRELIN.Device
{
    /// <summary>
    /// The connection status of a USB device node, as the hub reports it (same values as DeviceHelper.USB_CONNECTION_STATUS).
    /// </summary>
    public enum USBConnectionStatus
    {
        NoDeviceConnected,
        DeviceConnected,
        DeviceFailedEnumeration,
        DeviceGeneralFailure,
        DeviceCausedOvercurrent,
        DeviceNotEnoughPower,
        DeviceNotEnoughBandwidth,
        DeviceHubNestedTooDeeply,
        DeviceInLegacyHub,
        DeviceEnumerating,
        DeviceReset
    }
}
