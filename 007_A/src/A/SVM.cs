/*
 * Native interface in vtable order with no PreserveSig, so all three methods throw on a failing
 * HRESULT. Z returns a QVM for a BStr string, and AB hands one back.
 */
namespace A {
using System;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
[
ComImport,
Guid
(
"D3960407-BB2E-4359-B305-EC3F789C0CCB"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface SVM
{


void I
(
string
I ,

string
Z
)
;


void Z
(
string
I ,

out
QVM
Z
)
;


void AB
(
QVM
I
)
;
}
}
