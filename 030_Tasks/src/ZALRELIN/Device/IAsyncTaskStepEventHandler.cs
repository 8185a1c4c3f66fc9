namespace ZALRELIN.Device {
    using Tasks;

    /// <summary>
    /// A handler may set Cancel and Handled on the step result it receives.
    /// </summary>
    public delegate void IAsyncTaskStepEventHandler(object sender, ITaskStepResult args);
}
