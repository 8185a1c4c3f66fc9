using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface IMediaCache
    {
        string KB { get; }
        string LB { get; }
        string MB { get; }
        string NB { get; }
        PXH JB { get; }
        QXH OB { get; }
        Stream EB(ZIL state,FileOptions options);
        AGK FB(IDataTarget itemHandler,SyncCompletedHandler handler,object args);
        AGK GB(IDataSource target,SyncCompletedHandler handler,object args);
        long QB { get; }
        MediaType PB { get; }
        string Title { get; }
        DateTime RB { get; }
        DateTime SB { get; }
        AGK HB(IDataTarget target, Size size, SyncCompletedHandler completed, object state);
        AGK IB(IDataSource target, SyncCompletedHandler handler, object state);
        AGK AB(SyncItemCompletedHandler completed, object state);
    }
}
