using System;

namespace A
{
    /// <summary>
    /// The handle of a running task in the MobileDevice interfaces: cancel it with AB and wait
    /// for it with FE.
    /// </summary>
    public interface MMK : IAsyncResult
    {
        void AB();

        bool FE();

        bool FE(int millisecondsTimeout);
    }
}
