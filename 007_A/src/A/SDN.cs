namespace A {
using System;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
/// <summary>
/// Unicode sequential layout; the name is a fixed 64-character inline buffer, so longer text is cut
/// off.
/// </summary>
[
StructLayout
(LayoutKind.Sequential,CharSet=CharSet.Unicode) ]
public
struct
SDN
{
[
MarshalAs
(UnmanagedType.ByValTStr,SizeConst=64)
]
public
string
I ;


public
int
je ;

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
int
CB ;


public
double
jf ;


public
double
jg ;
}
}
