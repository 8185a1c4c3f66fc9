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

        /// <summary>
        /// The range of width <paramref name="regionSize"/> that holds the value, as the usage data
        /// counts it: with 10, 0 to 9 give "0-9" and 37 gives "30-39".
        /// </summary>
        public static string FormatNumbersRegion(long value, int regionSize)
        {
            long start = value / regionSize * regionSize;
            return string.Format("{0}-{1}", start, start + regionSize - 1);
        }

        /// <summary>
        /// A device text (model, system version) as the usage data keeps it: without the spaces
        /// around it, and empty when the device gave none.
        /// </summary>
        public static string ProcessCBSData(string data)
        {
            return data == null ? string.Empty : data.Trim();
        }
    }
}
