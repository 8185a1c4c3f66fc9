/*
 * Binds a native synchronous reader interface in vtable order, with the security stack walk
 * suppressed on each call. Every method but SB lacks PreserveSig, so a failing HRESULT becomes a
 * COMException. Strings without MarshalAs go as BStr.
 */
namespace A {
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
[
ComImport,
Guid
(
"9397F121-7705-4DC9-B049-98B698188414"
) ,
InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
,

SuppressUnmanagedCodeSecurity
]
public interface IWMSyncReader
{


void I
(
[In]
string
I
)
;


void Z() ;


void AB
(
[In]
long
I ,


[In]
long
Z
)
;


void BB
(
[In]
short
I ,


[In]
long
Z ,


[In]
long
AB
)
;


/// <summary>
/// CB returns an INSSBuffer together with two longs, a MEN value, an int and a short, all through
/// out parameters.
/// </summary>
void CB
(
[In]
short
I ,

out
INSSBuffer
Z ,

out
long
AB ,

out
long
BB ,

out
MEN
CB ,

out
int
DB ,

out
short
EB
)
;


void DB
(
[In]
short
I ,

[In,
MarshalAs
(UnmanagedType.LPArray)]
short
[]
Z ,

[In,
MarshalAs
(UnmanagedType.LPArray)]
PEN
[]
AB
)
;


void EB
(
[In]
short
I ,

out
PEN
Z
)
;


/// <summary>
/// MarshalAs Bool sends a 4-byte Win32 BOOL instead of the VARIANT_BOOL that interface methods use
/// by default.
/// </summary>
void FB
(
[In]
short
I ,

[In,
MarshalAs
(UnmanagedType.Bool)]
bool
Z
)
;


void GB
(
[In]
short
I ,

[
MarshalAs
(UnmanagedType.Bool)]
out
bool
Z
)
;


/// <summary>
/// Because BB is [Out] only, the caller must allocate the byte array before the call. CB is passed
/// by reference so native code can read and update it.
/// </summary>
void HB
(
[In]
int
I ,

[In]
string
Z ,

out
QEN
AB ,

[Out,
MarshalAs
(UnmanagedType.LPArray)]
byte
[]
BB ,

ref
short
CB
)
;


void IB
(
[In]
int
I ,

[In]
string
Z ,

[In]
QEN
AB ,

[In,
MarshalAs
(UnmanagedType.LPArray)]
byte
[]
BB ,

[In]
short
CB
)
;


void JB
(
out
int
I
)
;


void KB
(
[In]
int
I ,

out
object
Z
)
;


void LB
(
[In]
int
I ,

[In]
object
Z
)
;


void MB
(
[In]
int
I ,

out
int
Z
)
;

void NB
(
[In]
int
I ,

[In]
int
Z ,

out
object
AB
)
;


void OB
(
[In]
short
I ,

out
int
Z
)
;


void PB
(
[In]
int
I ,

out
short
Z
)
;
void QB
(
[In]
int
I ,

out
int
Z
)
;


void RB
(
[In]
short
I ,

out
int
Z
)
;

 /// <summary>
 /// Only SB preserves its signature, so its int result is the native HRESULT and never throws.
 /// </summary>
 [MethodImpl
(MethodImplOptions.PreserveSig)
]
int
SB
(
[In]
System.Runtime.InteropServices.ComTypes.IStream
I
)
;
}
}
