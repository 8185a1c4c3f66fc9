/*
 * Holds shared static lookup data: a string list and a two-dimensional integer grid.
 */
namespace DeviceHelpers {
   public static partial class LookupTables {
      static readonly string[] entries;
      static readonly int[,] table;
   }
}
