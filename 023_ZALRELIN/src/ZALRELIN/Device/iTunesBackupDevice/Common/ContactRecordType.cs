namespace ZALRELIN.Device.iTunesBackupDevice.Common
{
    /// <summary>
    /// The entity of a contact sync record (ContactProtocols maps each to its entity name).
    /// </summary>
    internal enum ContactRecordType
    {
        Unknown,
        Contact,
        Group,
        EmailAddress,
        PhoneNumber,
        StreetAddress,
        Url,
        RelatedName,
        IM,
        Date,
    }
}
