/*
 * Declares the failure reasons a conversion task can report and the settings a conversion reads:
 * encoding parameters, output location, actions after completion, merging into one named file, and
 * clip and fade timing.
 */
using ZALRELIN.Device;

namespace ZALRELIN.Conversion
{
    public enum ConversionTaskErrorReason
    {
        None,
        ParamError,
        ConverterError,
        NoEnoughSpace
    }

    public interface IConvertSettings
    {
        IEncodeParams EncodeParams { get; }
        string OutputLocation { get; set; }
        bool OpenFolderOnComplete { get; set; }
        bool DeleteOriginalFile { get; set; }
        bool AddToITunes { get; set; }
        bool Merge { get; set; }
        string MergedFilename { get; set; }
        double ClipStartTime { get; set; }
        double ClipLength { get; set; }
        double FadeInLength { get; set; }
        double FadeOutLength { get; set; }
    }
}
