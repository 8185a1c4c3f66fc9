using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Syromex.Common
{
	/// <summary>
	/// Makes the decode and encode engine's objects by class id, as CoCreateInstance does for
	/// registered COM classes: the engine registers a maker for each class it serves, and
	/// CreateInstance returns the new object's IUnknown when it has the asked interface.
	/// </summary>
	public static class WSInterfaceFactory
	{
		private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);
		private const int CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);
		private const int E_NOINTERFACE = unchecked((int)0x80004002);

		private static readonly Dictionary<Guid, Func<object>> classes = new Dictionary<Guid, Func<object>>();

		public static void RegisterClass(Guid clsid, Func<object> create)
		{
			lock (classes)
			{
				classes[clsid] = create;
			}
		}

		/// <summary>
		/// Returns 0 and a referenced IUnknown, or an HRESULT: class not registered, no
		/// aggregation, or no such interface.
		/// </summary>
		public static int CreateInstance(Guid clsid, object outer, int context, Guid iid, out IntPtr instance)
		{
			instance = IntPtr.Zero;
			if (outer != null)
			{
				return CLASS_E_NOAGGREGATION;
			}
			Func<object> create;
			lock (classes)
			{
				if (!classes.TryGetValue(clsid, out create))
				{
					return REGDB_E_CLASSNOTREG;
				}
			}
			object created = create();
			if (!Array.Exists(created.GetType().GetInterfaces(), type => type.GUID == iid))
			{
				return E_NOINTERFACE;
			}
			instance = Marshal.GetIUnknownForObject(created);
			return 0;
		}
	}

	/// <summary>
	/// Class and interface ids of the engine objects. The engine's own class ids are hidden in its
	/// library; these name its classes for WSInterfaceFactory.
	/// </summary>
	public static class mmids
	{
		public static readonly Guid CLSID_CPlayDecMgr = new Guid("C4A14C3B-4CBC-4553-AE12-535294A683FE");
		public static readonly Guid IID_IPlayDecMgr = typeof(Syromex.Multimedia.Interfaces.IPlayDecMgr).GUID;
		public static readonly Guid CLSID_CMediaConverterEx = new Guid("FD61257C-68BF-4B38-983F-0F9CE470FE68");
		public static readonly Guid IID_IMediaConverterEx = typeof(Syromex.Multimedia.Interfaces.IMediaConverterEx).GUID;
		public static readonly Guid CLSID_CVideoFilterBuilder = new Guid("9FB70DC9-0277-4498-BABC-89D93C8DF9EE");
		public static readonly Guid IID_IVideoFilterBuilder = typeof(Syromex.Multimedia.Interfaces.IVideoFilterBuilder).GUID;
		public static readonly Guid CLSID_CAudioFilteBuilder = new Guid("AAE8B991-2FCC-46D9-B6AE-048D12F98C73");
		public static readonly Guid IID_IAudioFilteBuilder = typeof(Syromex.Multimedia.Interfaces.IAudioFilteBuilder).GUID;
	}
}
