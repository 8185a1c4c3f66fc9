/*
 * Describes one file or directory entry on the device. One constructor takes a property-query
 * node, another takes a listing node plus its parent path, and a third takes a bare path. All
 * fields are set in the constructors and only read afterwards through the JMH properties.
 */
using System;
using System.IO;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace A
{
	internal class ZI : JMH
	{
		private string name;

		private string path;

		private long length;

		private KMH access;

		private bool isDirectory;

		private bool hasChild;

		private DateTime addTime;

		private DateTime modifiedTime;

		private string shortcutPath;

		public ZI(FilePropResponse.FilePropNode node)
		{
			this.name = Path.GetFileName(node.name);
			this.path = node.path;
			this.length = node.length;
			// The numeric times arrive as whole values and are widened to double before IN.I turns
			// them into DateTime.
			this.addTime = IN.I((double)node.addtime);
			this.modifiedTime = IN.I((double)node.lastmodified);
			// The two flags are OR-ed, so an entry can have both; when neither is set, access
			// stays at zero.
			if (node.canread)
			{
				this.access |= KMH.ReadAccess;
			}
			if (node.canwrite)
			{
				this.access |= KMH.WriteAccess;
			}
			// This constructor never sets hasChild, so GB reads false for entries from property
			// queries.
			this.isDirectory = node.isdir;
			this.shortcutPath = node.shortcutpath;
		}

		public ZI(FileResponse.FileNode node, string parentPath)
		{
			this.name = Path.GetFileName(node.name);
			// With a null parent the node name is taken as the whole path; otherwise the name is
			// joined to the parent with IN.I.
			if (parentPath != null)
			{
				this.path = IN.I(parentPath, node.name);
			}
			else
			{
				this.path = node.name;
			}
			this.length = node.length;
			this.addTime = IN.I((double)node.addtime);
			this.modifiedTime = IN.I((double)node.lastmodified);
			if (node.canread)
			{
				this.access |= KMH.ReadAccess;
			}
			if (node.canwrite)
			{
				this.access |= KMH.WriteAccess;
			}
			this.isDirectory = node.isdir;
			this.shortcutPath = node.shortcutpath;
			this.hasChild = node.haschild;
		}

		/// <summary>
		/// Only path and name are set here; length stays 0, access stays zero, both times stay
		/// DateTime.MinValue, and EB and GB read false.
		/// </summary>
		public ZI(string filePath)
		{
			this.path = filePath;
			this.name = Path.GetFileName(filePath);
		}

		public string I
		{
			get
			{
				return this.name;
			}
		}

		public string Z
		{
			get
			{
				return this.path;
			}
		}

		public long AB
		{
			get
			{
				return this.length;
			}
		}

		public KMH BB
		{
			get
			{
				return this.access;
			}
		}

		public DateTime CB
		{
			get
			{
				return this.addTime;
			}
		}

		public DateTime DB
		{
			get
			{
				return this.modifiedTime;
			}
		}

		public bool EB
		{
			get
			{
				return this.isDirectory;
			}
		}

		public string FB
		{
			get
			{
				return this.shortcutPath;
			}
		}

		public bool GB
		{
			get
			{
				return this.hasChild;
			}
		}
	}
}
