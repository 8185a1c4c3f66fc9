using System;

namespace A
{
    public class CallLogEventArgs : EventArgs
    {
    }
}
