namespace ZALRELIN.Device
{
    /// <summary>
    /// A step of a task's work, as reported to StepChanged handlers.
    /// </summary>
    public enum TaskStep
    {
        Unknown = 0,
        Step1 = 1,
        Step2 = 2,
        NeedUnlock = 3,
        Second = 4,
        FiveSeconds = 5,
        UI_END_WAIT_ACTIVATION_OR_TRUST = 6,
        PROMPT_NEED_UNLOCK_IN_IOS = 7,
        PROMPT_NEED_REPLUG = 8,
        PROMPT_NEED_AUTH_IN_IOS = 9,
        PROMPT_FORBIDDEN_TRUST_IN_IOS = 10,
        Decompress = 11,
        CloudDriverDownload = 12,
        CompressTask = 13,
        SearchCloudDriver = 14,
        GetResource = 15,
        Driver = 16,
        DeviceInfo = 17,
        SearchDriver = 18,
        DownloadDriver = 19,
        UnzipDriver = 20,
        WaitReady = 21,
        InstallBus = 22,
        InstallInfDrivers = 23,
    }
}
