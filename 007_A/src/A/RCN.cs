namespace A {
using System;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
/// <summary>
/// Two COM-visible values, 0 and 1.
/// </summary>
[
ComVisible
(true)
]
public
enum
RCN
{
I=0 ,


Z=1 ,
}
}
