namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// serialize data for music
    /// </summary>
    internal class PDB : VEB
    {
    } 
}
