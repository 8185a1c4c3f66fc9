using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface RAI
    {
        IDeviceTask WJ(string path, IDataSource source, SyncCompletedHandler callback, object state);
        IDeviceTask IF(string path, IDataTarget target, SyncCompletedHandler callback, object state);
        IDeviceTask HB(IDataTarget source, string path, Size size, SyncCompletedHandler callback, object state);
        Stream EB(string path, ZIL mode, FileOptions options);
        bool GF(string path);
    }
}
