/*
 * Declares plain data classes with public fields for command messages. AirCommand<T> pairs a
 * command name and session number with parameters of a Params subtype. Metrics holds a count with
 * physical and purgeable sizes; AssetMetrics is itself a Metrics and adds one per category, with
 * media and photo split further. ReadyForSync carries DataclassAnchors strings and a DeviceInfo
 * holding a byte array.
 */
using System;
using System.Reflection;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols.ATCCommands
{
    /// <summary>
    /// T is limited to Params subclasses, so MediaMetrics, PhotoMetrics, DataclassAnchors and
    /// DeviceInfo can appear only nested inside another parameter class.
    /// </summary>
    [Obfuscation]
    internal class AirCommand<T> where T : Params
    {
        public string Command;
        public T Params;
        public Int32 Session;
    }

    [Obfuscation]
    internal abstract class Params
    {
    }

    [Obfuscation]
    internal class Metrics : Params
    {
        public Int32 _Count;
        public Int64 _PhysicalSize;
        public Int64 _PurgeableSize;
    }

    [Obfuscation]
    internal class AssetMetrics : Metrics
    {
        public Metrics Application;
        public Metrics Book;
        public Metrics Data;
        public MediaMetrics Media;
        public PhotoMetrics Photo;
        public Metrics Ringtone;
        public Metrics VoiceMemo;
        public Metrics Logs;
        public Metrics Proofing;
        public Metrics UserData;
    }

    [Obfuscation]
    internal class MediaMetrics
    {
        public Metrics Audiobook;
        public Metrics Movie;
        public Metrics Music;
        public Metrics MusicVideo;
        public Metrics Podcast;
        public Metrics TVEpisode;
        public Metrics iTunesU;
        public Metrics HomeVideo;
    }

    [Obfuscation]
    internal class PhotoMetrics
    {
        public Metrics CameraRoll;
        public Metrics Photo;
    }

    [Obfuscation]
    internal class ReadyForSync : Params
    {
        public DataclassAnchors DataclassAnchors;
        public DeviceInfo DeviceInfo;
    }

    [Obfuscation]
    internal class DataclassAnchors
    {
        public String Book;
        public String Data;
        public String Media;
        public String Photo;
        public String Ringtone;
        public String VoiceMemo;
    }

    [Obfuscation]
    internal class DeviceInfo
    {
        public Byte[] Grappa;
    }
}
