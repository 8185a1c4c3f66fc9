/*
 * Declares the COM collection of PROPVARIANT values, created through the
 * PortableDevicePropVariantCollection coclass; Add takes each item by reference.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A
{
	[ComImport]
	[Guid("89B2E422-4F1B-4316-BCEF-A44AFEA83EB3")]
	[CoClass(typeof(PortableDevicePropVariantCollection))]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPortableDevicePropVariantCollection
	{
		UInt32 Count
		{
			get;
		}

		/// <summary>
		/// The index must be below Count.
		/// </summary>
		PROPVARIANT GetAt([In] Int32 index);

		void Add([In] ref PROPVARIANT item);

		/// <summary>
		/// Called through an interface reference this resolves to the COM method, not
		/// object.GetType.
		/// </summary>
		UInt16 GetType();

		void ChangeType([In] UInt16 value);

		void Clear();

		void RemoveAt([In] UInt32 value);
	}
}
