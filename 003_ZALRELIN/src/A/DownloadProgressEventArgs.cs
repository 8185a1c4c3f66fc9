using System;

namespace A
{
    public class DownloadProgressEventArgs : EventArgs
    {
    }
}
