/*
 * Declares an empty internal type with only a parameterless constructor.
 */
namespace ZALRELIN.Device.BlackBerry
{
    internal class DataBlock
    {
        public DataBlock()
        {
        }
    }
}
