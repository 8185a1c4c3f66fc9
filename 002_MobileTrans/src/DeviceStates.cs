/*
 * Holds two small enums whose zero values, NoConnect and Source, are their defaults.
 */
namespace MobileTrans
{
    public enum DeviceStates
    {
        NoConnect = 0,
        Connected,
    }

    public enum DeviceTypes
    {
        Source = 0,
        Destination,
    }
}
