/*
 * Offers an empty constructor, a LoadMedia that does nothing and a GetInstance that returns null.
 */
using ZALRELIN.Common;
using ZALRELIN.Device;

namespace ZALRELIN.Device.IOS
{
    class MediaCase
    {
        public MediaCase()
        { }

        public void LoadMedia()
        { }

        public IMedia GetInstance()
        {
            return null;
        }
    }
}
