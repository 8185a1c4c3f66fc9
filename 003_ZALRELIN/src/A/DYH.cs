/*
 * Object collection contract with two read-only flags, an indexer, and five operations that take
 * an object or an index.
 */
using System.Runtime.CompilerServices;

namespace A
{
	public interface DYH : System.Collections.ICollection, System.Collections.IEnumerable
	{
		bool I
		{
			get;
		}

		bool Z
		{
			get;
		}

		[IndexerName("AB")]
		object this[int I]
		{
			get;
		}

		void BB();

		bool CB(object I);

		int DB(object I);

		void EB(object I);

		void FB(int I);
	}
}
