/*
 * Holds one process-wide IEncodeGraph in a static field, which is null until assigned.
 */
namespace A {
internal sealed
class
RFN
{
internal
static
IEncodeGraph
I  ;
}
}
