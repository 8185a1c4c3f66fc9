/*
 * Holds one process-wide MemoryStream in a static field, which is null until assigned.
 */
namespace A {
using System;
using EventHandler=System.EventHandler;
internal
sealed
class
QIN
{
internal
static
System.IO.MemoryStream
I  ;
}
}
