/*
 * Five values, 0 to 4. QVM.PB, QB, UB and VB pass one of them as an int.
 */
namespace A {
using System;
using EventHandler=System.EventHandler;
public
enum
RVM
{
I=0 ,


Z=1 ,


AB=2 ,


BB=3 ,


CB=4
}
}
