namespace ZALRELIN.Common
{
    public static class BitUtils
    {
        /// <summary>
        /// The number of bits set in value.
        /// </summary>
        public static int BitCount3(int value)
        {
            uint v = (uint)value;
            int count = 0;
            while (v != 0)
            {
                v &= v - 1;
                count++;
            }
            return count;
        }
    }
}
