/*
 * Declares an empty sealed class, visible only inside its assembly, with no fields, methods or
 * state.
 */
namespace A
{
    internal sealed class RYJ
    {
    }
}
