/*
 * Lists the device's applications, refreshed for a chosen ApplicationScope. Entries can be looked
 * up by identifier string or by position, and CanInstall checks a ZYJ source.
 */
using A;
using System.Collections;

namespace MobileDevice
{
	public interface IApplicationCollection : ICollection, WJK, IEnumerable, UJK, QJK, TJK
	{
		MMK Refresh(ApplicationScope scope, BKK callback, object state);

		IApplication Add(string identifier);

		bool CanInstall(ZYJ source);

		IApplication Find(string identifier);

		void Clear();

		bool Remove(IApplication application);

		void RemoveAt(int index);

		IApplication this[int index] { get; }
	}
}
