namespace Syromex.COM
{
	/// <summary>
	/// Dispose pattern base: Dispose() and the finalizer both end in Dispose(bool), true only for an
	/// explicit Dispose. Built on DisposableBase, which runs the same pattern with GB as its Dispose(bool).
	/// </summary>
	public abstract class DisposableObject : A.DisposableBase
	{
		protected sealed override void GB(bool disposing)
		{
			this.Dispose(disposing);
		}

		protected virtual void Dispose(bool disposing)
		{
			base.GB(disposing);
		}
	}
}
