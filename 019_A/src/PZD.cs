using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A
{
	/// <summary>
	/// COM interface with a coclass; GUID and member order are its binary contract.
	/// </summary>
	[ComImport]
	[Guid("89B2E422-4F1B-4316-BCEF-A44AFEA83EB3")]
	[CoClass(typeof(HZD))]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface PZD
	{
		/// <summary>
		/// Read-only count of items.
		/// </summary>
		UInt32 I
		{
			get;
		}

		/// <summary>
		/// The index must be below the count from I.
		/// </summary>
		FAE Z([In] Int32 index);

		/// <summary>
		/// Item passed by reference to the COM method.
		/// </summary>
		void AB([In] ref FAE item);

		UInt16 BB();

		void CB([In] UInt16 value);

		void DB();

		void EB([In] UInt32 value);
	}
}
