using System;
using System.Xml.Serialization;
using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// serialized data for Account
    /// </summary>
    internal class OEB : HTB
    {
        public string Name;
        public string Type;
        public DAI Kind;
        public bool CanAdd;
    }
}
