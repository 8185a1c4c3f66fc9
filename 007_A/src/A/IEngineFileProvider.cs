namespace A
{
	/// <summary>
	/// A media file handed to the engine by path or stream (Syromex.COM.IComFileProvider).
	/// </summary>
	public interface IEngineFileProvider
	{
	}
}
