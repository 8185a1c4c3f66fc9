namespace ZALRELIN
{
    // The parts of IFileSystemInfo that a caller can ask of an item alone.

    public interface IFileSystemInfoLength
    {
        long Length { get; }
    }

    public interface IFileSystemInfoExists
    {
    }

    public interface IFileSystemInfoName
    {
    }

    public interface IFileSystemInfoTime
    {
    }
}
