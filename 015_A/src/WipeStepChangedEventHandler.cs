/*
 * Handler signature for WipeStep transitions, with the raising object as sender.
 */
#define TRACE

namespace A {
	public delegate void WipeStepChangedEventHandler(object sender, WipeStepChangedEventArgs e);
}
