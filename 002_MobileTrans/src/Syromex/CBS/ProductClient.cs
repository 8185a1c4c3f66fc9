/*
 * Holds one shared helper for data collection and forwards three kinds of collection calls to it.
 * InitializeWithHelper retains the helper and marks the client ready, and Unitialize releases it
 * and clears that state. Each forwarding call is silently dropped unless the flag is set and the
 * helper is non-null.
 */
using WSHPHelper = A.HelperService;

namespace Syromex.CBS
{
    public class ProductClient
    {
        ProductClient()
        {
        }
        private static WSHPHelper cbsHelper;
        private static bool hasInitialized = false;
        /// <summary>
        /// 对象初始化
        /// </summary>
        public static void InitializeWithHelper(WSHPHelper helper) 
		{
            if (helper != null)
            {
                // Keeps the retained reference that Unitialize later releases; a null helper
                // leaves any earlier state untouched.
                cbsHelper = (WSHPHelper)helper.Retain();
                hasInitialized = true;
            }
		}
        public static void Unitialize()
        {
            if (hasInitialized)
            {
                cbsHelper.Release();
                cbsHelper = null;
            }
            hasInitialized = false;
        }

        private static bool IsHelpValid()
        {
            return hasInitialized && cbsHelper != null;
        }

        public static void AutoCreatedIncreaseDataCollect(string target, string key)
        {
            if (IsHelpValid())
                cbsHelper.AutoCreatedIncreaseDataCollect(target, key);
        }

        public static void CustomStringDataCollect(string target, string key)
        {
            if (IsHelpValid())
                cbsHelper.CustomStringDataCollect(target, key);
        }

        public static void CommIncreaseDataCollect(string target, string key)
        {
            if (IsHelpValid())
                cbsHelper.CommIncreaseDataCollect(target, key);
        }
    }
}
