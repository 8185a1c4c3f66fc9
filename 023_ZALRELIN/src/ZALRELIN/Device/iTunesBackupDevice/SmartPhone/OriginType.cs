/*
 * Three message origin kinds, numbered 0 to 2 by default.
 */
namespace ZALRELIN.Device.iTunesBackupDevice.SmartPhone
{
  enum OriginType
  {
    SMS,
    iMessageOrIOS6,
    iMessageOrIOS60,
  }
}
