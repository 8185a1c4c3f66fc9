/*
 * Holds one process-wide IEncodeSources in a static field, which is null until assigned.
 */
namespace A {
internal sealed
class
SFN
{
internal
static
IEncodeSources
I  ;
}
}
