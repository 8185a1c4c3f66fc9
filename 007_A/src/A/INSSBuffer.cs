/*
 * COM binding for a native buffer interface. Declaration order fixes the vtable slots, and no
 * method uses PreserveSig, so each failing HRESULT arrives as a COMException.
 */
namespace A {
using System.Runtime.InteropServices;
using System.Security;
[
ComImport,
Guid
(
"E1CD3524-03D7-11D2-9EED-006097D2D7CF"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
,

SuppressUnmanagedCodeSecurity
]
public interface INSSBuffer {
 void I(out
int
I) ;

 void Z([System.Runtime.InteropServices.In]
int
I) ;

 void AB(out
int
I) ;

 void BB(out
System.IntPtr
I) ;

 void CB(out
System.IntPtr
I ,

out
int
Z) ;
}
}
