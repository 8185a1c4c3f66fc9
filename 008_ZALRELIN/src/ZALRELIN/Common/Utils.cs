namespace ZALRELIN.Common
{
    using System.Text;

    public static class Utils
    {
        /// <summary>
        /// True when the name holds characters that the system's code page cannot carry, so a
        /// command line or an external tool given the name would see another one.
        /// </summary>
        public static bool CheckFileNameHasRisk(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            Encoding encoding = Encoding.Default;
            return encoding.GetString(encoding.GetBytes(name)) != name;
        }
    }
}
