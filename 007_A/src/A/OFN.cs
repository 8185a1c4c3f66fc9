/*
 * Holds one process-wide StreamSelection reference in a static field, which is null until
 * assigned.
 */
namespace A {
internal sealed class OFN {
internal

static
StreamSelection
I  ;
}
}
