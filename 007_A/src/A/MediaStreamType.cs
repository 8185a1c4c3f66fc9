/*
 * Stream kinds with explicit values 0 to 6, only two of them named. Renumbering changes the
 * integers that are stored or passed.
 */
namespace A {
using System;
using EventHandler=System.EventHandler;
public
enum
MediaStreamType
{
I=0 ,


Z=1 ,


Video=2 ,


Audio=3 ,


CB=4 ,


DB=5 ,


EB=6 ,
}
}
