using System.Runtime.InteropServices;

namespace A
{
    /// <summary>
    /// The vtable order of these members must match the native interface exactly; reordering breaks
    /// calls.
    /// </summary>
    [CoClass(typeof(JZD))]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DADA2357-E0AD-492E-98DB-DD61C53BA353")]
    [ComImport]
    public interface SZD
    {
        uint I { get; }

        VZD Z([In] int I);

        void AB([In] ref VZD I);

        void BB();

        void CB([In] uint I);
    }
}
