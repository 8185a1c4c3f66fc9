/*
 * Binds a native interface in vtable order. Apart from UB, its members come in adjacent pairs
 * where the first takes values and the second returns the same types, such as I(int, int) with
 * Z(out int, out int) or GB(uint) with HB(). Every member but DB and UB uses PreserveSig and
 * returns its int or value directly, so failures must be read from those results. DB returns a
 * BStr and UB takes an ANSI string, and both throw on a failing HRESULT.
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
"89D89E0A-02F1-47a1-8756-323A9098937E"
) ,
InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface RWM
{


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
I
(
int
I ,

int
Z
) ;


 [MethodImpl
(MethodImplOptions.PreserveSig)
]
int
Z
(
out
int
I ,

out
int
Z
) ;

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
int
BB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
CB
(
[MarshalAs
(UnmanagedType.BStr)]
string
I
) ;

/// <summary>
/// Lacks PreserveSig, so a failing HRESULT throws and the string is marshaled as a BStr.
/// </summary>
string
DB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
EB
(
int
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
FB() ;
 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
GB
(
uint
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
uint
HB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
IB
(
int
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
JB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
KB
(
int
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
LB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
MB
(
SHADOWPARAM
I
) ;


 /// <summary>
 /// LPStruct marshals the SHADOWPARAM result through a pointer, not inline by value.
 /// </summary>
 [
MethodImpl
(MethodImplOptions.PreserveSig)]
[return: MarshalAs
(UnmanagedType.LPStruct)
]
SHADOWPARAM
NB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
OB
(
int
I ,

uint
Z
) ;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
PB
(
out
int
I ,

out
uint
Z
) ;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
QB
(
int
I
) ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
RB() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
SB
(
int
I ,

int
Z
) ;

 /// <summary>
 /// Ref parameters let native code read the caller's two ints and overwrite them.
 /// </summary>
 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
int
TB
(
ref
int
I ,

ref
int
Z
) ;

/// <summary>
/// LPStr converts the string to a null-terminated ANSI buffer using the system code page.
/// </summary>
void UB
(
[MarshalAs
(UnmanagedType.LPStr)]
string
I
)
;
}
}
