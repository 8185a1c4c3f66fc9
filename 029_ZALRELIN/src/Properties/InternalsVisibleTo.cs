using System.Runtime.CompilerServices;

// The tests reach the internal Symbian device classes.
[assembly: InternalsVisibleTo("Tests")]
