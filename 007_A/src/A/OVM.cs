/*
 * Binds a native query interface in vtable order, so inserting or moving a member shifts every
 * later slot. Most members use PreserveSig and return int, double, bool, uint or TrimSpan values
 * exactly as native code produces them, so failures show only in those values. GB, IB and KB lack
 * PreserveSig: they return BStr strings and throw a COMException on a failing HRESULT.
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
"507C3A45-7086-4888-8D34-5757F43E8199"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface OVM
{


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
I() ;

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
AB
(
int
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
double
BB
(
int
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
double
CB
(
int
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
double
DB
(
int
I ,

int
Z
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
double
EB
(
int
I ,

int
Z
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
FB
(
int
I
) ;

 
/// <summary>
/// Without PreserveSig, a failing HRESULT here throws instead of returning null or an empty string.
/// </summary>
string
GB
(
int
I ,

int
Z
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
HB
(
int
I
) ;

 
string
IB
(
int
I ,

int
Z
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
JB
(
int
I ,

int
Z
) ;

 
string
KB
(
int
I ,

int
Z
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
LB
(
int
I ,

int
Z
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
MB
(
int
I ,

int
Z
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
NB
(
int
I ,

int
Z
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
OB
(
int
I ,

int
Z
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
PB
(
int
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
QB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
uint
RB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
SB() ;

 /// <summary>
 /// Returns the TrimSpan struct by value through the return slot rather than through an out
 /// pointer.
 /// </summary>
 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
TrimSpan
TB
(
int
I
) ;
}
}
