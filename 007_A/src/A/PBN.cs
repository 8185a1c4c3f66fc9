/*
 * Three values, 0 to 2, exposed to COM. SWM.I receives one of them as an int.
 */
namespace A {
using System;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
[
ComVisible
(true)
]
public
enum
PBN
{
I=0 ,


Z=1 ,


AB=2 ,
}
}
