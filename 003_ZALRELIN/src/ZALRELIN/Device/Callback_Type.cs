/*
 * Callback codes with explicit gaps; unnumbered members continue from 25, so AutoOperationBegin is
 * 26, AutoOperationEnd 27 and WaitForDeviceAuth 28.
 */
namespace ZALRELIN.Device
{
    public enum Callback_Type
    {
        Callback_RestartPhoneBegin = 6,
        Callback_RestartPhoneEnd = 7,

        Callback_AdbDisconnected = 24,
        Callback_AdbReconnected = 25,

        // 当执行自动操作时触发.
        Callback_AutoOperationBegin,
        Callback_AutoOperationEnd,

        // 当手机需要认证时触发.
        Callback_WaitForDeviceAuth,
    }
}
