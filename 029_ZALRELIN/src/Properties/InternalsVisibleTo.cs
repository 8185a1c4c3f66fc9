using System.Runtime.CompilerServices;

// The program's device manager creates the Symbian device.
[assembly: InternalsVisibleTo("002_MobileTrans")]
// The tests reach the internal Symbian device classes.
[assembly: InternalsVisibleTo("Tests")]
