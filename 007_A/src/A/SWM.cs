namespace A {
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
/// <summary>
/// The size pair goes in with a mode and comes back through out parameters.
/// </summary>
[
ComImport,
Guid
(
"80FC170F-9CC7-458A-9789-722EB3347F81"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface SWM
{


void I
(
int
I ,

int
Z ,

PBN
AB
)
;


void Z
(
out
int
I ,

out
int
Z
)
;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
AB() ;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
BB() ;

}
}
