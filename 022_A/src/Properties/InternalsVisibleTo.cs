using System.Runtime.CompilerServices;

// The tests reach the internal media entries and their helpers.
[assembly: InternalsVisibleTo("Tests")]
