using System.Runtime.InteropServices;

namespace A
{
    /// <summary>
    /// Vtable slot order follows declaration order, so members must not be reordered.
    /// </summary>
    [CoClass(typeof(KZD))]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6E3F2D79-4E07-48C4-8208-D8C2E5AF4A99")]
    [ComImport]
    public interface TZD
    {
        uint I { get; }

        UZD Z([In] int I);

        void AB([In, MarshalAs(UnmanagedType.Interface)] UZD I);

        void BB();

        void CB([In] uint I);
    }
}
