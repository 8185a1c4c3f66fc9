namespace A
{
    using System;

    /// <summary>
    /// The platform the program runs on: BB is true on Windows. Collecting and sending are on
    /// only there.
    /// </summary>
    internal static class SOK
    {
        internal static bool BB
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }
    }

    /// <summary>
    /// Log levels; each is a bit of CollectLogger's mask.
    /// </summary>
    [Flags]
    internal enum CollectLogLevel
    {
        Z = 1,
        AB = 2,
        BB = 4,
        CB = 8,
        DB = 16,
        FB = Z | AB | BB | CB | DB
    }

    /// <summary>
    /// Where UsageCollector sends records: I hands them to CollectService here, Z to the agent program through CollectAgent.
    /// </summary>
    public enum CollectTarget
    {
        I,
        Z
    }

    /// <summary>
    /// Data that CollectAgent's agent calls take; no file reads a member of it.
    /// </summary>
    public class ATD
    {
    }

    /// <summary>
    /// Data that a CollectAgent call takes; no file reads a member of it.
    /// </summary>
    public class CSD
    {
    }

    public delegate void DSD(object sender, EventArgs e);

    /// <summary>
    /// Event data that UsageCollector passes to its k and l handlers; it holds none.
    /// </summary>
    internal sealed class DefaultEventArgs
    {
        internal static EventArgs Value;
    }
}
