using System.Runtime.CompilerServices;

// The connection hub creates the Windows Phone connection for a phone it finds.
[assembly: InternalsVisibleTo("016_ConnectionHub")]
