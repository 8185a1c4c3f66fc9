/*
 * Sends three fixed commands through connection.Z in turn and raises progress to 30, 50 and 100. A
 * true CB after any command returns false at once, and an exception is logged and gives false.
 */
using System;

namespace A
{
	internal class WipePhoto
	{

		private NLJ connection;

		public WipePhoto(NLJ info)
		{
			connection = info;
		}

		public bool DelAllPhoto(LMJ progress)
		{
			bool result = true;
			try
			{
				string text = WOJ.I(7949);
				string text2 = WOJ.I(7970);
				string text3 = WOJ.I(7938);
				connection.Z.BB(text);
				if (connection.Z.CB(text))
				{
					result = false;
					return false;
				}
				connection.Z.DB(text);
				progress.JC(30);
				connection.Z.BB(text2);
				if (connection.Z.CB(text2))
				{
					result = false;
					return false;
				}
				connection.Z.DB(text2);
				progress.JC(50);
				connection.Z.BB(text3);
				if (connection.Z.CB(text3))
				{
					result = false;
					return false;
				}
				connection.Z.DB(text3);
				progress.JC(100);
			}
			catch (Exception ex)
			{
				VPK.I(XOJ.I(WOJ.I(20665), ex.Message), UPK.Debug);
				result = false;
			}
			return result;
		}
	}
}
