namespace ZALRELIN.Device {
    public delegate void AsyncTaskReadLineEventHandler(object sender, AsyncTaskReadLineEventArgs e);
}
