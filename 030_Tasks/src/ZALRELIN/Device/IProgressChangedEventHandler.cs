namespace ZALRELIN.Device {
    using Tasks;

    public delegate void IProgressChangedEventHandler(object sender, IProgressInfo args);
}
