namespace A {
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
/// <summary>
/// Each PreserveSig setter returns the native result code, which the caller must check.
/// </summary>
[
ComImport,
Guid
(
"7060C309-9996-49ff-B5E3-74093A6ABB98"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface IOverlayItem
{
 [MethodImpl
(MethodImplOptions.PreserveSig)]
int
I
(
RECTF
I
) ;

 [MethodImpl
(MethodImplOptions.PreserveSig)]
RECTF
Z() ;


 [MethodImpl
(MethodImplOptions.PreserveSig)]
int
AB
(
int
I
) ;

 [MethodImpl
(MethodImplOptions.PreserveSig)]
int
BB() ;


 /// <summary>
 /// 64-bit value; passing a narrower type would misalign the native call.
 /// </summary>
 [MethodImpl
(MethodImplOptions.PreserveSig)]
int
CB
(
long
I
) ;

 [MethodImpl
(MethodImplOptions.PreserveSig)]
long
DB() ;


 [MethodImpl
(MethodImplOptions.PreserveSig)]
int
EB
(
long
I
) ;

 [MethodImpl
(MethodImplOptions.PreserveSig)]
long
FB() ;

/// <summary>
/// Not PreserveSig, so failures surface as exceptions.
/// </summary>
void GB
(
double
I
)
;

double
HB() ;
}
}
