using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Syromex.Multimedia;
using Syromex.Multimedia.Converter;
using Syromex.Multimedia.Interfaces;
using Syromex.QCom;
using WS.VideoConverter;
using Xunit;

namespace Tests.Part034
{
    public class ConverterSetupTests
    {
        [Fact]
        public void Converter_set_up_for_a_transfer_gives_the_engine_its_encode_parameters()
        {
            using (RemoteMediaConverter converter = new RemoteMediaConverter())
            {
                IMediaEncodeParams encode = converter.EncodeParams;
                encode.FileFourCC = 0x34706d;
                encode.VideoEncodeParams.Width = 640;
                encode.VideoEncodeParams.ZoomMode = VideoZoomMode.ResizeTo4_3;
                encode.DisableAudio = true;
                encode.MetaInfo.Title = "Song";
                EncodeParam param = ((MediaEncodeParams)encode).ToEncodeParam();
                Assert.Equal(0x34706du, param.FourCC);
                Assert.Equal(640, param.Video.Width);
                Assert.Equal(VideoZoomMode.ResizeTo4_3, param.Video.ResizeStyle);
                Assert.True(param.AudioDisable);
                Assert.Equal("Song\0", new string(param.metaDataInfo.Title));
                Assert.Equal(new System.Drawing.Size(640, 0), converter.OutputVideoSize);
                // Nothing runs before Start, so the controls fail and the split list is empty.
                Assert.Equal(unchecked((int)0x80004005), converter.Pause());
                Assert.Equal(0, converter.SplitParams.TargetCount);
            }
        }

        [Fact]
        public void Decode_parameters_left_at_their_defaults_let_the_decoder_choose()
        {
            VideoDecodeParams video = new VideoDecodeParams();
            Assert.Null(video.GetDecParam());
            video.SubStreamID = 3;
            DecParam param = video.GetDecParam();
            Assert.Equal(new[] { 0, 0, 3 }, new[] { param.ProgramID, param.Track, param.SubTrack });
            AudioDecodeParams audio = new AudioDecodeParams { StreamID = 2 };
            Assert.Equal(2, audio.GetDecParam().Track);
        }

        [Fact]
        public void Watermark_is_handed_over_only_with_an_image_and_some_opacity()
        {
            using (Watermark watermark = new Watermark())
            {
                watermark.Image = new MarshalBitmapData { Width = 3, Height = 2, Stride = 12, PixelFormat = (int)PixelFormat.Format24bppRgb, Bits = new byte[24] };
                WatermarkParam param = new WatermarkParam();
                watermark.AssignTo(ref param);
                Assert.Equal(IntPtr.Zero, param.lpbi);
                watermark.Opacity = 50;
                watermark.Image.Bits[23] = 7;
                watermark.AssignTo(ref param);
                BITMAPINFOHEADER header = (BITMAPINFOHEADER)Marshal.PtrToStructure(param.lpbi, typeof(BITMAPINFOHEADER));
                Assert.Equal(24, header.biBitCount);
                Assert.Equal(24, header.biSizeImage);
                Assert.Equal(7, Marshal.ReadByte(param.lpBits, 23));
            }
        }

        [Fact]
        public void Watermark_whose_image_lost_its_pixels_hands_over_no_pixel_pointer()
        {
            using (Watermark watermark = new Watermark { Opacity = 50 })
            {
                watermark.Image = new MarshalBitmapData { Width = 3, Height = 2, Stride = 12, PixelFormat = (int)PixelFormat.Format24bppRgb, Bits = new byte[24] };
                WatermarkParam param = new WatermarkParam();
                watermark.AssignTo(ref param);
                watermark.Image.Bits = new byte[0];
                watermark.AssignTo(ref param);
                Assert.Equal(IntPtr.Zero, param.lpBits);
            }
        }
    }
}
