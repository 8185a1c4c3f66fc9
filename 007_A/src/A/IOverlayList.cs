/*
 * Binds a native list interface whose I, Z, AB and CB each return an IOverlayItem, built from an
 * IDecodedStream, a BStr string with an IEngineFileProvider, an IDibBitmap or an int. Those four
 * throw on a failing HRESULT.
 */
namespace A {
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
[
ComImport,
Guid
(
"A32480A3-582E-4785-AA98-B46B2C317252"
) ,
InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface IOverlayList
{


 [
return: MarshalAs
(UnmanagedType.Interface)
]
IOverlayItem
I
(
[MarshalAs
(UnmanagedType.Interface)]
IDecodedStream
I
) ;


 [
return: MarshalAs
(UnmanagedType.Interface)
]
IOverlayItem
Z
(
[MarshalAs
(UnmanagedType.BStr)]
string
I ,

IEngineFileProvider
Z
) ;

 [
return: MarshalAs
(UnmanagedType.Interface)
]
IOverlayItem
AB
(
[MarshalAs
(UnmanagedType.Interface)]
IDibBitmap
I
) ;


 /// <summary>
 /// With PreserveSig the int comes back exactly as native code returns it, so the caller must
 /// interpret it.
 /// </summary>
 [MethodImpl
(MethodImplOptions.PreserveSig)
]
int
BB() ;


 [
return: MarshalAs
(UnmanagedType.Interface)
]
IOverlayItem
CB
(
int
I
) ;


 /// <summary>
 /// Also preserves the signature, so a failure shows up only in the returned int and never as an
 /// exception.
 /// </summary>
 [MethodImpl
(MethodImplOptions.PreserveSig)
]
int
DB
(
[MarshalAs
(UnmanagedType.Interface)]
IOverlayItem
I
) ;
}
}
