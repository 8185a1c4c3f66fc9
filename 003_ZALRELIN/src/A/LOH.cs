using System;

namespace A
{
    public class LOH : EventArgs
    {
    }
}
