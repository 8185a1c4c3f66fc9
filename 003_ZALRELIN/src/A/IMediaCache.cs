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
        IDeviceTask FB(IDataTarget itemHandler,SyncCompletedHandler handler,object args);
        IDeviceTask GB(IDataSource target,SyncCompletedHandler handler,object args);
        long QB { get; }
        MediaType PB { get; }
        string Title { get; }
        DateTime RB { get; }
        DateTime SB { get; }
        IDeviceTask HB(IDataTarget target, Size size, SyncCompletedHandler completed, object state);
        IDeviceTask IB(IDataSource target, SyncCompletedHandler handler, object state);
        IDeviceTask AB(SyncItemCompletedHandler completed, object state);
    }
}
