namespace ZALRELIN.Device.iTunesBackupDevice.Serialization
{
    /// <summary>
    /// Where a message part is held: as text in the message, as a backup file named by its
    /// attachment's location (GUID), or as a blob in the msg_pieces table (Pieces).
    /// </summary>
    public enum AttachmentDBItemType
    {
        Text,
        GUID,
        Pieces,
    }
}
