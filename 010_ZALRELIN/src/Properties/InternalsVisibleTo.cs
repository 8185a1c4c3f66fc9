using System.Runtime.CompilerServices;

// The tests reach the backup format's internal classes (segmented archive stream, data helpers).
[assembly: InternalsVisibleTo("Tests")]
