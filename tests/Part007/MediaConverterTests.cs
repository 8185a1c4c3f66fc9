using System;
using System.Collections.Generic;
using Syromex.Common;
using Syromex.COM;
using Syromex.Multimedia;
using Syromex.Multimedia.Interfaces;
using Xunit;

namespace Tests.Part007
{
    /// <summary>
    /// The converter engine as MediaConverter drives it; it keeps the progress callback.
    /// </summary>
    class Engine : IMediaConverterEx, IDecMgrExBase, IEncodeCtrlBase, IMediaSetting
    {
        public ConverterCallback Callback;
        public object GetDecMgrExBaseInterface() { return this; }
        public IEncodeCtrlBase GetEncodeCtrlBaseInterface() { return this; }
        public void BeginConfigConverterWorkTask() { }
        public void SetWorktaskType(AV_WORKTASK_TYPE type) { }
        public void SetCallBack(ConverterCallback callback, IntPtr context) { Callback = callback; }
        public void ConfirmDecMgrSetting() { }
        public void ConfirmEncMgrSetting() { }
        public IMediaStream GetDecoderStream(int index) { return null; }
        public void SetInputStream(int index, IMediaStream stream) { }
        public ISinkMediaStream GetSinkStream(int index) { return null; }
        public void SetOutputStream(int index, ISinkMediaStream stream) { }
        public void EndConfigConverterWorkTask() { }
        public int StartWorkTask() { return 0; }
        public int PauseWorkTask() { return 0; }
        public int ResumeWorkTask() { return 0; }
        public int StopWorkTask() { return 0; }
        public void SetMultiSourceModel(MULTI_SOURCE_MODEL model) { }
        public readonly List<string> Sources = new List<string>();
        public IntPtr AddSource(string fileName, IComFileProvider source, DEC_MODEL mode, SOURCE_TYPE sourceType) { Sources.Add(fileName); return new IntPtr(1); }
        public IMediaInfo GetMediaInfo(IntPtr source) { return null; }
        public void SelectStream(IntPtr source, int track, bool select, int streamIndex) { }
        public IMediaSetting GetMediaSettingInterace(IntPtr source) { return this; }
        public void RemoveAllTrimSegments() { }
        public void AddTrimSegment(out STrimSegment added, STrimSegment segment, bool start, bool end) { added = segment; }
        public void SetOutputFormat(uint fourCC) { }
        public void SetOutputStorage(IComDirectoryConsumer storage) { }
        public void SetOutputFile(string fileName) { }
        public void AddChannel(int streamIndex, ref EncodeParam param, IntPtr reserved) { }
        public void SetDisplayResulotion(int streamIndex, int x, int y) { }
        public void SetFileDurationLimitation(uint limit) { }
        public void SetFileSizeLimitation(uint limit) { }
        public int GetResultFileCount() { return 0; }
        public string GetResultFile(int index) { return null; }
    }

    public class MediaConverterTests
    {
        /// <summary>
        /// A converter with nothing to encode. Its finalizer would release the engine as a COM
        /// object, which this managed engine is not, so it is kept from running.
        /// </summary>
        static MediaConverter Converter(Engine engine)
        {
            WSInterfaceFactory.RegisterClass(mmids.CLSID_CMediaConverterEx, () => engine);
            MediaConverter converter = new MediaConverter();
            GC.SuppressFinalize(converter);
            converter.EncodeParams.Param = new EncodeParam { VideoDisable = true, AudioDisable = true };
            return converter;
        }

        [Fact]
        public void Conversion_reports_growing_percent_of_the_clip_and_its_end()
        {
            Engine engine = new Engine();
            MediaConverter converter = Converter(engine);
            List<string> seen = new List<string>();
            converter.ProgressChanged += (sender, e) => seen.Add(e.Step == MediaEncodingStep.Encoding ? "Encoding " + e.Percent : e.Step.ToString());
            Assert.Equal(0, converter.Start());
            // No source has a length, so 180 s is the base: 90 s is 50 %.
            Assert.Equal(0, engine.Callback(ConverterMessage.PROGRESSUPDATE, 900000000, IntPtr.Zero, IntPtr.Zero));
            engine.Callback(ConverterMessage.PROGRESSUPDATE, 900000000, IntPtr.Zero, IntPtr.Zero);
            engine.Callback(ConverterMessage.VIEWDRAWAFRAM, 0, IntPtr.Zero, IntPtr.Zero);
            engine.Callback(ConverterMessage.PROGRESSUPDATE, 2000000000, IntPtr.Zero, IntPtr.Zero);
            engine.Callback(ConverterMessage.TASKFINISH, 0, IntPtr.Zero, IntPtr.Zero);
            Assert.Equal(new[] { "Encoding 50", "Encoding 100", "Finished" }, seen);
        }

        [Fact]
        public void Without_a_clip_range_every_added_source_is_converted()
        {
            Engine engine = new Engine();
            MediaConverter converter = Converter(engine);
            converter.AddSource("part1.mp4", DEC_MODEL.Inner, SOURCE_TYPE.ST_CLIP);
            converter.AddSource("part2.mp4", DEC_MODEL.Inner, SOURCE_TYPE.ST_CLIP);
            Assert.Equal(0, converter.Start());
            Assert.Equal(new[] { "part1.mp4", "part2.mp4" }, engine.Sources);
        }

        [Fact]
        public void A_handler_that_cancels_asks_the_engine_to_stop()
        {
            Engine engine = new Engine();
            MediaConverter converter = Converter(engine);
            converter.ProgressChanged += (sender, e) => e.Cancel = true;
            converter.Start();
            Assert.Equal(1, engine.Callback(ConverterMessage.FILE_EXCEPTION, 0, IntPtr.Zero, IntPtr.Zero));
        }

        [Fact]
        public void Without_an_engine_the_converter_cannot_be_made()
        {
            WSInterfaceFactory.RegisterClass(mmids.CLSID_CMediaConverterEx, () => new object());
            CreateInterfaceException error = Assert.Throws<CreateInterfaceException>(() => new MediaConverter());
            Assert.Equal(unchecked((int)0x80004002), error.ErrorCode);
        }
    }
}
