using System;

namespace A
{
    public class TKH : EventArgs
    {
    }
}
