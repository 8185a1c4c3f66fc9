namespace ZALRELIN.Device.IOS.Protocols
{
    public delegate void AMDeviceListChangeEventHandler(AMDeviceListChangeEventArgs e);
}
