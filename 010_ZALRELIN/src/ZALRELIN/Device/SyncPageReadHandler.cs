namespace ZALRELIN.Device
{
	/// <summary>
	/// Receives one page of results of a search that is still running.
	/// </summary>
	public delegate void SyncPageReadHandler(object sender, SyncCompletedEventArgs e);
}
