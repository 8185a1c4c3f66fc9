namespace A
{
	internal class DLJ
	{

		private NLJ connection;

		public DLJ(NLJ info)
		{
			connection = info;
		}

		/// <summary>
		/// Runs three commands in turn; only the last result is returned. If connection.FB is false
		/// nothing runs and the method returns false.
		/// </summary>
		public bool I()
		{
			bool result = true;
			if (connection.FB)
			{
				string text = WOJ.I(22025);
				string text2 = WOJ.I(22179);
				string text3 = WOJ.I(22306);
				using (A.ILJ helper = new A.ILJ(connection, A.JLJ.Z))
				{
					result = helper.BB(text);
					result = helper.BB(text2);
					result = helper.BB(text3);
				}
			}
			else
			{
				VPK.I(WOJ.I(22470), UPK.Debug);
				result = false;
			}
			return result;
		}
	}
}
