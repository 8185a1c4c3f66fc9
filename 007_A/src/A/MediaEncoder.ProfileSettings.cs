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
			internal GCN values;
			internal ProfileSettings(IEncodeGraph graph)
			{
				this.graph = graph;
				GCN initial = new GCN();
				UFN.I(ref initial);
				values = initial;
			}
			public uint OutputFormat
			{
				get { return values.fn; }
				set { values.fn = value; }
			}
			/// <summary>
			/// One flag is written into two places of the profile values so both stay the same.
			/// </summary>
			public bool StreamOption
			{
				get { return values.I.fh.eu; }
				set
				{
					values.I.fh.eu = value;
					values.fl.fk.eu = value;
				}
			}
			public GCN Values
			{
				get { return values; }
				set { values = value; }
			}
			/// <summary>
			/// Always -1.
			/// </summary>
			public long Size
			{
				get { return -1; }
			}
		}
	}
}
