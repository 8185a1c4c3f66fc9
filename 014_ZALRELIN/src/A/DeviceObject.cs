/*
 * An empty internal class that declares no members or base type.
 */
using ZALRELIN.Device;

namespace A
{
    internal class DeviceObject
 {
 }
}
