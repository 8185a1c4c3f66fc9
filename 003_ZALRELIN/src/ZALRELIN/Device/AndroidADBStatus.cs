/*
 * Tri-state ADB setting for an Android device, with Unknown as the zero default.
 */
namespace ZALRELIN.Device
{
    public enum AndroidADBStatus
    { 
        Unknown,
        Enabled,
        Disabled,
    }
}
