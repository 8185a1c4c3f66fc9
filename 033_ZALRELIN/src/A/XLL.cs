/*
 * Empty internal class with only a public parameterless constructor and no state.
 */
namespace A
{

    internal class XLL
    {
        public XLL()
        {
        }
    }
}
