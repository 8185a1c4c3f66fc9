/*
 * Holds one process-wide IDecodedStream in a static field, which is null until assigned.
 */
namespace A {
internal
sealed
class
RGN
{
internal
static
IDecodedStream
I  ;
}
}
