using System;
using System.Collections.Generic;
using System.Text;
using ZALRELIN;
using ZALRELIN.Device;
using System.Threading;
using System.IO;
using TagLib;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using Syromex.COM;

namespace A
{
    public class MediaConvertTask : ITK
    {
        /// <summary>
        /// Holds a single element unless the collection constructor is used. InitializeEncoder
        /// enumerates it in order to build the timeline, and FinishSuccessfulConversion enumerates
        /// it again to delete files.
        /// </summary>
        private ICollection<IDataSource> sources;
        private PQI settings;
        private IRemoteMediaConverter encoder;
        private IDataTarget outputFile;
        /// <summary>
        /// The collection constructor leaves this null because it only sets outputFile. Every other
        /// constructor derives it, and it is later used for free-space checks and for removing
        /// partial output.
        /// </summary>
        private string outputPath;
        /// <summary>
        /// Exists only while WaitForEncoder runs. The callback, AB and the liveness check set it to
        /// end the wait, and it is nulled once the wait ends so that late signals skip it.
        /// </summary>
        private AutoResetEvent doneEvent;
        private DateTime startTime;
        private bool succeeded;
        /// <summary>
        /// Only CheckFreeSpace assigns this, with OQI.BB, when disk space is short. Otherwise it
        /// keeps its default value.
        /// </summary>
        private OQI failReason;
        /// <summary>
        /// This is the only constructor that checks neither Merge nor outputPath, and the only one
        /// that adds the task to taskRegistry.
        /// </summary>
        public MediaConvertTask(ICollection<IDataSource> sources, IDataTarget outputFile, PQI settings)
        {
            this.sources = sources;
            this.outputFile = outputFile;
            this.settings = settings;
            taskRegistry.I(this);
        }

        /// <summary>
        /// Wraps the path in OSK and names the output after the source file, with FormatExt as the
        /// extension, inside OutputLocation. For example, "C:\in\clip.avi" with "mp4" and "D:\out"
        /// gives "D:\out\clip.mp4". Merge settings are rejected.
        /// </summary>
        public MediaConvertTask(string sourcePath, PQI settings)
        {
            this.sources = new IDataSource[] { new OSK(sourcePath) };
            this.settings = settings;
            IEncodeParameters encodeParams = settings.EncodeParams;
            if (!settings.Merge)
            {
                this.outputPath = this.BuildOutputPath(settings.OutputLocation, Path.GetFileName(sourcePath), encodeParams.FormatExt);
                this.outputFile = new VMK(this.outputPath);
            }
            else
            {
                throw new ArgumentException("NQI : Don't accept string when \"Merge\" is setted.");
            }
        }

        /// <summary>
        /// Only the file-name part of a non-empty outputName is used, and its extension is swapped
        /// for FormatExt. A null or empty outputName falls back to source.Filename().
        /// </summary>
        public MediaConvertTask(IDataSource source, string outputName, PQI settings)
        {
            this.sources = new IDataSource[] { source };
            this.settings = settings;
            IEncodeParameters encodeParams = settings.EncodeParams;
            if (!settings.Merge)
            {
                if (!string.IsNullOrEmpty(outputName))
                {
                    this.outputPath = this.BuildOutputPath(settings.OutputLocation, Path.GetFileName(outputName), encodeParams.FormatExt);
                }
                else
                {
                    this.outputPath = this.BuildOutputPath(settings.OutputLocation, source.Filename(), encodeParams.FormatExt);
                }
                this.outputFile = new VMK(this.outputPath);
            }
            else
            {
                throw new ArgumentException("NQI : Don't accept string when \"Merge\" is setted.");
            }
        }

        /// <summary>
        /// Takes the caller's target as it is and reads outputPath from its Filename. This keeps
        /// space checks and cleanup pointed at the same file.
        /// </summary>
        public MediaConvertTask(IDataSource source, IDataTarget outputFile, PQI settings)
        {
            this.sources = new IDataSource[] { source };
            this.settings = settings;
            IEncodeParameters encodeParams = settings.EncodeParams;
            if (!settings.Merge)
            {
                this.outputPath = outputFile.Filename;
                this.outputFile = outputFile;
            }
            else
            {
                throw new ArgumentException("NQI : Don't accept string when \"Merge\" is setted.");
            }
        }

        /// <summary>
        /// Static, so every instance shares one registry.
        /// </summary>
        private static readonly HGK taskRegistry = new VUK();

        /// <summary>
        /// Releases the converter only on an explicit dispose, not on the finalizer path, and then
        /// defers to the base.
        /// </summary>
        protected override void Z(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseEncoder();
            }
            base.Z(disposing);
        }

        /// <summary>
        /// Counts a source as protected when its tag carries a purchase date later than
        /// default(DateTime). A source whose GAB is not positive is never opened. Load or parse
        /// errors are logged and yield false.
        /// </summary>
        public static bool IsDrmFile(IDataSource source)
        {
            TagLib.File abstractMetaFile = null;
            TagLib.Tag tag;
            if (source.GAB > 0L)
            {
                TQI stream;
                try
                {
                    stream = new TQI(source);
                    abstractMetaFile = TagLib.File.Create(stream);
                    tag = abstractMetaFile.GetTag(abstractMetaFile.TagTypes);
                    if (tag != null)
                    {
                        DateTime purchaseDate = tag.PurchaseDate;
                        if (purchaseDate > default(DateTime))
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    StaticFunctions.I("NQI.DRMFile.TagLib Load Error : ", ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Wakes a running WaitForEncoder before the base handling, so the waiting thread does not
        /// stay blocked for up to 10 seconds.
        /// </summary>
        public override void AB()
        {
            AutoResetEvent autoResetEvent = this.doneEvent;
            if (autoResetEvent != null)
            {
                autoResetEvent.Set();
            }
            base.AB();
        }

        /// <summary>
        /// Nulls the field before releasing, so a second call or a call made during release does
        /// nothing. Progress is detached so that no more callbacks reach this task. Release errors
        /// are logged and swallowed.
        /// </summary>
        private void ReleaseEncoder()
        {
            if (this.encoder != null)
            {
                IRemoteMediaConverter dqm = this.encoder;
                this.encoder = null;
                try
                {
                    dqm.Progress = null;
                    BKK.I(dqm);
                }
                catch (Exception ex)
                {
                    StaticFunctions.I(ex);
                }
            }
        }

        /// <summary>
        /// Adds a dot only when the extension lacks one. ("movie.avi", "mp4") and ("movie.avi",
        /// ".mp4") both give "movie.mp4". A null or empty extension gives "movie".
        /// </summary>
        private string BuildOutputPath(string folder, string sourceName, string extension)
        {
            string text = Path.GetFileNameWithoutExtension(sourceName);
            if (!string.IsNullOrEmpty(extension) && extension.Length > 0 && extension[0] != '.')
            {
                text += "." + extension;
            }
            else
            {
                text += extension;
            }
            return Path.Combine(folder, text);
        }

        /// <summary>
        /// Requires a container FourCC and at least one of video or audio. Enabled video needs a
        /// frame rate and bitrate. Enabled audio needs a sample rate, bitrate and channel count.
        /// </summary>
        private bool IsValid(IEncodeParameters encodeParams)
        {
            if (encodeParams.FileFourCC == 0u)
            {
                return false;
            }
            if (encodeParams.VideoEncoder == 0u && encodeParams.AudioEncoder == 0u)
            {
                return false;
            }
            if (encodeParams.VideoEncoder != 0u)
            {
                if (encodeParams.FrameRate == 0.0 || encodeParams.VideoBitrate == 0)
                {
                    return false;
                }
            }
            return encodeParams.AudioEncoder == 0u || (encodeParams.SampleRate != 0.0 && encodeParams.AudioBitrate != 0 && encodeParams.Channel != 0);
        }

        /// <summary>
        /// Takes the maximum width and height independently across clips, so the result may match
        /// no single clip. For example, 1280x720 and 720x1280 give 1280x1280. The result stays
        /// Size.Empty when there is no converter or no clip has video info.
        /// </summary>
        private Size GetLargestVideoSize(IRemoteMediaConverter job)
        {
            Size empty = Size.Empty;
            if (job != null)
            {
                if (job.Sources.BB > 0)
                {
                    for (int i = 0; i < job.Sources.BB; i++)
                    {
                        IConvertSource clip = job.Sources.get_CB(i);
                        MZM videoInfo = clip.VideoInfo;
                        if (videoInfo != null)
                        {
                            Size size = new Size(videoInfo.Width, videoInfo.Height);
                            if (size.Width > empty.Width)
                            {
                                empty.Width = size.Width;
                            }
                            if (size.Height > empty.Height)
                            {
                                empty.Height = size.Height;
                            }
                        }
                    }
                }
            }
            return empty;
        }

        /// <summary>
        /// GetLargestVideoSize reads this.encoder, so this must run after the sources are added,
        /// which is why InitializeEncoder calls it last.
        /// </summary>
        private void ApplyEncodeParams(IMediaEncodeParams outputParams, IEncodeParameters encodeParams)
        {
            outputParams.FileFourCC = encodeParams.FileFourCC;
            outputParams.UseTwoPass = false;
            outputParams.DisableVideo = (encodeParams.VideoEncoder == 0u);
            if (encodeParams.VideoEncoder != 0u)
            {
                IVideoEncodeParams videoParams = outputParams.VideoEncodeParams;
                videoParams.FourCC = encodeParams.VideoEncoder;
                videoParams.FrameRate = encodeParams.FrameRate;
                videoParams.Compression = UAN.I;
                videoParams.BitsDepth = 12;
                videoParams.Bitrate = encodeParams.VideoBitrate;
                Size size = this.GetLargestVideoSize(this.encoder);
                // The kept resolution applies only when a source size is known. A requested size
                // is used only if the largest source is at least that big on both axes, so the
                // output is never upscaled. For example, sources of 1920x1080 with 640x480
                // requested give 640x480, while sources of 320x240 with the same request stay
                // 320x240.
                if (encodeParams.KeepOriginalResolution && size.Width > 0 && size.Height > 0)
                {
                    videoParams.Width = size.Width;
                    videoParams.Height = size.Height;
                }
                else if (encodeParams.VideoWidth > 0 && encodeParams.VideoHeight > 0
                    && size.Width >= encodeParams.VideoWidth && size.Height >= encodeParams.VideoHeight)
                {
                    videoParams.Width = encodeParams.VideoWidth;
                    videoParams.Height = encodeParams.VideoHeight;
                }
                else
                {
                    videoParams.Width = size.Width;
                    videoParams.Height = size.Height;
                }
                videoParams.InterpolationMode = encodeParams.Interpolation;
                videoParams.ZoomMode = encodeParams.ResizeStyle;
                videoParams.Norm = encodeParams.TVNorm;
                videoParams.MpegFormat = encodeParams.MPEGFormat;
                videoParams.UseVBR = encodeParams.VideoVBR;
                // The VBR ceiling is twice the target, so 1000 becomes 2000. Audio follows the
                // same rule below.
                videoParams.MaxBitrate = encodeParams.VideoBitrate * 2;
                videoParams.Aspect = AspectRatio.Z;
                videoParams.FieldEnc = false;
            }
            outputParams.DisableAudio = (encodeParams.AudioEncoder == 0u);
            // Audio fields are written even when DisableAudio is true. Their values then come from
            // a zero encoder.
            IAudioEncodeParams audioParams = outputParams.AudioEncodeParams;
            audioParams.FourCC = encodeParams.AudioEncoder;
            audioParams.SampleRate = encodeParams.SampleRate;
            audioParams.Bitrate = encodeParams.AudioBitrate;
            audioParams.Channels = encodeParams.Channel;
            audioParams.UseVBR = encodeParams.AudioVBR;
            audioParams.MaxBitrate = encodeParams.AudioBitrate * 2;
            audioParams.BitsPerSample = 16;
        }

        /// <summary>
        /// Creates a converter and wires progress to this task. When there is a target object,
        /// output goes through an NMK wrapper; otherwise the output directory is created on disk.
        /// </summary>
        private void InitializeEncoder()
        {
            this.encoder = AQM.I();
            this.encoder.Progress = new MediaConvertTask.EncoderCallback(this);
            if (this.outputFile != null)
            {
                this.encoder.OutputFile = this.outputPath;
                this.encoder.OutputStorage = new NMK(null, this.outputFile);
            }
            else
            {
                FileInfo fileInfo = new FileInfo(this.outputPath);
                if (!fileInfo.Directory.Exists)
                {
                    fileInfo.Directory.Create();
                }
                this.encoder.OutputFile = this.outputPath;
            }
            // Holds the start offset of the next clip. With more than one source, clips are placed
            // back to back, so lengths of 30 and 45 give offsets of 0, 30 and 75. A single source
            // always starts at 0.
            double num = 0.0;
            if (this.sources != null)
            {
                using (IEnumerator<IDataSource> enumerator = this.sources.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        IDataSource current = enumerator.Current;
                        HJL sourceInfo = current.VF();
                        string text = string.Empty;
                        string sourcePath = sourceInfo != null ? sourceInfo.SG : null;
                        IConvertSource clip;
                        // An existing local path is handed to the converter directly. Any other
                        // source is streamed through a PMK wrapper under the BE name, which is
                        // empty when there is no info.
                        if (!string.IsNullOrEmpty(sourcePath) && File.Exists(sourcePath))
                        {
                            clip = this.encoder.Sources.I(sourcePath, DecodeModel.Z, num);
                        }
                        else
                        {
                            if (sourceInfo != null)
                            {
                                text = sourceInfo.BE;
                            }
                            clip = this.encoder.Sources.I(text, new PMK(text, current), DecodeModel.Z, num);
                        }
                        if (this.sources.Count > 1)
                        {
                            num += clip.TimeLength;
                        }
                    }
                }
            }
            // A clip window is applied only for a positive length.
            if (this.settings.ClipLength > 0.0)
            {
                this.encoder.ClipTime = new EncodeClipTime(this.settings.ClipStartTime, this.settings.ClipLength);
            }
            // Each fade is applied only when it is non-negative, so a negative value leaves the
            // converter's own setting in place.
            if (this.settings.FadeInLength >= 0.0)
            {
                this.encoder.FadeParams.FadeInLength = this.settings.FadeInLength;
            }
            if (this.settings.FadeOutLength >= 0.0)
            {
                this.encoder.FadeParams.FadeOutLength = this.settings.FadeOutLength;
            }
            IMediaEncodeParams outputParams = this.encoder.EncodeParams;
            this.ApplyEncodeParams(outputParams, this.settings.EncodeParams);
        }

        /// <summary>
        /// Returns true only when the converter implements IComObjectAlive and IsAlive returns 0. A
        /// converter without that interface counts as dead, which fails the wait after its first
        /// 10-second timeout. COM errors are logged and also yield false.
        /// </summary>
        private bool IsEncoderAlive()
        {
            bool result = false;
            try
            {
                IComObjectAlive comObjectAlive = this.encoder as IComObjectAlive;
                if (comObjectAlive != null)
                {
                    result = (comObjectAlive.IsAlive() == 0);
                }
            }
            catch (COMException ex)
            {
                StaticFunctions.I(ex);
            }
            return result;
        }

        /// <summary>
        /// Fails the task when the output drive has less space than the converter's estimate, or
        /// less than 1 MiB (1024 × 1024 bytes). Any exception, for example a path with no root, is
        /// swallowed so that this check never throws.
        /// </summary>
        private void CheckFreeSpace()
        {
            if (this.encoder != null)
            {
                try
                {
                    DriveInfo driveInfo = new DriveInfo(Path.GetPathRoot(this.outputPath));
                    if (driveInfo.AvailableFreeSpace < this.encoder.EncodeParams.EstimateDiskSpace)
                    {
                        this.failReason = OQI.BB;
                        this.MarkFailed();
                    }
                    else
                    {
                        if (driveInfo.AvailableFreeSpace < 1048576L)
                        {
                            this.failReason = OQI.BB;
                            this.MarkFailed();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The event is created before Start so that a callback arriving at once can already find
        /// it.
        /// </summary>
        private bool WaitForEncoder()
        {
            this.doneEvent = new AutoResetEvent(false);
            int startResult = ((IMediaConvertControl)this.encoder).Start();
            if (startResult == 0)
            {
                bool flag;
                // Waits in 10-second slices. After each timeout the liveness check decides whether
                // to keep waiting. A dead converter marks the task failed and ends the loop.
                do
                {
                    if (this.doneEvent != null)
                    {
                        flag = this.doneEvent.WaitOne(10000, false);
                    }
                    else
                    {
                        break;
                    }
                    if (!flag)
                    {
                        bool alive = this.IsEncoderAlive();
                        if (!alive)
                        {
                            this.MarkFailed();
                            this.doneEvent.Set();
                            flag = true;
                        }
                    }
                }
                while (!flag);
            }
            else
            {
                this.MarkFailed();
            }
            // Closes and nulls the event so that later SetResult or AB calls skip it.
            AutoResetEvent autoResetEvent = this.doneEvent;
            if (autoResetEvent != null)
            {
                autoResetEvent.Close();
                this.doneEvent = null;
            }
            // When RB is set, the converter is only detached and stopped. Otherwise it is
            // released, and a successful result is checked once more against the remaining disk
            // space.
            if (base.RB)
            {
                this.encoder.Progress = null;
                ((IMediaConvertControl)this.encoder).Stop();
            }
            else
            {
                this.ReleaseEncoder();
                if (base.WF)
                {
                    this.CheckFreeSpace();
                }
            }
            return base.WF;
        }

        /// <summary>
        /// Invalid parameters fail the task before any converter is made. Otherwise each stage
        /// posts a status message, and any exception marks the task failed and is traced.
        /// </summary>
        private bool RunConversion()
        {
            bool result = false;
            this.succeeded = false;
            base.XE("Preparing...", 0);
            if (this.IsValid(this.settings.EncodeParams))
            {
                try
                {
                    base.XE("Initializing encoder...", 0);
                    this.ReleaseEncoder();
                    this.InitializeEncoder();
                    base.XE("Loading file...", 0);
                    this.CheckFreeSpace();
                    base.XE("Converting...", 0);
                    result = this.WaitForEncoder();
                    this.succeeded = result;
                    // A failed run, or one with RB set, has its partially written output passed to
                    // BOK.I with 3. Errors from that call are ignored.
                    if (!result || base.RB)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(this.outputPath))
                            {
                                BOK.I(this.outputPath, 3);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.MarkFailed();
                    Trace.TraceError(string.Format("A file conversion's file name is: {0}\n    Reason:", this.outputPath) + ex.Message);
                    Trace.Write(ex.StackTrace);
                }
            }
            else
            {
                this.MarkFailed();
            }
            return result;
        }

        protected override bool I(object state)
        {
            // Recorded for GetRemainingTime, which treats a default value as not started.
            this.startTime = DateTime.Now;
            return this.RunConversion();
        }

        /// <summary>
        /// Extrapolates linearly from the percent done. For example, VF = 25 after 60 s is 25/60
        /// percent per second, leaving 75 ÷ (25/60) = 180 s. The result is MaxValue before any
        /// progress or start time exists.
        /// </summary>
        public TimeSpan GetRemainingTime()
        {
            if (base.VF > 0)
            {
                DateTime dateTime = this.startTime;
                DateTime dateTime2 = default(DateTime);
                if (dateTime > dateTime2)
                {
                    DateTime now = DateTime.Now;
                    TimeSpan timeSpan = now.Subtract(this.startTime);
                    double totalSeconds = timeSpan.TotalSeconds;
                    return TimeSpan.FromSeconds((double)(100 - base.VF) / (base.VF / totalSeconds));
                }
            }
            return TimeSpan.MaxValue;
        }

        /// <summary>
        /// The finishing steps run only when the base reports a Succeeded status.
        /// </summary>
        protected override void HB(SyncCompletedEventArgs e)
        {
            base.HB(e);
            if (e.Status == FGK.Succeeded)
            {
                this.FinishSuccessfulConversion();
            }
        }

        /// <summary>
        /// Returns true only when a converter exists and its call returns 0. Resume follows the
        /// same rule.
        /// </summary>
        public bool Pause()
        {
            bool result = false;
            if (this.encoder != null)
            {
                result = (this.encoder.Pause() == 0);
            }
            return result;
        }

        public bool Resume()
        {
            bool result = false;
            if (this.encoder != null)
            {
                result = (this.encoder.Resume() == 0);
            }
            return result;
        }

        /// <summary>
        /// Originals are never deleted for merged output. Each source gets up to 3 delete attempts,
        /// with YE(3000) after each failure. A source whose BB() returns null counts as done. The
        /// folder is opened whether or not Merge is set.
        /// </summary>
        private void FinishSuccessfulConversion()
        {
            if (!this.settings.Merge)
            {
                if (this.settings.DeleteOriginalFile)
                {
                    using (IEnumerator<IDataSource> enumerator = this.sources.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            IDataSource current = enumerator.Current;
                            int num = 3;
                            do
                            {
                                try
                                {
                                    MJL sourceFile = current.BB();
                                    if (sourceFile != null)
                                    {
                                        sourceFile.GF();
                                    }
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    StaticFunctions.Z("NQI: Can't delete original file.....", ex);
                                }
                                num--;
                                base.YE(3000);
                            }
                            while (num > 0);
                        }
                    }
                }
            }
            if (this.settings.OpenFolderOnComplete)
            {
                BOK.I(this.OutputPath);
            }
        }

        /// <summary>
        /// Only clears the result flag and does not signal doneEvent. A running wait continues
        /// until the callback or the liveness check ends it.
        /// </summary>
        public void MarkFailed()
        {
            base.WF = false;
        }

        /// <summary>
        /// Called from the converter's callback thread. The flag is written before Set, so the
        /// woken thread reads the final result.
        /// </summary>
        private void SetResult(bool success)
        {
            base.WF = success;
            AutoResetEvent autoResetEvent = this.doneEvent;
            if (autoResetEvent != null)
            {
                autoResetEvent.Set();
            }
        }

        public string OutputPath
        {
            get
            {
                return this.outputPath;
            }
        }

        public OQI FailReason
        {
            get
            {
                return this.failReason;
            }
        }

        /// <summary>
        /// Adapts converter progress into task progress and results. It holds a strong reference to
        /// its owner until ReleaseEncoder detaches it.
        /// </summary>
        private class EncoderCallback : IMediaConvertProgress
        {
            private MediaConvertTask owner;
            public EncoderCallback(MediaConvertTask owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Returns 1 to ask the converter to cancel when a listener sets Cancel, and 0
            /// otherwise. The percentage uses integer division, so 37 of 200 gives 18.
            /// </summary>
            int IMediaConvertProgress.OnProgress(MediaEncodingStep status, int position, int total)
            {
                int result = 0;
                switch (status)
                {
                    case MediaEncodingStep.Progress:
                    case MediaEncodingStep.Encoding:
                        {
                            CancelableProgressChangedEventArgs cancelableProgressChangedEventArgs = new CancelableProgressChangedEventArgs(position * 100 / total, "Converting...");
                            this.owner.JC(cancelableProgressChangedEventArgs);
                            if (cancelableProgressChangedEventArgs.Cancel)
                            {
                                result = 1;
                            }
                            break;
                        }
                    // Aborted, Error and Failed all report failure. Any other step is ignored and
                    // returns 0.
                    case MediaEncodingStep.Aborted:
                        this.owner.SetResult(false);
                        break;
                    case MediaEncodingStep.Error:
                    case MediaEncodingStep.Failed:
                        this.owner.SetResult(false);
                        break;
                    case MediaEncodingStep.Finished:
                        this.owner.SetResult(true);
                        break;
                }
                return result;
            }
        }
    }
}
