using System.Runtime.CompilerServices;

// The tests reach the internal media entries and their helpers.
[assembly: InternalsVisibleTo("Tests")]
// The iPhone device (part 005) makes its player media layer: a PodDevice on its base device
// (IDevice with its IMediaDB) and the media and movie managers on it.
[assembly: InternalsVisibleTo("005_ZALRELIN")]
