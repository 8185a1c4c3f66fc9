namespace ZALRELIN.Device
{
    public interface IMediaCapacitability
    {
        MediaCapacitability Capacitabilities { get; }
        string[] SupportFileExtensions { get; }
        IEncodeParams EncodeParams { get; }
    }
}
