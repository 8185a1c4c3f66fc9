/*
 * Binds a native interface in vtable order where every member uses PreserveSig, so no call
 * converts an HRESULT into an exception. Callers must check the returned bool or string
 * themselves. Most members pair a string getter, returned as LPWStr, with a bool setter that takes
 * a string under default BStr marshaling. PB and QB set and get an RVM, and UB and VB move a
 * pointer, an int length and an RVM together.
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
"497267C5-D0BF-479f-9C2F-037C46A2BACA"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface QVM
{


 /// <summary>
 /// Void with PreserveSig means whatever native code returns is discarded.
 /// </summary>
 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
void I() ;


 /// <summary>
 /// For an LPWStr return, the marshaler copies the text and releases the native buffer with
 /// CoTaskMemFree, so native code must allocate it with CoTaskMemAlloc.
 /// </summary>
 [MethodImpl
(MethodImplOptions.PreserveSig)]


[return: MarshalAs
(UnmanagedType.LPWStr)
]
string
Z() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
AB
(
string
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)]
[return: MarshalAs
(UnmanagedType.LPWStr)
]
string
BB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
CB
(
string
I
) ;


 /// <summary>
 /// The raw IntPtr is passed through unchanged. The marshaler does not copy or free what it points
 /// to.
 /// </summary>
 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
IntPtr
DB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
EB
(
string
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)]
[return: MarshalAs
(UnmanagedType.LPWStr)
]
string
FB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
GB
(
string
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)]
[return: MarshalAs
(UnmanagedType.LPWStr)
]
string
HB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
IB
(
string
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)]
[return: MarshalAs
(UnmanagedType.LPWStr)
]
string
JB() ;


 [MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
KB
(
string
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)]
[return: MarshalAs
(UnmanagedType.LPWStr)
]
string
LB() ;


 [MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
MB
(
string
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)]
[return: MarshalAs
(UnmanagedType.LPWStr)
]
string
NB() ;


 [MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
OB
(
string
I
) ;


 [MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
PB
(
RVM
I
) ;


 [MethodImpl
(MethodImplOptions.PreserveSig)
]
RVM
QB() ;


 [MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
RB
(
string
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)]
[return: MarshalAs
(UnmanagedType.LPWStr)
]
string
SB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
TB
(
string
I
) ;

 /// <summary>
 /// Fills a pointer, an int and an RVM in one call. The bool result is the only sign of failure.
 /// </summary>
 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
UB
(
out
IntPtr
I ,

out
int
Z ,

out
RVM
AB
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
VB
(
IntPtr
I ,

int
Z ,

RVM
AB
) ;
 /// <summary>
 /// Like I, any native return value is dropped.
 /// </summary>
 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
void WB() ;
}
}
