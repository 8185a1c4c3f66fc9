/*
 * Bit flags exposed to COM, so values combine: I|Z gives 3, and 0 means neither flag is set.
 */
namespace A {
using System;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
[
Flags
,


ComVisible
(true)
]
public
enum
PCN
{
I=0x1 ,


Z=0x2 ,
}
}
