/*
 * Reads and writes limit settings stored as Base64 text that wraps UTF-16 big-endian bytes. The
 * device-info getter and setter use the same encoding on
 * ZalrelinConfig.AppConfig.System.limitDeviceInfo, so text saved by one comes back unchanged from
 * the other. The business email is only read, from the separate ZalrelinConfigAppResource
 * configuration. The shown methods read configuration objects and never use the registry path
 * field.
 */
using System;
using System.Text;
using ZALRELIN.Configuration;
using System.Security.Cryptography;

namespace MobileTrans
{
    public class LimitCommonUtil
    {
        private static int defRecoveryTransLimit = 5;

        private static string businessLimitSub = "BusinessTimes";
        private static string personalLimitSub = "PersonalTimes";
        private static string deviceInfos = "DeviceInfos";
        static string sRegistryPath = "\t\t" + "Software\\Syromex\\MobileTrans\\";
        #region resigfiter operation
        public static string GetBusinessEmailFromRegedit()
        {
            string sEmail = string.Empty;
            string endcodeEmail = ZALRELIN.Configuration.ZalrelinConfigAppResource.AppConfigAppResource.System.BusinesslimitDeviceEmail;
            if (endcodeEmail != string.Empty)
            {
                // Example: a stored value of "AEE=" decodes to the bytes 00 41, which big-endian
                // UTF-16 reads as "A". Only the empty string is skipped, so a null or non-Base64
                // value makes Convert.FromBase64String throw.
                sEmail = System.Text.Encoding.BigEndianUnicode.GetString(Convert.FromBase64String(endcodeEmail));
            }
            return sEmail;
        }

        public static string GetDeviceInfosFromRegedit()
        {
            string sDecodeDevicesInfo = string.Empty;
            string sEncodeDevicesInfo = ZALRELIN.Configuration.ZalrelinConfig.AppConfig.System.limitDeviceInfo;
            if (sEncodeDevicesInfo != string.Empty)
            {

                sDecodeDevicesInfo = System.Text.Encoding.BigEndianUnicode
                           .GetString(Convert.FromBase64String(sEncodeDevicesInfo));
            }

            return sDecodeDevicesInfo;
        }

        public static void SetDeviceInfosFromRegedit(string devicesInfo)
        {
            // Inverse of GetDeviceInfosFromRegedit: "A" becomes the bytes 00 41 and is saved as
            // "AEE=".
            ZALRELIN.Configuration.ZalrelinConfig.AppConfig.System.limitDeviceInfo = Convert.ToBase64String(Encoding.BigEndianUnicode.GetBytes(devicesInfo));
        }
        #endregion

        #region trans limit
        public static bool CheckTransValidate()
        {
            bool isValidate = false;

            return isValidate;
        }


        #endregion

    }


}
