namespace A {
using System;
using EventHandler=System.EventHandler;
/// <summary>
/// Sequential values 0 to 6; the numbers must stay as they are if they cross to native code.
/// </summary>
public
enum
QCN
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
