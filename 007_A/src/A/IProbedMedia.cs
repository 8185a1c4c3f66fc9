/*
 * Read-only accessors over a native media object, bound by vtable order. GetFileName,
 * GetDescription and GetPrograms lack PreserveSig, so they throw on a failing HRESULT. Their
 * strings use default COM marshaling, which is BStr. The other methods return their values
 * directly.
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
"10CA4A98-A525-42a5-9282-DD64406261B2"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface IProbedMedia
{


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
uint
GetFourCC() ;


 
/// <summary>
/// No MarshalAs here, so the result is marshaled as a BStr and the marshaler frees the native copy.
/// </summary>
string
GetFileName() ;


 
string
GetDescription() ;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
double
GetLength() ;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
GetBitrate() ;


 [
return: MarshalAs
(UnmanagedType.Interface)]
IDemuxPrograms
GetPrograms() ;


 /// <summary>
 /// With no MarshalAs, the bool uses the default COM interface marshaling.
 /// </summary>
 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
EB() ;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
uint
FB() ;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
uint
GB() ;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
TrimSpan
HB
(
int
I
) ;
}
}
