using System;

namespace A
{
    public class LIH : EventArgs
    {
    }
}
