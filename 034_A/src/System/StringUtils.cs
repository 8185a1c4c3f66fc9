namespace System
{
    internal static class StringUtils
    {
        /// <summary>
        /// The text as a zero-terminated wide-character array, as the engine's fixed text fields
        /// take it; null gives the terminator alone.
        /// </summary>
        public static void ToWCharArray(string value, out char[] chars)
        {
            value = value ?? string.Empty;
            chars = new char[value.Length + 1];
            value.CopyTo(0, chars, 0, value.Length);
        }
    }
}
