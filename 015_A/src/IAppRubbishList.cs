/*
 * A list of IAppRubbishItem entries with lookup by app ID string and two long values.
 */
using System.Collections;
using System.Collections.Generic;

namespace A {
	public interface IAppRubbishList : IList<IAppRubbishItem>, ICollection<IAppRubbishItem>, IEnumerable<IAppRubbishItem>, IEnumerable
	{
		IAppRubbishItem I(string inAppID);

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
