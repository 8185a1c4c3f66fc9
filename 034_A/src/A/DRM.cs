/*
 * Wraps one input file as a lazily opened conversion source. Probing the file (LoadStreams) picks
 * one video and one audio stream by the program and stream IDs in videoSelection and
 * audioSelection. PrepareOutputs then builds a decoder with video and audio filter chains shaped
 * by the owner's encode settings. The engine gets streams through the OnStreamRequest callback
 * registered in GC(SAN). When the engine has released both stream handles, the decoder and filters
 * are torn down and rebuilt on the next request. Probe results are cached for the object's
 * lifetime, while decoders and filters are released on dispose, on a DecodeModel change or after
 * both handles are released.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;

namespace A
{
	public class DRM : DisposableBase, IConvertSource, IAudioVideoSource, IVideoStreamSource, IAudioStreamSource
	{
		/// <summary>
		/// The provider stays null here, and that null is what makes OpenFile and PrepareOutputs
		/// use their path-only overloads.
		/// </summary>
		public DRM(XQM I, string Z, DecodeModel AB, double BB)
		{
			this.owner = I;
			this.FileName = Z;
			this.options = AB;
			this.TimeStart = BB;
		}
		public DRM(XQM I, string Z, IEngineFileProvider AB, DecodeModel BB, double CB)
		{
			this.owner = I;
			this.source = AB;
			this.FileName = Z;
			this.options = BB;
			this.TimeStart = CB;
		}
		/// <summary>
		/// Passes the provider to BKK.I and drops the reference, then disposes the decoder and
		/// filters before the base disposal runs.
		/// </summary>
		protected override void GB(bool I)
		{
			BKK.I(this.source);
			this.source = null;
			this.ReleaseOutputs();
			base.GB(I);
		}
		/// <summary>
		/// Any exception is traced and swallowed, so an unreadable file yields null and callers see
		/// it as a source with no streams.
		/// </summary>
		private IProbedMedia OpenFile(DecodeModel I)
		{
			IProbedMedia file = null;
			try
			{
				if (this.source != null)
				{
					file = DZM.I(this.FileName, this.source, default(RCN), I);
				}
				else
				{
					file = DZM.I(this.FileName, default(RCN), I);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
			}
			return file;
		}
		/// <summary>
		/// Probes once and caches the result in mediaInfo. Stream selection runs only while neither
		/// stream has been chosen, so a source that found only audio never looks for video again. A
		/// ProgramID of 0 matches any program, and a StreamID of 0 takes the first stream. For
		/// example, video ProgramID 2 with StreamID 0 picks the first video stream of the program
		/// whose ID is 2. Returns true when the file opened and at least one stream matched.
		/// </summary>
		private bool LoadStreams()
		{
			if (this.mediaInfo == null)
			{
				IProbedMedia file = this.OpenFile(this.DecodeModel);
				if (file != null)
				{
					this.mediaInfo = new PZM(file, this.FileName);
				}
			}
			if (this.mediaInfo != null && this.videoStream == null && this.audioStream == null)
			{
				// This overwrites any value set earlier through the TimeLength setter, but only on
				// the pass that does the selecting.
				this.duration = this.mediaInfo.Length;
				IProgramCollection programs = this.mediaInfo.Programs;
				for (int i = 0; i < programs.Count; i++)
				{
					IProgramDescription program = programs.get_Z(i);
					int id = program.ID;
					if (this.videoStream == null && (this.videoSelection.ProgramID == 0 || this.videoSelection.ProgramID == id))
					{
						// Each stream kind has its own try, so a failure while reading the video
						// collection still lets audio be found in the same program.
						try
						{
							IVideoStreamCollection videoStreams = program.VideoStreams;
							if (videoStreams != null)
							{
								for (int j = 0; j < videoStreams.Count; j++)
								{
									MZM videoStream = videoStreams.get_Z(j);
									if (this.videoSelection.StreamID != 0)
									{
										if (this.videoSelection.StreamID != videoStream.Id)
										{
											continue;
										}
									}
									this.videoStream = videoStream;
									break;
								}
							}
						}
						catch (Exception ex)
						{
							Trace.WriteLine(VSM.I(SRM.I(13), ex));
						}
					}
					if (this.audioStream == null && (this.audioSelection.ProgramID == 0 || this.audioSelection.ProgramID == id))
					{
						try
						{
							IAudioStreamCollection audioStreams = program.AudioStreams;
							if (audioStreams != null)
							{
								for (int k = 0; k < audioStreams.Count; k++)
								{
									NZM audioStream = audioStreams.get_Z(k);
									if (this.audioSelection.StreamID == 0 || this.audioSelection.StreamID == audioStream.Id)
									{
										this.audioStream = audioStream;
										break;
									}
								}
							}
						}
						catch (Exception ex2)
						{
							Trace.WriteLine(VSM.I(SRM.I(70), ex2));
						}
					}
				}
			}
			return this.mediaInfo != null && (this.videoStream != null || this.audioStream != null);
		}
		/// <summary>
		/// Creates the decoder once, passing each selection's StreamSelection, which is null when
		/// the selection is all defaults. A failed decoder leaves both outputs null. Video flows
		/// decoder → VideoResizeFilter → FrameRateConverter, and audio flows decoder →
		/// AudioResampler. Outputs that already exist are reused as they are, so encode settings
		/// changed later reach them only after ReleaseOutputs.
		/// </summary>
		private void PrepareOutputs()
		{
			this.LoadStreams();
			if (this.decoder == null)
			{
				try
				{
					if (this.source != null)
					{
						this.decoder = new CZM(this.FileName, this.source, default(RCN), this.videoSelection.I(), this.audioSelection.I(), this.options);
					}
					else
					{
						this.decoder = new CZM(this.FileName, default(RCN), this.videoSelection.I(), this.audioSelection.I(), this.options);
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(USM.I(SRM.I(127), ex.Message));
				}
			}
			if (this.decoder == null)
			{
				this.videoOutput = null;
				this.audioOutput = null;
				return;
			}
			// Encode settings come from the owner, so every source in the same CRM is shaped to
			// the same target format.
			IMediaEncodeParams settings = this.owner.HC;
			if (!settings.DisableVideo && this.videoStream != null)
			{
				if (this.videoOutput == null)
				{
					IVideoEncodeParams videoFormat = settings.VideoEncodeParams;
					if (this.videoResizer == null)
					{
						this.videoResizer = new VideoResizeFilter(this.decoder);
					}
					Size size = new Size(videoFormat.Width, videoFormat.Height);
					// The resizer is given the target size, interpolation mode and zoom mode from
					// the video encode params.
					this.videoResizer.GC = size;
					this.videoResizer.GC = videoFormat.InterpolationMode;
					this.videoResizer.GC = videoFormat.ZoomMode;
					if (this.frameRateConverter == null)
					{
						this.frameRateConverter = new FrameRateConverter(this.videoResizer);
					}
					this.frameRateConverter.GC = videoFormat.FrameRate;
					this.videoOutput = this.frameRateConverter;
				}
			}
			else
			{
				// Disabling video drops only the output reference; the resizer and rate converter
				// stay alive until ReleaseOutputs.
				this.videoOutput = null;
			}
			if (!settings.DisableAudio && this.audioStream != null)
			{
				if (this.audioOutput == null)
				{
					IAudioEncodeParams audioFormat = settings.AudioEncodeParams;
					if (this.audioResampler == null)
					{
						this.audioResampler = new AudioResampler(this.decoder);
					}
					this.audioResampler.GC = audioFormat.SampleRate;
					this.audioResampler.HC = audioFormat.Channels;
					this.audioOutput = this.audioResampler;
				}
			}
			else
			{
				this.audioOutput = null;
			}
		}
		public void GC(out IVideoStreamSource I, out IAudioStreamSource Z)
		{
			this.PrepareOutputs();
			I = this.videoOutput;
			Z = this.audioOutput;
		}
		/// <summary>
		/// Handles are set to null here without a COM release; their final release happens only in
		/// OnStreamRequest. The decoder is disposed first, then the filters built on it.
		/// </summary>
		private void ReleaseOutputs()
		{
			this.videoOutput = null;
			this.audioOutput = null;
			this.videoHandle = null;
			this.audioHandle = null;
			if (this.decoder != null)
			{
				this.decoder.Dispose();
				this.decoder = null;
			}
			if (this.videoResizer != null)
			{
				this.videoResizer.Dispose();
				this.videoResizer = null;
			}
			if (this.frameRateConverter != null)
			{
				this.frameRateConverter.Dispose();
				this.frameRateConverter = null;
			}
			if (this.audioResampler != null)
			{
				this.audioResampler.Dispose();
				this.audioResampler = null;
			}
		}
		/// <summary>
		/// Registers this source with the engine only when probing found a stream. The range runs
		/// from TimeStart to TimeStart+TimeLength, with a relative span of 0 to TimeLength;
		/// TimeStart 5 and length 20 give 5..25 and 0..20. The callback is stored in a field so the
		/// delegate stays reachable as long as this object is.
		/// </summary>
		public bool GC(SAN I)
		{
			if (this.LoadStreams())
			{
				FBN range = new FBN();
				range.I = this.TimeStart;
				range.Z = this.TimeStart + this.TimeLength;
				range.AB = 0.0;
				range.BB = this.TimeLength;
				if (this.videoStream != null || this.audioStream != null)
				{
					this.streamCallback = new TAN(this.OnStreamRequest);
					I.GC(this.TimeLength, range, this.streamCallback);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// On GETTER, the chain is built on demand and the requested stream handle is cached. Any
		/// other mode fully releases that kind's COM handle. Once both handles are null the decoder
		/// chain is released. For example, releasing video while audio is held keeps the chain, and
		/// releasing audio afterwards tears it down. The next GETTER then rebuilds it.
		/// </summary>
		private IDecodedStream OnStreamRequest(GBN I, WXM Z)
		{
			if (Z == WXM.GETTER)
			{
				this.PrepareOutputs();
				if (I == GBN.VIDEO)
				{
					if (this.videoOutput != null)
					{
						this.videoHandle = this.videoOutput.VideoStream;
					}
					return this.videoHandle;
				}
				if (I == GBN.AUDIO)
				{
					if (this.audioOutput != null)
					{
						this.audioHandle = this.audioOutput.AudioStream;
					}
					return this.audioHandle;
				}
				return null;
			}
			if (I == GBN.VIDEO)
			{
				if (this.videoHandle != null)
				{
					Marshal.FinalReleaseComObject(this.videoHandle);
				}
				this.videoHandle = null;
			}
			else if (I == GBN.AUDIO)
			{
				if (this.audioHandle != null)
				{
					Marshal.FinalReleaseComObject(this.audioHandle);
				}
				this.audioHandle = null;
			}
			if (this.videoHandle == null && this.audioHandle == null)
			{
				this.ReleaseOutputs();
			}
			return null;
		}
		public string FileName
		{
			get
			{
				return this.fileName;
			}
			private set
			{
				this.fileName = value;
			}
		}
		public IEngineFileProvider GC
		{
			get
			{
				return this.source;
			}
		}
		/// <summary>
		/// Only an actual change releases the outputs, so that the next PrepareOutputs builds a
		/// decoder with the new options; assigning the same value keeps the running decoder.
		/// </summary>
		public DecodeModel DecodeModel
		{
			get
			{
				return this.options;
			}
			set
			{
				if (value != this.options)
				{
					this.options = value;
					this.ReleaseOutputs();
				}
			}
		}
		public double TimeStart
		{
			get
			{
				return this.timeStart;
			}
			set
			{
				this.timeStart = value;
			}
		}
		/// <summary>
		/// Reading triggers probing, because the length comes from the media info on first load.
		/// </summary>
		public double TimeLength
		{
			get
			{
				this.LoadStreams();
				return this.duration;
			}
			set
			{
				this.duration = value;
			}
		}
		public IVideoDecodeParams VideoDecodeParams
		{
			get
			{
				return this.videoSelection;
			}
		}
		public IAudioDecodeParams AudioDecodeParams
		{
			get
			{
				return this.audioSelection;
			}
		}
		/// <summary>
		/// Each read asks the output for a fresh handle, and that handle is not tracked in
		/// videoHandle, so OnStreamRequest never releases it.
		/// </summary>
		public IDecodedStream VideoStream
		{
			get
			{
				this.PrepareOutputs();
				if (this.videoOutput != null)
				{
					return this.videoOutput.VideoStream;
				}
				return null;
			}
		}
		public IDecodedStream AudioStream
		{
			get
			{
				this.PrepareOutputs();
				if (this.audioOutput != null)
				{
					return this.audioOutput.AudioStream;
				}
				return null;
			}
		}
		/// <summary>
		/// These getters probe on first use and return null when the file could not be opened or no
		/// stream matched.
		/// </summary>
		public IMediaFileInfo MediaInfo
		{
			get
			{
				this.LoadStreams();
				return this.mediaInfo;
			}
		}
		public MZM VideoInfo
		{
			get
			{
				this.LoadStreams();
				return this.videoStream;
			}
		}
		public NZM AudioInfo
		{
			get
			{
				this.LoadStreams();
				return this.audioStream;
			}
		}
		private IEngineFileProvider source;
		private DecodeModel options;
		private double duration;
		private CZM decoder;
		private IMediaFileInfo mediaInfo;
		private MZM videoStream;
		private NZM audioStream;
		private IDecodedStream videoHandle;
		private IDecodedStream audioHandle;
		private XQM owner;
		private VideoResizeFilter videoResizer;
		private FrameRateConverter frameRateConverter;
		private AudioResampler audioResampler;
		private IVideoStreamSource videoOutput;
		private IAudioStreamSource audioOutput;
		private TAN streamCallback;
		private string fileName;
		private double timeStart;
		private ERM videoSelection = new ERM();
		private FRM audioSelection = new FRM();
	}
}
