/*
 * Delegate receiving one IAlbumPhoto each time a photo is reported.
 */
#define TRACE

namespace A
{
	public delegate void PhotoFoundCallback(IAlbumPhoto photo);
}
