using System.Collections;
using System.Collections.Generic;

namespace A {
	/// <summary>
	/// App-rubbish list that can be looked up by app ID, with two long aggregates.
	/// </summary>
	public interface QPC : IList<RPC>, ICollection<RPC>, IEnumerable<RPC>, IEnumerable
	{
		RPC I(string inAppID);

		long Z
		{
			get;
		}

		long AB
		{
			get;
		}
	}
}
