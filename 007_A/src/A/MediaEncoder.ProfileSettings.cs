/*
 * Holds the encoding profile that MediaEncoder reads when it configures its output pins. The
 * profile starts from UFN.I applied to a fresh EncodeProfile. StreamOption writes one flag to both
 * the video and audio options, and its getter reads only the video copy.
 */
using System.Xml.Serialization;

using Ws;
using Ws.Av;
using Ws.Av.VfW;
using Ws.Xs;
using Ws.Xs.ComTypes;
using Av = Ws.Av;

namespace A
{
	public partial class MediaEncoder : DisposableBase
	{
		public class ProfileSettings
		{
			private IEncodeGraph graph;
			internal EncodeProfile values;
			internal ProfileSettings(IEncodeGraph graph)
			{
				this.graph = graph;
				EncodeProfile initial = new EncodeProfile();
				UFN.I(ref initial);
				values = initial;
			}
			public uint OutputFormat
			{
				get { return values.FourCC; }
				set { values.FourCC = value; }
			}
			public bool StreamOption
			{
				get { return values.Video.Options.eu; }
				set
				{
					values.Video.Options.eu = value;
					values.Audio.Options.eu = value;
				}
			}
			public EncodeProfile Values
			{
				get { return values; }
				set { values = value; }
			}
			public long Size
			{
				get { return -1; }
			}
		}
	}
}
