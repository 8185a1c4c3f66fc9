using System.Runtime.InteropServices;

namespace A
{
    /// <summary>
    /// Vtable slot order follows declaration order, so members must not be reordered.
    /// </summary>
    [CoClass(typeof(PortableDeviceValuesCollection))]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6E3F2D79-4E07-48C4-8208-D8C2E5AF4A99")]
    [ComImport]
    public interface IPortableDeviceValuesCollection
    {
        uint Count { get; }

        IPortableDeviceValues GetAt([In] int index);

        void Add([In, MarshalAs(UnmanagedType.Interface)] IPortableDeviceValues values);

        void Clear();

        void RemoveAt([In] uint index);
    }
}
