namespace A {
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
/// <summary>
/// Setters throw on failure while getters return the value directly.
/// </summary>
[
ComImport,
Guid
(
"62732992-E9FE-4845-BA79-AFB439717D87"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface SXM
{
void I
(
float
I
)
;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
float
Z() ;


void AB
(
float
I
)
;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
float
BB() ;
}
}
