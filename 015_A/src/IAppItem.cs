/*
 * Read-only description of one installed app, passed to icon callbacks and extended by
 * IAppRubbishItem; install time is text while last use is a DateTime.
 */
#define TRACE
using System;
using System.Runtime.Remoting;
using System.IO;

namespace A
{
	public interface IAppItem
	{
		string DisplayName
		{
			get;
		}

		string Indentifier
		{
			get;
		}

		string Path
		{
			get;
		}

		System.Drawing.Bitmap Icon
		{
			get;
		}

		DateTime LastUseTime
		{
			get;
		}

		long AppSize
		{
			get;
		}

		string Version
		{
			get;
		}

		string InstallTime
		{
			get;
		}
	}
}
