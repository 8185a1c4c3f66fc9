namespace Syromex.iTunes
{
	/// <summary>
	/// The library's settings section (an "hdsm" node of type 12).
	/// </summary>
	public class Settings
	{
		private NodeContainer data;
		private Endian endian;

		public Settings(NodeContainer node, Endian endian)
		{
			this.endian = endian;
			this.data = node;
		}
	}
}
