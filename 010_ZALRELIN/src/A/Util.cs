/*
 * Helpers for converting times between local and UTC, and for mapping a path to a storage type by
 * matching it against storage names.
 */
namespace A
{
    using System;
    
    /// <summary>日期格式化</summary>
    internal static class Util
    {
        /// <summary>转化为UTC时间</summary>
        public static System.DateTime I(System.DateTime I)
        {
            // Converts only when NKB.I on the value and DateTime.MinValue returns true; otherwise
            // the value is returned unchanged. Z below follows the same rule.
            if (NKB.I(I, System.DateTime.MinValue)) {
                return I.ToUniversalTime();
            } else {
                return I;
            }
        }
        
        /// <summary>转化为本地时间</summary>
        public static System.DateTime Z(System.DateTime I)
        {
            if (NKB.I(I, System.DateTime.MinValue)) {
                return I.ToLocalTime();
            } else {
                return I;
            }
        }
        
        /// <summary>
        /// Prefix test in a fixed order: the UQ name yields EMMC, then the VQ name yields SD, then
        /// the DD name yields Internal. The first match wins, and a null, empty or unmatched path
        /// gives None. StartsWith here uses the current culture's comparison.
        /// </summary>
        public static PXH I(VEI I, System.String Z)
        {
            if ((!(System.String.IsNullOrEmpty(Z)))) {
                if (Z.StartsWith(I.UQ.CB)) {
                    return PXH.EMMC;
                } else {
                    if (Z.StartsWith(I.VQ.CB)) {
                        return PXH.SD;
                    } else {
                        if (Z.StartsWith(I.DD.CB)) {
                            return PXH.Internal;
                        } else {
                            return PXH.None;
                        }
                    }
                }
            } else {
                return PXH.None;
            }
        }
    }
}
