/*
 * Casts to IDisposable with as; non-disposable objects and null give null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class DisposableCast
	{
		internal static System.IDisposable From(object value)
		{
			return value as System.IDisposable;
		}
	}
}
