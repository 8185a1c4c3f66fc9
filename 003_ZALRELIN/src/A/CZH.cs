/*
 * Handler signature for events that pass a DZH name, value and state.
 */
namespace A
{
	public delegate void CZH(object sender, DZH e);
}
