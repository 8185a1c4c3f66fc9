/*
 * Settable data holder for one phone file-system item (name, id, parent id, access authority); the
 * parameterless constructor starts Name as an empty string rather than null.
 */
namespace A
{
    /// <summary>
    /// Item of the phone file system.
    /// </summary>
    public class NokiaPIMFolder
    {
        public NokiaPIMFolder()
        {
            Name = string.Empty;
        }

        public NokiaPIMFolder(int id, string name, int parentId)
        {
            Id = id;
            Name = name;
            ParentId = parentId;
        }

        public string Name { get; set; }

        public int Id { get; set; }

        public int ParentId { get; set; }

        public int AccessAuthority { get; set; }
    }
}
