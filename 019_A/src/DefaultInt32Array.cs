/*
 * Static int array field, shared process-wide and null until assigned.
 */
namespace A {
	internal sealed class DefaultInt32Array {
		internal static int[] Value;
	}
}
