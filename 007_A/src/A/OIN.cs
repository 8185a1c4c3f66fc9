/*
 * Holds one process-wide IWMSyncReader reference in a static field, which is null until assigned.
 */
namespace A {
internal sealed class OIN {
internal

static
IWMSyncReader
I  ;
}
}
