/*
 * Declares a public interface with no members, so any type can implement it without adding code.
 */
namespace A
{
    public interface VYJ
    {
    }
}
