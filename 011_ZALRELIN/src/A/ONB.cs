using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace A {
	
	internal class ONB : ITK
	{
		private string target;
		private string entryNumber;
		private string firstPart;
		private string secondPart;
		private string thirdPart;
		private Dictionary<string, KeyValuePair<string, string>> entries = new Dictionary<string, KeyValuePair<string, string>>();
		
		public ONB(string I, string Z, string AB, string BB, string CB)
		{
			this.target = I;
			this.entryNumber = CB;
			this.firstPart = Z;
			this.secondPart = AB;
			this.thirdPart = BB;
		}
		
		private static readonly string queryAddress = NOB.I(11260);
		
		public Dictionary<string, KeyValuePair<string, string>> VF
		{
			get
			{
				return this.entries;
			}
		}
		
		protected override bool I(object I)
		{
			List<DOB> fields = new List<DOB>();
			// target must not be null; every '&' is replaced with '#' before sending.
			string escapedTarget = this.target.Replace('&', '#');
			fields.Add(new DOB(NOB.I(11152), escapedTarget));
			fields.Add(new DOB(NOB.I(9987), this.firstPart));
			fields.Add(new DOB(NOB.I(5357), this.secondPart));
			fields.Add(new DOB(NOB.I(11165), this.thirdPart));
			fields.Add(new DOB(NOB.I(11170), this.entryNumber));
			GOB request = new GOB(ONB.queryAddress, true, true, fields.ToArray());
			bool received = base.UE(request);
			JObject response = request.VF;
			if (!received || response == null)
			{
				// No response or no groups array gives false; an empty groups array still gives
				// true.
				return false;
			}
			JArray groups = CRB.I(response.SelectToken(NOB.I(11183)));
			if (groups == null)
			{
				return false;
			}
			// Groups without a name or an items array, and items without a name, are skipped. A
			// repeated key keeps its first pair, and entries from earlier runs stay in the
			// dictionary.
			foreach (JToken group in groups)
			{
				object groupName = group.SelectToken(NOB.I(11204));
				if (groupName == null)
				{
					continue;
				}
				JArray items = CRB.I(group.SelectToken(NOB.I(11219)));
				if (items == null)
				{
					continue;
				}
				foreach (JToken item in items)
				{
					object itemName = item.SelectToken(NOB.I(11242));
					if (itemName == null)
					{
						continue;
					}
					string key = DQB.I(groupName.ToString(), NOB.I(11257), itemName.ToString());
					if (!this.entries.ContainsKey(key))
					{
						this.entries.Add(key, new KeyValuePair<string, string>(groupName.ToString(), itemName.ToString()));
					}
				}
			}
			return true;
		}
	}
}
