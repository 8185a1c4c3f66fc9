/*
 * Declares the handler signature for item state changes carried by ItemChangedEventArgs.
 */
namespace MobileTrans
{
    public delegate void StateChangedHandler(object sender, ItemChangedEventArgs e);
}
