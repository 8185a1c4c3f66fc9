/*
 * Static helpers that join backslash-separated paths and match phone numbers by a trailing
 * eleven-digit part that starts with 1. The regex is built once and shared by every call.
 */
using System;
using System.Text.RegularExpressions;

namespace ZALRELIN.Device.Symbian
{
    class Utilities
    {
        private static readonly Regex MOBILE_REGEX = new Regex("^.*(1\\d{10})$");
        public static string PathCombile(string path, string path2)
        {
            if (!String.IsNullOrEmpty(path))
            {
                if (!String.IsNullOrEmpty(path2))
                {
                    // A backslash is added only when neither side supplies one: "C:\Data" and
                    // "a.txt" give "C:\Data\a.txt". If either side is empty, the other side is
                    // returned unchanged.
                    if (path[path.Length - 1] != '\\' && path2[0] != '\\')
                        return path + "\\" + path2;
                    else
                        return path + path2;
                }
                else
                    return path;
            }
            else
                return path2;
        }

        public static bool MobileNumberEquals(string num1, string num2)
        {
            if (num1 == num2)
                return true;
            else
            {
                // The greedy .* leaves the last eleven characters in the group, so "0013812345678"
                // and "13812345678" both reduce to "13812345678" and compare equal. If num2 does
                // not match, it is compared as given.
                Match match1 = MOBILE_REGEX.Match(num1);
                if (match1 != null && match1.Success)
                {
                    num1 = match1.Groups[1].Value;
                    Match match2 = MOBILE_REGEX.Match(num2);
                    if (match2 != null && match2.Success)
                        num2 = match2.Groups[1].Value;
                    if (num1 == num2)
                        return true;
                }
            }

            return false;
        }
    }
}
