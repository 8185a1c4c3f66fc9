using System;

namespace A
{
    public class XMH : EventArgs
    {
    }
}
