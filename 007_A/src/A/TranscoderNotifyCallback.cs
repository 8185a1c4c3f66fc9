namespace A
{
	using System;
	
	public delegate int TranscoderNotifyCallback(nint pUserObj, int uMsg, nint wParam, nint lParam);
}
