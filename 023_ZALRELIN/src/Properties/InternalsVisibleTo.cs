using System.Runtime.CompilerServices;

// The tests read a backup folder through the part's internal readers.
[assembly: InternalsVisibleTo("Tests")]
