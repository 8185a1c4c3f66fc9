namespace A
{
	using System;
	
	public delegate int CWM(nint pUserObj, int uMsg, nint wParam, nint lParam);
}
