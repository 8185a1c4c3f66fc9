/*
 * Holds a PIM folder's name, id, parent id and an access value; the parameterless constructor
 * leaves the name empty rather than null.
 */
namespace ZALRELIN.Device.Symbian {
	public class PIMFolder {
		#region Constructors
		public PIMFolder() {
			Name = string.Empty;
		}

		public PIMFolder(int id, string name, int parentId) {
			Id = id;
			Name = name;
			ParentId = parentId;
		}
		#endregion

		#region Properties
		public string Name { get; set; }
		public int Id { get; set; }
		public int ParentId { get; set; }
		public int AccessAuthority { get; set; }
		#endregion
	}
}
