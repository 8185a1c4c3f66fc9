namespace A {
using System.Runtime.InteropServices;
[
ComVisible
(true)
]
public
enum
SCN
{
I=-1 ,


Z=0 ,


AB=1 ,
}
}
