/*
 * Plain holder of three settable strings, including a count that is kept as text rather than as a
 * number.
 */
namespace ZALRELIN.Device.BlackBerry
{
    internal class DataDetail
    {
        public DataDetail()
        {
        }

        public string UID { get; set; }
        public string DataCount { get; set; }
        public string Description { get; set; }
    }
}
