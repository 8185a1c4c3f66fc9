/*
 * Three values exposed to COM, starting at -1, so default(SubPicType) is Z, not I.
 */
namespace A {
using System.Runtime.InteropServices;
[
ComVisible
(true)
]
public
enum
SubPicType
{
I=-1 ,


Z=0 ,


AB=1 ,
}
}
