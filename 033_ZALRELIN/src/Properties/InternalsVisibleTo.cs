using System.Runtime.CompilerServices;

// The tests reach the Windows Phone device's internal classes.
[assembly: InternalsVisibleTo("Tests")]
