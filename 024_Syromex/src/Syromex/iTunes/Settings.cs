namespace Syromex.iTunes
{
	/// <summary>
	/// The library's settings section (an "hdsm" node of type 12).
	/// </summary>
	public class Settings
	{
		public Settings(NodeContainer node, Endian endian)
		{
		}
	}
}
