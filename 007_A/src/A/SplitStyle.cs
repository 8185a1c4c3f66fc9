/*
 * Three split styles exposed to COM, with Unspecify as 0 and therefore the default value.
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
SplitStyle
{
Unspecify=0 ,


ByTime=1 ,


BySize=2 ,
}
}
