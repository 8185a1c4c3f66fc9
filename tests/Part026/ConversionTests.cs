using System;
using System.Drawing;
using System.Xml;
using ZALRELIN.Conversion;
using ZALRELIN.Device;
using Xunit;

namespace Tests.Part026
{
    public class ConversionTests
    {
        [Fact]
        public void Encode_parameters_for_a_phone_follow_the_media_type_and_its_screen()
        {
            IEncodeParams video = EPEncodeParams.Build(new Size(240, 320), MediaType.Video, MobilePlatformID.iOS);
            Assert.Equal(320, video.VideoWidth);
            Assert.Equal(240, video.VideoHeight);
            Assert.Equal(230400, video.VideoBitrate);
            Assert.Equal(".mp4", video.FormatExt);
            Assert.Equal((uint)('m' | 'p' << 8 | '4' << 16 | 'v' << 24), video.VideoEncoder);
            Assert.NotEqual(0u, video.AudioEncoder);

            // A small screen keeps the lowest bitrate; no screen size gives 320 x 240.
            Assert.Equal(90000, EPEncodeParams.Build(new Size(100, 100), MediaType.Video, MobilePlatformID.All).VideoBitrate);
            Assert.Equal(320, EPEncodeParams.Build(Size.Empty, MediaType.Movie, MobilePlatformID.All).VideoWidth);

            IEncodeParams music = EPEncodeParams.Build(new Size(240, 320), MediaType.Music, MobilePlatformID.All);
            Assert.Equal(0u, music.VideoEncoder);
            Assert.Equal(music.AudioEncoder, music.FileFourCC);
            Assert.Equal(44100, music.SampleRate);

            IEncodeParams photo = EPEncodeParams.Build(new Size(240, 320), MediaType.Pictures, MobilePlatformID.WindowsPhone);
            Assert.Equal(".jpg", photo.FormatExt);
            Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, photo.ImageFormat);
        }

        [Fact]
        public void Conversion_settings_saved_to_a_task_file_load_back_with_their_encode_parameters()
        {
            IEncodeParams encode = EPEncodeParams.Build(new Size(480, 800), MediaType.Video, MobilePlatformID.Android);
            encode.MaxDuration = TimeSpan.FromSeconds(30);
            ConvertSettings settings = new ConvertSettings(encode);
            // A maximum duration becomes a trim from the start.
            Assert.Equal(0.0, settings.ClipStartTime);
            Assert.Equal(30.0, settings.ClipLength);
            settings.OutputLocation = "/tmp/out";
            settings.FadeInLength = 1.5;

            XmlDocument doc = new XmlDocument();
            XmlElement node = (XmlElement)doc.AppendChild(doc.CreateElement("ConvertSettings"));
            settings.SaveToXml(node);
            ConvertSettings loaded = new ConvertSettings(node);

            Assert.Equal("/tmp/out", loaded.OutputLocation);
            Assert.Equal(1.5, loaded.FadeInLength);
            Assert.Equal(0.0, loaded.ClipLength);
            Assert.Equal(encode.VideoEncoder, loaded.EncodeParams.VideoEncoder);
            Assert.Equal(encode.AudioEncoder, loaded.EncodeParams.AudioEncoder);
            Assert.Equal(800, loaded.EncodeParams.VideoWidth);
            Assert.Equal(EPVideoResizeStyle.LetterBox, loaded.EncodeParams.ResizeStyle);
            Assert.Equal(TimeSpan.FromSeconds(30), loaded.EncodeParams.MaxDuration);

            // A copy has its own encode parameters.
            ConvertSettings copy = new ConvertSettings((IConvertSettings)loaded);
            copy.EncodeParams.VideoWidth = 1;
            Assert.Equal(800, loaded.EncodeParams.VideoWidth);
        }
    }
}
