/*
 * Holds one static UHM reference, I, shared across the assembly.
 */
using System.Runtime.CompilerServices;
using Utility;
using COMM;
using A;

namespace A
{
    internal sealed class ZRM
    {
        internal static UHM I;
    }
}
