/*
 * Declares the contract for an application on a device, covering its identity, version and size
 * figures, icon, property map and change events. It also declares a collection of containers, each
 * pairing a file system with a CJH storage and a path. ApplicationAttributes is a flags set, so
 * several states can combine in one value. ApplicationScope picks which applications
 * IApplicationCollection.Refresh covers.
 */
using A;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MobileDevice
{
	public interface IApplication : IDeviceFile, XVD, ANH, YJK, IFileItem
	{
		/// <summary>
		/// Unlike the Update inherited from IDeviceFile, this overload also takes ZJH and AKH
		/// option objects along with the ZYJ source.
		/// </summary>
		MMK Update(ZYJ source, ZJH options, AKH installOptions, BKK callback, object state);

		string Identifier { get; }

		string DisplayName { get; }

		byte[] Icon { get; }

		string InstallPath { get; }

		string Version { get; }

		int VersionCode { get; }

		long ApplicationSize { get; }

		long DataSize { get; }

		long DocumentsSize { get; }

		bool IsSharingEnabled { get; }

		bool IsBoot { get; }

		IAppContainerCollection Containers { get; }

		ApplicationAttributes Attributes { get; }

		IDictionary<string, string> Properties { get; }

		event EventHandler StatusChanged;

		event EventHandler IconChanged;
	}

	public interface IAppContainerCollection : ICollection, UVD, IEnumerable
	{
		MMK Load(BKK callback, object state);

		IAppContainer Add(string name, CJH storage);

		bool Remove(IAppContainer container);

		void RemoveAt(int index);

		IAppContainer this[int index] { get; }
	}

	public interface IAppContainer : XVD
	{
		IDeviceFileSystem FileSystem { get; }

		CJH Storage { get; }

		string Path { get; }
	}

	/// <summary>
	/// Each value is a single bit, so IsSystem | IsRunning is 10 and either state can be tested
	/// with HasFlag.
	/// </summary>
	[Flags]
	public enum ApplicationAttributes
	{
		None = 0,
		IsSystem = 2,
		IsDaemon = 4,
		IsRunning = 8,
		CanntMove = 16,
		IsBoot = 32,
		IsUser = 64,
		IsIllegal = 128
	}

	public enum ApplicationScope
	{
		User = 0,
		All = 1
	}
}
