/*
 * Holds one process-wide IEngineDirectoryConsumer in a static field, which is null until assigned.
 */
namespace A {
using System;
using EventHandler=System.EventHandler;
internal
sealed
class
QFN
{
internal
static
IEngineDirectoryConsumer
I  ;
}
}
