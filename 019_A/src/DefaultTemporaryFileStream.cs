/*
 * Static TemporaryFileStream field, shared process-wide and null until assigned.
 */
namespace A {
	internal sealed class DefaultTemporaryFileStream {
		internal static TemporaryFileStream Value;
	}
}
