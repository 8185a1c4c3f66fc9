/*
 * Declares an IUnknown-based COM collection of PROPERTYKEY values; members bind to vtable slots in
 * declaration order, so that order must not change.
 */
using System.Runtime.InteropServices;

namespace A
{
    [CoClass(typeof(PortableDeviceKeyCollection))]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DADA2357-E0AD-492E-98DB-DD61C53BA353")]
    [ComImport]
    public interface IPortableDeviceKeyCollection
    {
        uint Count { get; }

        PROPERTYKEY GetAt([In] int index);

        void Add([In] ref PROPERTYKEY key);

        void Clear();

        void RemoveAt([In] uint index);
    }
}
