using System;
using System.IO;
using System.Text;
using Xunit;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.COM;

namespace Tests.Part022
{
    public class MediaEntryTests
    {
        // A mono 16-bit PCM WAV file of 0.1 s at 8000 Hz.
        private static byte[] MakeWav()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            int data = 1600;
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + data); w.Write(Encoding.ASCII.GetBytes("WAVE"));
            w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data); w.Write(new byte[data]);
            return ms.ToArray();
        }

        [Fact]
        public void TagFileIsReadFromTheCallersStreamAndUnknownDataGivesNull()
        {
            using (var stream = new MemoryStream(MakeWav()))
            {
                var file = NanoCommonMethods.CreateTagFile("song.wav", stream);
                Assert.NotNull(file);
                Assert.Equal(8000, file.Properties.AudioSampleRate);
                Assert.Equal(100, (int)Math.Round(file.Properties.Duration.TotalMilliseconds));
                Assert.True(stream.CanRead);
            }
            using (var stream = new MemoryStream(new byte[64]))
            {
                Assert.Null(NanoCommonMethods.CreateTagFile("song.wav", stream));
            }
        }

        [Fact]
        public void ExtensionValueIsTheHexOfTheUpperCaseExtensionAndASpace()
        {
            // "MP3 " is 4D 50 33 20.
            Assert.Equal(0x4D503320L, NanoCommonMethods.GetExtensionValue("Music/F01/abcd.mp3"));
            Assert.Equal(0x4D344120L, new iPodMedia { Path = "x.m4a" }.Extension);
        }

        [Fact]
        public void MediaKindFollowsTheExtensionAndRejectsOthers()
        {
            Assert.Equal("AAC", NanoCommonMethods.GetMediaKind(".M4B"));
            Assert.Equal("MPEG-4 Video File", NanoCommonMethods.GetMediaKind(".mp4", true));
            Assert.Throws<ArgumentException>(() => NanoCommonMethods.GetMediaKind(".ogg"));
        }

        [Fact]
        public void AudioFormatGroupsExtensionsAndFallsBackToMp3()
        {
            Assert.Equal(701, new iPodMedia { Path = "a.AIF" }.AudioFormat);
            Assert.Equal(502, new iPodMedia { Path = "a.m4v" }.AudioFormat);
            Assert.Equal(301, new iPodMedia { Path = "a.mp3" }.AudioFormat);
            Assert.Equal(301, new iPodMedia { Path = "a.ogg" }.AudioFormat);
        }

        [Fact]
        public void OnlyMusicAndMusicVideoAreShuffledWithoutABookmark()
        {
            var music = new iPodMedia { NanoType = NanoMediaType.MusicVideo };
            Assert.Equal(0, music.RememberBookmark);
            Assert.Equal(0, music.ExcludeFromShuffle);
            var book = new iPodMedia { NanoType = NanoMediaType.Audiobook };
            Assert.Equal(1, book.RememberBookmark);
            Assert.Equal(1, book.ExcludeFromShuffle);
        }

        [Fact]
        public void SampleCountComesFromMillisecondsAndRate()
        {
            var media = new iPodMedia { Duration = 180000, SampleRate = 44100 };
            Assert.Equal(7938000L, media.SampleTimes);
        }
    }
}
