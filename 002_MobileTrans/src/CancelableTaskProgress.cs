/*
 * Declares the callback signature that receives CancelableTaskProgressChangedEventArgs progress
 * reports.
 */
namespace MobileTrans
{
    public delegate void CancelableTaskProgressChangedEventHandler(object sender, CancelableTaskProgressChangedEventArgs e);
}
