/*
 * Holds two private static read-only tables for the partial class APX.
 */
using System.Runtime.Remoting;

namespace A
{
    public static partial class APX
    {
        private static readonly string[] gx;
        /// <summary>
        /// Rectangular array: readonly fixes the reference, not its elements.
        /// </summary>
        private static readonly int[,] gy;
    }
}
