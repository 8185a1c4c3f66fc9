namespace ZALRELIN.Device {
    using Tasks;

    public delegate void IAsyncTaskCompletedEventHandler(object sender, ITaskResult args);
}
