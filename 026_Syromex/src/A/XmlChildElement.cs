using System.Xml;

namespace A
{
	/// <summary>
	/// The child element of that name under an element (ConvertSettings reads its encoder settings
	/// from it and saves them into it): the first one there, else a new one appended.
	/// </summary>
	internal static class XmlChildElement
	{
		internal static XmlElement GetOrAppend(XmlElement parent, string name)
		{
			foreach (XmlNode node in parent.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if (child != null && child.Name == name)
				{
					return child;
				}
			}
			return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
		}
	}
}
