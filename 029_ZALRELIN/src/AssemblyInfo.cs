using System.Reflection;
using System.Diagnostics.CodeAnalysis;

[assembly: AssemblyTitle("SymbianDevice")]

[assembly: AssemblyVersion("3.0.0.0")]
