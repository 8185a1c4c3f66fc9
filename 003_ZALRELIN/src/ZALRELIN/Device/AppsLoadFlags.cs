/*
 * Two plain choices, List (0) and Boot (1); the enum is not marked as bit flags.
 */
namespace ZALRELIN.Device
{
    public enum AppsLoadFlags
    {
        List,
        Boot,
    }
}
