/*
 * Request parameter that carries a file instead of a value: it is always posted, counts as empty
 * when it has no source, and copies the source into a destination stream by running the provider's
 * async copy inside the calling task.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;

using Device = ZALRELIN.Device;

namespace ZALRELIN.Net
{
	public class RequestFileParameter :RequestParameter
	{
		public RequestFileParameter(string name, string filePath)
			:this(name, new FileProvider(filePath))
		{
		}

		public RequestFileParameter(string name, Device.IFileProvider source)
			:base(name, null)
		{
			this.Post = true;
			this.source = source;
		}

		public override bool IsEmpty
		{
			get
			{
				return this.source == null;
			}
		}

		public string FileName { get { return source.Name; } }

		public Device.IFileProvider source;

		public bool CopyTo(Device.AsyncTask task, Stream destination)
		{
			return task.ExecuteTask(Device.IFileProviderHelper.CopyToAsync(source, destination));
		}
	}
}
