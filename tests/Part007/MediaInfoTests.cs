using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Syromex.Common;
using Syromex.COM;
using Syromex.Multimedia;
using Syromex.Multimedia.Interfaces;
using Xunit;

namespace Tests.Part007
{
    /// <summary>
    /// Probe results as the decode engine reports them: one program of 60 s with its video, audio
    /// and subtitle stream lists, each video or audio description behind a native pointer.
    /// </summary>
    class Probe : IMediaInfo, IProgramInfos, IProgramInfo
    {
        public readonly List<Stream> Video = new List<Stream>(), Audio = new List<Stream>(), SubPic = new List<Stream>();
        public uint GetFourCC() { return 0x3456504d; }
        public string GetFileName() { return "clip.mp4"; }
        public string GetDescription() { return "MPEG-4"; }
        public double GetMediaLength() { return 60; }
        public int GetBitrate() { return 1200; }
        public IProgramInfos GetPrograms() { return this; }
        public int GetCount() { return 1; }
        public IProgramInfo GetItem(int index) { return this; }
        public int GetID() { return 7; }
        public int GetVideoStreamInfos(out IStreamInfos streams) { streams = new StreamList(Video); return 0; }
        public int GetAudioStreamInfos(out IStreamInfos streams) { streams = new StreamList(Audio); return 0; }
        public int GetSubPicStreamInfos(out IStreamInfos streams) { streams = new StreamList(SubPic); return 0; }
    }

    class StreamList : IStreamInfos
    {
        readonly List<Stream> list;
        public StreamList(List<Stream> list) { this.list = list; }
        public int GetCount() { return list.Count; }
        public IStreamInfo GetItem(int index) { return list[index]; }
    }

    class Stream : IStreamInfo
    {
        public AV_STREAM_TYPE Type; public int Id; public IntPtr Info;
        public Stream(AV_STREAM_TYPE type, int id, object info)
        {
            Type = type; Id = id;
            if (info != null) { Info = Marshal.AllocHGlobal(Marshal.SizeOf(info)); Marshal.StructureToPtr(info, Info, false); }
        }
        public new AV_STREAM_TYPE GetType() { return Type; }
        public int GetID() { return Id; }
        public uint GetFourCC() { return 0; }
        public string GetName() { return "codec"; }
        public string GetDescription() { return "codec description"; }
        public double GetLength() { return 60; }
        public int GetBitRate() { return 128; }
        public IntPtr GetAudioInfo() { return Info; }
        public IntPtr GetVideoInfo() { return Info; }
        public string GetLanguageDesc() { return "eng"; }
    }

    class DemuxedSubtitle : OSP.Media.Demux.IDemuxStreams, A.IDemuxedStream
    {
        public int GetCount() { return 1; }
        public A.IDemuxedStream GetStream(int index) { return this; }
        public A.MediaStreamType GetStreamType() { return A.MediaStreamType.DB; }
        public int GetId() { return 3; }
        public uint GetFourCC() { return 0; }
        public string GetCodecName() { return "codec"; }
        public string GetCodecDescription() { return "codec description"; }
        public double GetLength() { return 0; }
        public long GetBitrate() { return 0; }
        public IntPtr GetAudioFormat() { return IntPtr.Zero; }
        public IntPtr GetVideoFormat() { return IntPtr.Zero; }
        public string GetLanguage() { return "eng"; }
    }

    public class MediaInfoTests
    {
        static Probe VideoWithSound()
        {
            Probe probe = new Probe();
            probe.Video.Add(new Stream(AV_STREAM_TYPE.VIDEO, 1, new CWSVideoInfo { Width = 640, Height = 360, FrameRate = 25 }));
            probe.Audio.Add(new Stream(AV_STREAM_TYPE.AUDIO, 2, new CWSAudioInfo { SampleRate = 44100, Channels = 2 }));
            return probe;
        }

        [Fact]
        public void Probed_file_gives_its_streams_and_the_decoder_parameters()
        {
            MediaFileInfo info = new MediaFileInfo(VideoWithSound());
            Assert.Equal(60, info.Length);
            Assert.Equal(640, info.DefaultVideoStream.Width);
            Assert.Equal(44100, info.DefaultAudioStream.SampleRate);
            DecParam video = null, audio = null;
            info.GetDecodeParam(ref video, ref audio);
            Assert.Equal(new[] { 7, 1, -1 }, new[] { video.ProgramID, video.Track, video.SubTrack });
            Assert.Equal(new[] { 7, 2, -1 }, new[] { audio.ProgramID, audio.Track, audio.SubTrack });
        }

        [Fact]
        public void Stream_lists_keep_a_slot_per_stream_and_fill_only_their_kind()
        {
            Probe probe = VideoWithSound();
            probe.Video.Add(probe.Audio[0]);
            IMediaVideoInfos videos = new MediaFileInfo(probe).Programs[0].VideoStreams;
            Assert.Equal(2, videos.Count);
            Assert.Equal(360, videos[0].Height);
            Assert.Null(videos[1]);
        }

        [Fact]
        public void A_video_stream_after_an_audio_slot_still_gives_video_decoder_parameters()
        {
            Probe probe = VideoWithSound();
            probe.Video.Insert(0, probe.Audio[0]);
            DecParam video = null, audio = null;
            new MediaFileInfo(probe).GetDecodeParam(ref video, ref audio);
            Assert.Equal(1, video.Track);
        }

        [Fact]
        public void Decoder_parameters_set_by_the_caller_are_kept_and_missing_kinds_stay_null()
        {
            Probe probe = new Probe();
            probe.Audio.Add(new Stream(AV_STREAM_TYPE.AUDIO, 4, new CWSAudioInfo()));
            DecParam video = null, audio = new DecParam { Track = 9 };
            new MediaFileInfo(probe).GetDecodeParam(ref video, ref audio);
            Assert.Null(video);
            Assert.Equal(9, audio.Track);
        }

        [Fact]
        public void Subtitle_kind_is_external_only_for_external_streams()
        {
            Probe probe = VideoWithSound();
            probe.SubPic.Add(new Stream(AV_STREAM_TYPE.SUBPIC_EXTERNAL, 3, null));
            probe.SubPic.Add(new Stream(AV_STREAM_TYPE.SUBPIC_INTERNAL, 5, null));
            MediaFileInfo info = new MediaFileInfo(probe);
            IMediaSubPicInfos subtitles = info.Programs[0].SubPicStreams;
            Assert.Equal(SubPicType.External, subtitles[0].SubPicType);
            Assert.Equal(SubPicType.Internal, subtitles[1].SubPicType);
            DecParam video = null, audio = null;
            info.GetDecodeParam(ref video, ref audio);
            Assert.Equal(3, video.SubTrack);
        }

        [Fact]
        public void Subtitle_without_a_subtitle_description_takes_the_codec_name()
        {
            Assert.Equal("codec", new A.SubtitleStreamInfoCollection(new DemuxedSubtitle())[0].CodecName);
        }
    }
}
