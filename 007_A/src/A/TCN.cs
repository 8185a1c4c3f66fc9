/*
 * Sequential Unicode struct laid out in field order for native code. gl is a PCN flags value that
 * marshals as its underlying int.
 */
namespace A {
using System;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
[
StructLayout
(LayoutKind.Sequential,CharSet=CharSet.Unicode) ]
public
struct
TCN
{
public
int
I ;

public
int
Z ;

public
int
AB ;

public
int
BB ;


public
double
gk ;


public
PCN
gl ;
}
}
