/*
 * Drives an encoding run. Sources are first queued as entries; EncodeRange then adds them to the
 * engine's source manager in order, selects tracks, trims them to the requested window, wires
 * filter chains for scaling, overlay, resampling and fade onto the output pins, and runs the
 * graph. OnNotify turns engine notifications into progress events that a handler can cancel.
 * Profile, output, overlay and fade settings are created lazily by their properties and are read
 * during EncodeRange, so they must be set before Encode or EncodeAll is called.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.IO;

using Ws;
using Ws.Av;
using Ws.Av.VfW;
using Ws.Xs;
using Ws.Xs.ComTypes;
using Av = Ws.Av;

namespace A
{
	public partial class MediaEncoder : DisposableBase
	{
		/// <summary>
		/// A queued input, given either as a file name or as a provider stream; EncodeRange fills
		/// in Handle and Length after the source manager has added it.
		/// </summary>
		public class SourceEntry
		{
			public string FileName;
			public IEngineFileProvider Stream;
			public DecodeModel Flags;
			public QBN Options;

			internal System.IntPtr Handle;
			internal double Length;

			public SourceEntry(string fileName, IEngineFileProvider stream, DecodeModel flags, QBN options)
			{
				this.FileName = ((fileName != null) ? fileName : "");
				Stream = stream;
				Flags = flags;
				Options = options;
			}
		}

		private const long TicksPerSecond = 10000000L;

		private System.IntPtr unknown;
		private IEncodeGraph graph;
		private IEncodeSources sourceManager;
		private IEncodeOutput outputWriter;
		private OutputSettings output;
		private ProfileSettings profile;
		private OverlaySettings overlay;

		private string outputPath;
		private IEngineDirectoryConsumer outputFolder;
		private EncodeProgressEventHandler progressHandler;
		private IVM notifyCallback;
		private double totalSeconds;
		private int interval = 200;

		private long lastPosition = -1;
		private int lastPercent = 0;

		private List<SourceEntry> sources = new List<SourceEntry>();

		private FadeSettings fade;


		public MediaEncoder()
		{
			int e = GWM.I(ZWM.VB, null, 1, ZWM.EC, out unknown);
			if (e != 0) {
				throw new EngineCreateException(XEN.I(5631), e);
			}
			graph = NFN.I(System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(unknown));
			sourceManager = graph.GetSources();
			outputWriter = graph.GetOutput();
			notifyCallback = new IVM(OnNotify);
		}

		/// <summary>
		/// Releases the source manager, output writer and graph first, then the output folder, and
		/// last the raw IUnknown from the constructor. Fields are cleared, so a second call finds
		/// nothing to release.
		/// </summary>
		protected override void GB(bool disposing)
		{
			if (sourceManager != null) {
				System.Runtime.InteropServices.Marshal.ReleaseComObject(sourceManager);
			}
			if (sourceManager != null) {
				System.Runtime.InteropServices.Marshal.ReleaseComObject(outputWriter);
			}

			IEncodeGraph a = graph;
			if (a != null) {
				graph = null;
				System.Runtime.InteropServices.Marshal.FinalReleaseComObject(a);
			}

			ReleaseOutputFolder();

			System.IntPtr b = unknown;
			if (b != System.IntPtr.Zero) {
				unknown = System.IntPtr.Zero;
				System.Runtime.InteropServices.Marshal.Release(b);
			}

			graph = null;
			sourceManager = null;
			outputWriter = null;

			base.GB(disposing);
		}

		public void AddSource(string fileName, DecodeModel flags, QBN options)
		{
			sources.Add(new SourceEntry(fileName, null, flags, options));
		}
		public void AddSource(IEngineFileProvider stream, DecodeModel flags, QBN options)
		{
			sources.Add(new SourceEntry(null, stream, flags, options));
		}

		private void ReleaseOutputFolder()
		{
			if (outputFolder != null) {
				BKK.I(outputFolder);
				outputFolder = null;
			}
		}

		/// <summary>
		/// Maps an engine notification to an encoding step and raises Progress. The return value
		/// tells the engine whether to cancel: 1 when a handler set Cancel, 0 otherwise, and 0 for
		/// ignored codes.
		/// </summary>
		private int OnNotify(JVM code, long position, System.IntPtr param1, System.IntPtr param2)
		{
			int i1 = lastPercent;
			MediaEncodingStep r1;
			switch (code) {
				case JVM.HB:
					// 100nsec -> %
					i1 = (int)(((double)position / 100000.0) / totalSeconds);
					// Position is divided by 100000 and then by totalSeconds, so 300,000,000 units
					// (30 s) over a 60 s total gives 3000 / 60 = 50 percent. The event fires only
					// when both the position and the percentage grow; otherwise the notification
					// is dropped with 0.
					if (position > lastPosition && i1 > lastPercent) {
						lastPosition = position;
						lastPercent = i1;
						i1 = Math.Max(0, Math.Min(100, i1));
						r1 = MediaEncodingStep.Z;
					} else {
						return 0;
					}
					break;
				case JVM.FB:
					r1 = MediaEncodingStep.AB;
					break;
				case JVM.Z:
				case JVM.AB:
				case JVM.IB:
					r1 = MediaEncodingStep.DB;
					break;
				case JVM.JB:
					r1 = MediaEncodingStep.HB;
					break;
				case JVM.BB:
					r1 = MediaEncodingStep.IB;
					break;
				case JVM.CB:
					r1 = MediaEncodingStep.JB;
					break;
				case JVM.GB:
					return 0;
				default:
					return 0;
			}
			EncodeProgressEventArgs r2 = new EncodeProgressEventArgs(r1, i1);
			OnProgress(r2);
			return r2.Cancel ? 1 : 0;
		}

		private void OnProgress(EncodeProgressEventArgs e)
		{
			if (progressHandler != null) progressHandler(this, e);
		}

		/// <summary>
		/// Encodes a window that begins at start seconds and lasts duration seconds, with the
		/// queued sources laid end to end; a duration of zero or less encodes everything. Returns
		/// the result of the graph's Run.
		/// </summary>
		private int EncodeRange(double start, double duration)
		{
			TrimSpan r1 = new TrimSpan();
			IEncodeGraph d1 = CurrentGraph;
			d1.Z();
			d1.BB(HBN.Z);

			sourceManager.I(RBN.Z);

			d1.SetCallback(notifyCallback, System.IntPtr.Zero);

			int inputpins = -1;
			int filterpinin = -1;
			int filterpinout = -1;
			// dovideo and doaudio start from the profile's NoVideo and NoAudio flags and mean
			// "skip" when true. A source lacking a track sets the flag, and from then on no later
			// source selects that kind of track.
			EncodeProfile td = Profile.values;
			bool dovideo = td.NoVideo;
			bool doaudio = td.NoAudio;

			double pos = 0;
			totalSeconds = 0;
			foreach (SourceEntry q1 in sources) {
				System.IntPtr punk = System.IntPtr.Zero;
				if (q1.Stream != null) {
					punk = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(q1.Stream);
				}
				System.IntPtr mname = sourceManager.AddSource(q1.FileName, q1.Stream, q1.Flags, q1.Options);
				q1.Handle = mname;

				IProbedMedia info = sourceManager.GetMediaInfo(mname);
				if (info != null) {
					MediaInfo inf = new MediaInfo(info);
					StreamSelection q2 = null;
					StreamSelection q3 = null;
					inf.GetStreamInfo(ref q2, ref q3);
					System.Runtime.InteropServices.Marshal.FinalReleaseComObject(info);

					if (q2 == null) {
						dovideo = true;
					}
					if (!dovideo) {
						// filterpinin is one shared pin counter. A source with both tracks takes
						// video pin n and audio pin n+1, so two such sources use pins 0,1 and 2,3,
						// and inputpins and filterpinout end up holding 2 and 3, the pins
						// configured after the loop.
						inputpins = filterpinin = filterpinin + 1;
						sourceManager.SelectTrack(mname, q2.AB, false, inputpins);
					}

					if (q3 == null) {
						doaudio = true;
					}
					if (!doaudio) {
						filterpinout = filterpinin = filterpinin + 1;
						sourceManager.SelectTrack(mname, q3.AB, false, filterpinout);
					}

					double mlen = inf.Length;
					q1.Length = mlen;

					double mlen2 = mlen;
					// Trim spans are in 100 ns units. Example with two 60 s sources, start 90 and
					// duration 20: the first gets Start at 60 s and keeps nothing; the second
					// starts at 30 s and ends at 50 s, keeping 20 s, so totalSeconds becomes 20.
					if (duration > 0) {
						PFN.I(ref r1);
						if (start > pos) {
							double skip = (mlen > 0) ? Math.Min(start - pos, mlen) : (start - pos);
							r1.Start = (long)(skip * 10000000);
							mlen2 -= skip;
						}
						if ((start + duration) < (pos + mlen)) {
							r1.End = (long)(((start + duration) - pos) * 10000000);
							mlen2 -= (pos + mlen) - (start + duration);
						}

						NWM mexsource = sourceManager.GetSegments(mname);
						mexsource.DB();
						TrimSpan sent;
						mexsource.CB(out sent, r1, true, true);
						System.Runtime.InteropServices.Marshal.ReleaseComObject(mexsource);
					}

					// A source with an unknown or zero length neither advances the timeline nor
					// adds to totalSeconds.
					if (mlen > 0) {
						totalSeconds += mlen2;
						pos += mlen;
					}
				}

				if (punk != System.IntPtr.Zero) {
					int rf = System.Runtime.InteropServices.Marshal.Release(punk);
					if (rf <= 0) {
						BKK.I(q1.Stream);
					}
				}

				// Once the timeline reaches the end of the window the loop stops, so later sources
				// are never added to the source manager.
				if (duration > 0 && (start + duration) <= pos) break;
			}
			// The 180 second fallback keeps the divisor in OnNotify positive when no source
			// reported a length.
			if (totalSeconds <= 0) {
				totalSeconds = 180;
			}
			// For a whole-file encode the window becomes the full kept length; the audio fade-out
			// below uses it as its end point.
			if (duration <= 0) {
				start = 0;
				duration = totalSeconds;
			}

			d1.KB();

			outputWriter.SetOutputFormat(profile.OutputFormat);
			// An assigned OutputFolder takes precedence over the directory part of OutputPath,
			// while the file name always comes from OutputPath. Without an OutputPath, neither is
			// set.
			if (!string.IsNullOrEmpty(outputPath)) {
				System.IO.FileInfo outfile = new System.IO.FileInfo(outputPath);

				if (outputFolder != null) {
					outputWriter.SetOutputFolder(outputFolder);
				} else {
					outputWriter.SetOutputFolder(new ALK(outfile.Directory));
				}
				outputWriter.SetOutputFileName(outfile.Name);
			}

			// If no source assigned a video pin, the next number is taken from the counter. Each
			// SetProfile call gets the same profile with the other kind turned off, so each pin
			// receives a single-kind profile.
			if (!dovideo) {
				if (inputpins < 0) {
					inputpins = filterpinin = filterpinin + 1;
				}

				td.NoVideo = dovideo;
				td.NoAudio = true;
				outputWriter.SetProfile(inputpins, ref td, System.IntPtr.Zero);

				switch (td.Video.ZoomMode) {
					case VideoZoomMode.ResizeTo16_9:
						outputWriter.SetAspectRatio(0, 16, 9);
						break;
					case VideoZoomMode.ResizeTo4_3:
						outputWriter.SetAspectRatio(0, 4, 3);
						break;

				}
			}

			if (!doaudio) {
				if (filterpinout < 0) {
					filterpinout = filterpinin = filterpinin + 1;
				}

				td.NoVideo = true;
				td.NoAudio = doaudio;
				outputWriter.SetProfile(filterpinout, ref td, System.IntPtr.Zero);
			}

			d1.IB();

			// The pin's decoded stream feeds a new filter chain, and the chain's output replaces
			// it on the same pin. The sink is then read and set back. Local wrappers are released
			// only when SOK.BB is false.
			if (!dovideo) {
				VideoFilterChain res1 = new VideoFilterChain();
				IDecodedStream o1 = d1.GetPinStream(inputpins);
				res1.SetInput(o1);
				if (!SOK.BB && o1 != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(o1);

				IVideoScaler res1a = res1.GetScaler();
				res1a.SetOutputSize(td.Video.Width, td.Video.Height);
				res1a.SetInterpolationMode(td.Video.InterpolationMode);
				res1a.SetZoomMode(td.Video.ZoomMode);

				// Reading Overlay creates the settings if needed, so the overlay field used next
				// is non-null. File.Exists is false for a null or empty path, so no overlay is
				// added without an image.
				if (File.Exists(Overlay.ImagePath)) {
					IOverlayList res1b = res1.GetOverlays();
					IOverlayItem r1b1 = res1b.Z(overlay.ImagePath, new ELK(overlay.ImagePath));
					int e3b = r1b1.AB(overlay.Level);
				}

				IDecodedStream o2 = res1.GetOutput();
				d1.SetPinStream(inputpins, o2);
				if (!SOK.BB && o2 != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(o2);

				GYM o3 = d1.GetPinSink(inputpins);
				d1.SetPinSink(inputpins, o3);
				if (!SOK.BB && o3 != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(o3);
			}

			if (!doaudio) {
				AudioFilterChain res2 = new AudioFilterChain();
				IDecodedStream o1 = d1.GetPinStream(filterpinout);
				res2.SetInput(o1);
				if (!SOK.BB && o1 != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(o1);

				IAudioResampler res2a = res2.GetResampler();
				res2a.SetSampleRate(td.Audio.SampleRate);
				res2a.SetChannels(td.Audio.Channels);

				IAudioFader res2b = res2.GetFader();

				// Fades apply only if Fade was read before encoding and one of its times is
				// positive. Fade-out starts at duration minus FadeOut, so a 20 s window with a 3 s
				// fade-out starts fading at 17 s.
				if (fade != null) {
					if (fade.FadeIn > 0 || fade.FadeOut > 0) {
						int e11 = res2b.SetFadeInOutTime(0, fade.FadeIn, duration - fade.FadeOut, fade.FadeOut);
					}
				}

				IDecodedStream o2 = res2.GetOutput();
				d1.SetPinStream(filterpinout, o2);
				if (!SOK.BB && o2 != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(o2);

				GYM o3 = d1.GetPinSink(filterpinout);
				d1.SetPinSink(filterpinout, o3);
				if (!SOK.BB && o3 != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(o3);
			}

			d1.FB();
			// The progress trackers are reset right before Run, so a repeated encode reports from
			// zero again.
			lastPosition = -1;
			lastPercent = 0;
			return d1.Run();
		}

		public int Encode(double start, double duration)
		{
			return EncodeRange(start, duration);
		}
		public int EncodeAll()
		{
			SetStart(0);
			return EncodeRange(0, 0);
		}

		public int Pause()
		{
			return CurrentGraph.Pause();
		}

		public int Resume()
		{
			return CurrentGraph.Resume();
		}

		public int Stop()
		{
			return CurrentGraph.Stop();
		}

		private IEncodeGraph CurrentGraph
		{
			get { return NFN.I(System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(unknown)); }
		}

		public void SetStart(double time)
		{
		}

		public string OutputPath
		{
			get { return outputPath; }
			set
			{
				if (value == null) {
					value = string.Empty;
				}
				if (MFN.I(value, outputPath)) {
					outputPath = value;
				}
			}
		}

		public IEngineDirectoryConsumer OutputFolder
		{
			get { return outputFolder; }
			set
			{
				if (outputFolder != value) {
					outputFolder = value;
				}
			}
		}

		public OutputSettings Output
		{
			get
			{
				if (output == null) {
					output = new OutputSettings(outputWriter);
				}
				return output;
			}
		}

		public ProfileSettings Profile
		{
			get
			{
				if (profile == null) {
					profile = new ProfileSettings(graph);
				}
				return profile;
			}
		}

		public OverlaySettings Overlay
		{
			get
			{
				if (overlay == null) {
					overlay = new OverlaySettings();
				}
				return overlay;
			}
		}

		public FadeSettings Fade
		{
			get
			{
				if (fade == null) {
					fade = new FadeSettings();
				}
				return fade;
			}
		}

		public int Interval
		{
			get { return interval; }
			set { interval = value; }
		}

		public event EncodeProgressEventHandler Progress
		{
			add { progressHandler = (EncodeProgressEventHandler)MulticastDelegate.Combine(progressHandler, value); }
			remove { progressHandler = (EncodeProgressEventHandler)MulticastDelegate.Remove(progressHandler, value); }
		}

		public class FadeSettings
		{
			public double FadeIn;
			public double FadeOut;
		}

		public class OverlaySettings
		{
			public string ImagePath;
			public int Level;
			internal JCN parameters;

			public OverlaySettings()
			{
				JCN initial = new JCN();
				VFN.I(ref initial);
				parameters = initial;
			}

			public JCN Parameters
			{
				get { return parameters; }
				set { parameters = value; }
			}
		}
	}
}
