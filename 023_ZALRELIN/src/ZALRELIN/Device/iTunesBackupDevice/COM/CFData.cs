/*
 * Wraps a Core Foundation data reference held in the inherited typeRef, reads its length through
 * CFLibrary, and converts implicitly to and from a raw IntPtr so it can go straight into native
 * calls.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice.COM
{
    public class CFData : CFType
    {
        public CFData()
        {
        }

        public CFData(IntPtr Data)
            : base(Data)
        {
        }

        public int Length()
        {
            return CFLibrary.CFDataGetLength(typeRef);
        }

        public bool isData()
        {
            return CFLibrary.CFGetTypeID(typeRef) == 19;
        }

        public static implicit operator CFData(IntPtr value)
        {
            return new CFData(value);
        }

        public static implicit operator IntPtr(CFData value)
        {
            return value.typeRef;
        }
    }
}
