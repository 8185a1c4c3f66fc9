// The converter server (034) uses this part's platform check, which stays internal so that it
// does not clash with a public one in the parts above.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("034_A")]
