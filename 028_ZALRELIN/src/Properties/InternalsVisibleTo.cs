using System.Runtime.CompilerServices;

// The Symbian device uses the PC Suite bindings, their structures and the USB connection.
[assembly: InternalsVisibleTo("029_ZALRELIN")]
// The connection hub creates the Symbian USB connection.
[assembly: InternalsVisibleTo("016_ConnectionHub")]
// The program's device manager makes the Symbian device of a Symbian USB connection.
[assembly: InternalsVisibleTo("002_MobileTrans")]
// The tests reach the PC Suite formats.
[assembly: InternalsVisibleTo("Tests")]
