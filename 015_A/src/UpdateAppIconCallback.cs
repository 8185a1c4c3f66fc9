/*
 * Delegate receiving the IAppItem whose icon is being reported.
 */
#define TRACE

namespace A
{
	public delegate void UpdateAppIconCallback(IAppItem appItem);
}
