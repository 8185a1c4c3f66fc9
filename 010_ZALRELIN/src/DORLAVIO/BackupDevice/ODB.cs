using System.Xml.Serialization;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Music database
    /// </summary>
    internal class ODB
    {
        public PDB[] Musics;
    }
}
