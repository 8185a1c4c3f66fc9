using System.Globalization;

namespace System
{
    /// <summary>
    /// String helpers the device code calls, most of them as extensions.
    /// </summary>
    public static class StringUtils
    {
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// The text in lower case; null gives an empty string.
        /// </summary>
        public static string SafeToLower(this string value)
        {
            return value == null ? string.Empty : value.ToLower();
        }

        /// <summary>
        /// True when both arrays hold the same strings, in any order; two nulls are equal.
        /// </summary>
        public static bool StringArrayEquals(this string[] values, string[] others)
        {
            if (values == null || others == null)
                return values == others;
            if (values.Length != others.Length)
                return false;
            string[] a = (string[])values.Clone();
            string[] b = (string[])others.Clone();
            Array.Sort(a, StringComparer.Ordinal);
            Array.Sort(b, StringComparer.Ordinal);
            for (int i = 0; i < a.Length; i++)
            {
                if (!string.Equals(a[i], b[i], StringComparison.Ordinal))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when the text holds a Chinese, Japanese or Korean character.
        /// </summary>
        public static bool ContainsCJK(this string value)
        {
            if (value == null)
                return false;
            foreach (char c in value)
            {
                if ((c >= '\u4E00' && c <= '\u9FFF') || (c >= '\u3400' && c <= '\u4DBF') || (c >= '\uF900' && c <= '\uFAFF')
                    || (c >= '\u3040' && c <= '\u30FF') || (c >= '\uAC00' && c <= '\uD7AF') || (c >= '\u1100' && c <= '\u11FF') || (c >= '\u3130' && c <= '\u318F'))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the user's culture is Chinese, Japanese or Korean.
        /// </summary>
        public static bool IsCJKCulture()
        {
            string language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            return language == "zh" || language == "ja" || language == "ko";
        }
    }
}
