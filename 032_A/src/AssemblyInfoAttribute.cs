/*
 * Defines an attribute that takes one string argument and ignores it.
 */
namespace A
{

	internal class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute (string str)
		{
		}
	}

}
