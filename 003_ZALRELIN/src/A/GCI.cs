/*
 * Album kinds. None and User share 0 and so compare equal, and a block of named kinds runs from -1
 * to -15.
 */
namespace A
{
	public enum GCI
	{
		None = 0,
		User = 0,
		Default = 1,
		Face = 3,
		Event = 4,
		Library = 5,
		Selfies = -1,
		Panoramas = -2,
		Videos = -3,
		SloMo = -4,
		TimeLapse = -5,
		Bursts = -6,
		Screenshots = -7,
		AllImport = -8,
		LastImport = -9,
		LivePhotos = -10,
		Favorites = -11,
		Places = -12,
		People = -13,
		DepthEffect = -14,
		Animated = -15
	}
}
