/*
 * Parses a received iq reply element into a reply type plus either a typed response object or an
 * error code and text. The constructor stores the expected response type before calling Load,
 * because Load needs it to deserialize the response child or the error child. A response reply
 * with no matching child leaves Response null.
 */
using System;
using System.Xml;
using A;
using ZALRELIN.Device.Android.Util.Streams;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
	[System.Xml.Serialization.XmlRoot("iq")]
	public class IQResponsePacket : Packet
	{
		private const string ParamAttrName = "param";
		private const string ErrorTextSetNothing = "set nothing";

		private IQResponseType iqtype;
		private IQResponse response;
		private Type responseType;
		private int errorCode;
		private string errorText;

		internal IQResponsePacket(XmlElement Node, Type responseType)
		{
			this.responseType = responseType;
			Load(Node);
		}

		protected override void Load(XmlElement Node)
		{
			base.Load(Node);
			string type = Node.GetAttribute(ResourceStrings.Get(6584));
			// A missing type attribute, or one that is not an IQResponseType name (matched
			// ignoring case), is treated as an error reply.
			if (!string.IsNullOrEmpty(type))
			{
				try
				{
					iqtype = (IQResponseType)Enum.Parse(typeof(IQResponseType), type, true);
				}
				catch (Exception)
				{
					iqtype = IQResponseType.error;
				}
			}
			else
			{
				iqtype = IQResponseType.error;
			}

			switch (iqtype)
			{
				case IQResponseType.response:
					{
						XmlElement queryNode = XmlHelper.SelectChild(Node, ResourceStrings.Get(6598)) as XmlElement;
						if (queryNode != null)
						{
							PacketSerializer serializer = new PacketSerializer();
							response = (IQResponse)serializer.Deserialize(queryNode, responseType);
						}
					}
					break;

				case IQResponseType.error:
					{
						XmlElement errorNode = XmlHelper.SelectChild(Node, ResourceStrings.Get(6615)) as XmlElement;
						if (errorNode != null)
						{
							// The code attribute is parsed with 0 passed as the fallback value.
							errorCode = XmlHelper.ParseInt(XmlHelper.GetAttribute(errorNode, ResourceStrings.Get(6626)), 0);
							errorText = errorNode.InnerText;
							int index = errorText.IndexOf(ResourceStrings.Get(6635), StringComparison.InvariantCultureIgnoreCase);
							// Only the text after the first occurrence of a resource marker is
							// kept. Because the test is index > 0, a marker at the very start
							// leaves the full text in place.
							if (index > 0)
							{
								errorText = errorText.Substring(index + ResourceStrings.Get(6635).Length);
								// If that remainder matches a second resource string ignoring
								// case, the error is reclassified as a normal response and the
								// error element itself is deserialized as the response.
								if (string.Compare(errorText, ResourceStrings.Get(6656), true) == 0)
								{
									iqtype = IQResponseType.response;
									PacketSerializer serializer = new PacketSerializer();
									response = (IQResponse)serializer.Deserialize(errorNode, responseType);
								}
							}
						}
					}
					break;
			}
		}

		public IQResponseType IQType
		{
			get { return iqtype; }
			set { iqtype = value; }
		}

		public IQResponse Response
		{
			get { return response; }
		}

		public int ErrorCode
		{
			get { return errorCode; }
		}

		public string ErrorText
		{
			get { return errorText; }
			set { errorText = value; }
		}

		public override string NodeName
		{
			get { return ResourceStrings.Get(6593); }
		}
	}
}
