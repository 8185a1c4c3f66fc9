/*
 * Native interface in vtable order. I, AB, BB and DB throw on a failing HRESULT. Z returns a bool
 * directly and fills a bool and an int. CB takes a TrimSpan with two flags and returns a TrimSpan
 * by value.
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
"D98677BD-8B2A-4ecc-BAA6-F68E3ED72DA1"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface PVM
{
void I
(
int
I ,

bool
Z ,

int
AB
)
;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
bool
Z
(
int
I ,

out
bool
Z ,

out
int
AB
) ;

void AB
(
int
I ,


bool
Z
)
;


void BB
(
int
I
)
;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
TrimSpan
CB
(
TrimSpan
I ,

bool
Z ,


bool
AB
)
;


void DB() ;
}
}
