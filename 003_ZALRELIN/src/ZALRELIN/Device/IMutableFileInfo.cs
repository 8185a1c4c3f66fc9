namespace ZALRELIN.Device
{
    public interface IMutableFileInfo : IFileConsumer
    {
        bool Exists { get; }

        string Name { get; }

        void Delete();
    }
}
