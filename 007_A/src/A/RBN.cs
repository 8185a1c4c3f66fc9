/*
 * Four values, 0 to 3, exposed to COM with fixed integers.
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
RBN
{
I=0 ,


Z=1 ,


AB=2 ,


BB=3 ,
}
}
