using System.Runtime.CompilerServices;

// The tests reach the connection filter's rules and the hub's scan task.
[assembly: InternalsVisibleTo("Tests")]
