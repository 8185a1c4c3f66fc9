/*
 * Delegate receiving an app name and one IRubbishFile scan entry.
 */
#define TRACE

namespace A
{
	public delegate void AppScanInfoCallback(string appName, IRubbishFile fileInfo);
}
