/*
 * Three values numbered 0 to 2. The explicit numbers fix the integers passed across code
 * boundaries.
 */
namespace A {
using System;
using EventHandler=System.EventHandler;
public
enum
OYM
{
I=0 ,


Z=1 ,


AB=2 ,
}
}
