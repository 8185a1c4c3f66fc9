/*
 * Native interface in vtable order. I, AB and BB throw on a failing HRESULT, while Z returns its
 * int directly. AB takes one int and fills two.
 */
namespace A {
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
[
ComImport,
Guid
(
"C2B0EAA2-6E7A-45df-A06B-B096146EFB56"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface RXM
{
void I
(
int
I
)
;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
Z() ;


void AB
(
out
int
I ,

out
int
Z ,

int
AB
)
;


void BB
(
int
I
)
;
}
}
