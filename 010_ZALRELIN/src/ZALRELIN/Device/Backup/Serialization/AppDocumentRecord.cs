/*
 * Defines the serialized shape of app document data: AppDocumentContent holds an array of
 * AppDocumentRecord, and each record, built on MediaRecord, carries its identifying strings and
 * its own AppDocumentFileRecord array.
 */
using System.Reflection;

namespace ZALRELIN.Device.Backup.Serialization
{
    #region AppDocumentContent
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class AppDocumentContent
    {
        public AppDocumentRecord[] Apps;
    }
    #endregion

    #region AppDocumentRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class AppDocumentRecord : MediaRecord
    {
        public int Id;
        public string AppId;
        public string AppName;
        public string SandBoxName;
        public string RootPath;
        public AppDocumentFileRecord[] Documents;
    }
    #endregion

    #region AppDocumentFileRecord
    /// <summary>
    /// Adds no members, so its fields are exactly those inherited from FileMediaRecord.
    /// </summary>
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class AppDocumentFileRecord : FileMediaRecord
    {

    }
    #endregion
}
