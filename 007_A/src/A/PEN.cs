namespace A {
using System;
using EventHandler=System.EventHandler;
/// <summary>
/// Z is 0, so default(PEN) is Z rather than I.
/// </summary>
public
enum
PEN
{
I=1 ,



Z=0 ,


AB=2
}
}
