using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Compares phone numbers written in different forms ("+1 (555) 010-2345", "5550102345").
    /// Only dialable characters count (digits, '*', '#', '+'); the rest are separators.
    /// </summary>
    public static class PhoneNumberUtils
    {
        /// <summary>
        /// Loose comparison ends once this many trailing digits agree.
        /// </summary>
        private const int MIN_MATCH = 7;

        public static bool compare(string a, string b)
        {
            return compare(a, b, false);
        }

        /// <summary>
        /// Loose: the numbers agree from their ends on at least MIN_MATCH digits, or entirely when
        /// shorter; what is left before may only be a country code or trunk prefix ('+', '0',
        /// digits). Strict: the dialable characters are the same.
        /// </summary>
        public static bool compare(string a, string b, bool useStrict)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            string da = Dialable(a);
            string db = Dialable(b);
            if (da.Length == 0 || db.Length == 0)
            {
                return false;
            }
            if (useStrict)
            {
                return da == db;
            }

            int ia = da.Length - 1;
            int ib = db.Length - 1;
            int matched = 0;
            while (ia >= 0 && ib >= 0 && da[ia] == db[ib])
            {
                ia--;
                ib--;
                matched++;
            }
            if (ia < 0 && ib < 0)
            {
                return true;
            }
            if (matched < MIN_MATCH)
            {
                return false;
            }
            return IsPrefix(da, ia) && IsPrefix(db, ib);
        }

        private static string Dialable(string number)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(number.Length);
            foreach (char c in number)
            {
                if ((c >= '0' && c <= '9') || c == '*' || c == '#' || c == '+')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The first (end + 1) characters are empty, a '+' with up to three digits, or digits that
        /// start with '0' (an international or trunk prefix).
        /// </summary>
        private static bool IsPrefix(string number, int end)
        {
            if (end < 0)
            {
                return true;
            }
            string prefix = number.Substring(0, end + 1);
            if (prefix[0] == '+')
            {
                return prefix.Length <= 4 && IsDigits(prefix.Substring(1));
            }
            return prefix[0] == '0' && IsDigits(prefix);
        }

        private static bool IsDigits(string value)
        {
            foreach (char c in value)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
