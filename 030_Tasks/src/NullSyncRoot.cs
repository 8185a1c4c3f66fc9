/*
 * Declares a static object field that starts null.
 */
namespace Tasks {
    internal sealed class NullSyncRoot {
        internal static object TAMPER_PROOF_SYNCHRONIZE;
    }
}
