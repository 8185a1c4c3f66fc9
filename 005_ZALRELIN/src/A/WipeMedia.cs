/*
 * Deletes media by sending three fixed commands through connection.Z in turn, raising progress to
 * 50, 70 and 100. A true CB after a command returns false at once, so later commands are skipped.
 * Any exception is logged and also gives false.
 */
using System;

namespace A
{
	internal class WipeMedia
	{

		private NLJ connection;

		public WipeMedia(NLJ info)
		{
			connection = info;
		}

		internal bool DelAllMedia(LMJ progress)
		{
			bool result = true;
			try
			{
				// When ln() is not positive, one extra fixed command is sent first.
				if (connection.ln() <= 0)
				{
					connection.Z.BB(WOJ.I(9574));
				}
				string text = WOJ.I(8125);
				connection.Z.BB(text);
				if (connection.Z.CB(text))
				{
					result = false;
					return false;
				}
				connection.Z.DB(text);
				progress.JC(50);
				string text2 = WOJ.I(8183);
				connection.Z.BB(text2);
				if (connection.Z.CB(text2))
				{
					result = false;
					return false;
				}
				connection.Z.DB(text2);
				progress.JC(70);
				string text3 = WOJ.I(8020);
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
				VPK.I(XOJ.I(WOJ.I(20624), ex.Message), UPK.Debug);
				result = false;
			}
			return result;
		}
	}
}
