/*
 * Wraps the array of NoteRecord entries that make up a stored notes document.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
	using System.Reflection;

	class NotesContent
	{
		[Obfuscation]
		public NoteRecord[]	Notes;
	}
}
