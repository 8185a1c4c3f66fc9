/*
 * Delegate pairing a long size with the IAlbumPhoto it concerns.
 */
#define TRACE

namespace A
{
	public delegate void PhotoProgressCallback(long size, IAlbumPhoto photo);
}
