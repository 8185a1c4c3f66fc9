namespace ZALRELIN.Device
{
    /// <summary>
    /// None (0) is the default; Create is its own mode, separate from ReadWrite.
    /// </summary>
    public enum FileStreamAccess
    { 
        None,
        Read,
        ReadWrite,
        Create,
        // Names other versions' files give the members above.
        Write = Create, Save = Create, ContentWrite = Create,
        ContentRead = Read,
    }
}
