/*
 * Compares two strings by value with ==; two nulls count as equal.
 */
namespace Tasks {
    internal sealed class StringEquality {
        internal static bool _op_Equality(string left, string right) =>
            (left == right);
    }
}
