namespace A {
using System;
using EventHandler=System.EventHandler;
/// <summary>
/// Values 0 to 6, passed out of IWMSyncReader.HB and into IWMSyncReader.IB, so renumbering changes what native code
/// sees.
/// </summary>
public
enum
QEN
{
I=0 ,


Z=1 ,


AB=2 ,


BB=3 ,


CB=4 ,


DB=5 ,


EB=6 ,
}
}
