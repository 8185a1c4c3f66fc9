/*
 * Checks the application logger's PhoneTransferLog flag before acting on a message.
 */
using ZALRELIN.Configuration;

namespace MobileTrans
{

    public static class PhoneTransferTrace
    {
        public static void Log(string message)
        {
            if (ZalrelinConfig.AppConfig.Logger.PhoneTransferLog) {
            }
        }
    }
}
