/*
 * Maps decrypt failures to fixed numeric codes; an unlisted int casts to an unnamed value, not to
 * Unknown.
 */
namespace BlackBerryBackupDevice
{
	public enum BBDecryptErrorCode
	{
		Unknown = -1,
		SecretKeyError = 333,
		UserNameOrPswError = 3,
		NetWorkError = 1,
		NoEnoughSpace = 35
	}
}
