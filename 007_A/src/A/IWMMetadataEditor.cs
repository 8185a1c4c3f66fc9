namespace A {
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
/// <summary>
/// No ComImport, so this is a managed declaration of the interface layout.
/// </summary>
[
Guid
(
"96406BD9-2B2B-11d3-B36B-00C04F6108FF"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface IWMMetadataEditor
{


 /// <summary>
 /// Passes the text as a wide-character pointer and returns the result code.
 /// </summary>
 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
I
(
[In,
MarshalAs
(UnmanagedType.LPWStr)]
string
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
Z() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
AB() ;

}
}
