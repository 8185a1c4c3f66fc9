/*
 * A FileStream that deletes its backing file whenever it is disposed, whether explicitly or
 * through its finalizer.
 */
using System.IO;

namespace A
{
	public class TemporaryFileStream : FileStream
	{
		private string path;

		public TemporaryFileStream(string path, FileMode mode) : base(path, mode)
		{
			this.path = path;
		}

		~TemporaryFileStream()
		{
			Close();
			Dispose(true);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
	}
}
