/*
 * Native list accessor bound by vtable order. GetCount returns its int directly, while GetStream
 * throws on a failing HRESULT rather than returning null.
 */
namespace A {
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
[
ComImport,
Guid
(
"4291F08A-95C4-45c3-AF5B-1CC55A3F2CF7"
) ,
InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface ISubtitleStreamList
{


 [MethodImpl
(MethodImplOptions.PreserveSig)
]
int
GetCount() ;

 [
return: MarshalAs
(UnmanagedType.Interface)
]
ISubtitleStream
GetStream
(
int
index
) ;
}
}
