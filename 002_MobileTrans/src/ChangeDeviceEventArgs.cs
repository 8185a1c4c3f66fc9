using System;

namespace MobileTrans
{
	/// <summary>The arguments of RestoreControl's ChangeDeviceEvent.</summary>
	public class ChangeDeviceEventArgs : EventArgs
	{
	}
}
