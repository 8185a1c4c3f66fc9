/*
 * Extends the general backup-file contract with package flags, two identifiers and a package size.
 * It also lists decrypt error codes that carry explicit, non-sequential values, so reordering the
 * members does not change them.
 */
namespace ZALRELIN.Device.BlackBerry
{
    public interface IBBBackupFileInfo : IBackupFileInfo
    {
        bool IsBB10Packet { get; }
        string BlackBerryId { get; }
        string DevicePin { get; }
        bool Decompressed { get; }
        long PackageSize { get; }
    }

    public enum BBDecryptErrorCode
    {
        Unknown = -1,
        SecretKeyError = 333,
        UserNameOrPswError = 3,
        NetWorkError = 1,
        NoEnoughSpace = 35
    }
}
