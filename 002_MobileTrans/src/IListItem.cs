/*
 * Lets list entries expose their device through one read-only property.
 */
using ZALRELIN.Device;

namespace MobileTrans
{
    interface IListItem
    {
        IMobileDevice Device { get; }
    }
}
