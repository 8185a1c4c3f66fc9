/*
 * Holds one process-wide RAN in a static field, which is null until assigned.
 */
namespace A {
internal sealed
class
SGN
{
internal
static
RAN
I  ;
}
}
