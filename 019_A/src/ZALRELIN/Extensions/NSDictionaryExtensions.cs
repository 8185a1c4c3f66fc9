using ZALRELIN.Serialization;

namespace ZALRELIN.Extensions
{
    public static class NSDictionaryExtensions
    {
        /// <summary>
        /// The text under key, or defaultValue when the key is missing or holds no text.
        /// </summary>
        public static string TryGetString(this NSDictionary dictionary, string key, string defaultValue)
        {
            return dictionary.TryGetValue(key, defaultValue);
        }
    }
}
