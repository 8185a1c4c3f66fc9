/*
 * Delegate reporting one found IRubbishFile together with the object that raised it.
 */
#define TRACE

namespace A
{
	public delegate void FileFoundCallback(object sender, IRubbishFile fileInfo);
}
