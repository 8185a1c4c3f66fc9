namespace A {
using System;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
/// <summary>
/// COM-visible values 0 to 2.
/// </summary>
[
ComVisible
(true)
]
public
enum
TBN
{
I=0 ,


Z=1 ,


AB=2 ,
}
}
