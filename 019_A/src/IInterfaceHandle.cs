/*
 * Opens a handle, performs control transfers through a byte buffer, and closes it.
 */
using System.Runtime.CompilerServices;
using System.Security;

namespace A {
    public interface IInterfaceHandle {
		bool Open();
		bool ControlTransfer(int port, byte requestType, byte request, ushort value, ushort index, byte[] buffer, int length, int timeout);
		void Close();
	}
}
