using System.Runtime.CompilerServices;

// The connection hub creates the internal iOS connections (IOSUSBConnection, iPodConnection).
[assembly: InternalsVisibleTo("016_ConnectionHub")]
// The tests reach the internal protocol clients (usbmuxd, camera database).
[assembly: InternalsVisibleTo("Tests")]
// The iPhone device makes the erase control's connection of its own (IOSUSBConnection).
[assembly: InternalsVisibleTo("005_ZALRELIN")]
