using System.Runtime.CompilerServices;

// The tests reach the internal protocol clients (usbmuxd, camera database).
[assembly: InternalsVisibleTo("Tests")]
