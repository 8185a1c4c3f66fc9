using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System;

namespace PrivaVio.AlraRio
{
    /// <summary>Multimedia player and processing component.</summary>
    public class UMM: VHM
    {
        /// <summary>Initializes a new instance of the PrivaVio.AlraRio.UMM class.</summary>
        public UMM()
        {
            // This is the default polling interval. The same value is written back to the sink
            // filter when image capture is turned off.
            percentsCount = 100;
            events = new EventHandlerList();
            Guid resGuid = VJM.CB;
            IntPtr objEngine;
            // A non-zero result means the engine was not created. Construction then throws DJM
            // carrying that code, so a UMM never exists without a manager.
            int hr = CJM.I(resGuid, null, 1, VJM.ND, out objEngine);
            if (hr != 0) {
                throw new DJM("PbPlayer::Create", hr);
            }
            // The returned interface pointer is wrapped in a runtime callable wrapper. moManager
            // keeps that wrapper until GB releases it with FinalReleaseComObject.
            moManager = (OIM)Marshal.GetObjectForIUnknown(objEngine);
            // The callback delegate is kept in a field so that it stays reachable for as long as
            // the player is. It is unregistered in GB before the manager is released.
            moEventSink = new YIM(this.OnEngineEvent);
            moManager.CB(moEventSink, IntPtr.Zero);
            // This must run last, because the TMM constructor reads moManager from this player.
            streamList = new TMM(this);
        }

		private YIM				moEventSink;
		private YMM				playbackState;
		private string			fileName;
		private double			currentPos;
		private double			durationSeconds;
		private double			bufferProgress;
		private int			percentsBuffered;
		private int			percentsCount;
		private bool			imageCaptureEnabled;
		private OIM			moManager;
		private TLM			SourceCapturing;
		private ULM			SourceParsing;
		private INM			SourceCaptureSinkFilter;
		private OPM			CaptureVideoProps;
		private MPM			CaptureAudioProps;
		private TMM			streamList;
		private EventHandlerList	events;
		static readonly object	evStateChanged = new object();
		static readonly object	evProgressChanged =  new object();
		static readonly object	evComplete = new object();

		/// <summary>
		/// Disposal order matters. Clear stops playback and detaches the sources, then the event
		/// callback is removed, then the sink filter is disposed, and the COM manager is released
		/// last.
		/// </summary>
		protected override void GB(bool disposing)
		{
			if (disposing) {
				Clear();
				if(streamList != null){
					streamList.Dispose(); streamList=null;
				}
				moManager.CB(null, IntPtr.Zero);
				if(SourceCaptureSinkFilter != null){
					SourceCaptureSinkFilter.Dispose(); SourceCaptureSinkFilter=null;
				}
				if(moManager != null){
					int a = Marshal.FinalReleaseComObject(moManager); moManager=null;
				}
			}
			base.GB(disposing);
		}

        /// <summary>
        /// This is the engine callback, and it always returns 0. evParam1 selects the event kind.
        /// For XIM.I, evParam2 points to a double holding the buffered position.
        /// </summary>
        private int OnEngineEvent(IntPtr pParam, int evCode, IntPtr evParam1, IntPtr evParam2)
        {
            switch ((XIM)evParam1.ToInt32())
            {
                case XIM.I:
                    double lastsent = (double)Marshal.PtrToStructure(evParam2, typeof(double));
                    // Duration is raised whenever buffering reports a position past it. As a
                    // result, the percentage below never exceeds 100 for non-negative positions.
                    if (lastsent > this.durationSeconds) {
                        this.durationSeconds = lastsent;
                    }
                    this.bufferProgress = lastsent;
                    int percents = 0;
                    if (this.durationSeconds > 0.0) {
                        // For example, 30 s buffered of 120 s gives 25.
                        percents = (int)Math.Round(lastsent * 100.0 / this.durationSeconds);
                    }
                    // ProgressChanged fires only when the rounded percentage changes. For example,
                    // 30.1 s and 30.4 s of 120 s both give 25 and raise one event.
                    if (percents != this.percentsBuffered) {
                        this.percentsBuffered = percents;
                        this.OnProgressChanged(new ProgressChangedEventArgs(percents, null));
                    }
                    break;
                case XIM.Z:
                    // At the end of the stream, progress is forced to 100 and State is set to
                    // YMM.CB, the same state Stop uses. Completed is raised only after that, so
                    // StateChanged listeners run first.
                    this.OnProgressChanged(new ProgressChangedEventArgs(100, null));
                    this.State = YMM.CB;
                    this.OnCompleted(EventArgs.Empty);
                    break;
            }
            return 0;
        }

        /// <summary>Clears resources used by the player.</summary>
        public void Clear()
        {
            // Playback is stopped first so the manager is not running while its sources are
            // detached.
            this.Stop();
            if (moManager != null)
            {
				// The sink filter itself is kept so the next Open can reuse it. Only its PC is
				// cleared here.
				if(SourceCaptureSinkFilter!=null) { SourceCaptureSinkFilter.PC = null; }
                moManager.I(null);
                moManager.Z(null);
            }
            // When one object serves as both the capturing and the parsing source, it must be
            // released only once. Releasing each field separately would release it twice.
            if ((object.ReferenceEquals(SourceCapturing, SourceParsing)) && (SourceCapturing != null))
            {
                WNC.I((object)SourceCapturing);
                SourceCapturing = null;
                SourceParsing = null;
            }
            else
            {
                if (SourceCapturing != null)
                {
                    WNC.I((object)SourceCapturing);
                    SourceCapturing = null;
                }
                if (SourceParsing != null)
                {
                    WNC.I((object)SourceParsing);
                    SourceParsing = null;
                }
            }
            // Only FileName, Duration and State are reset here. CurrentPosition and
            // DisposablePosition keep their last values.
            this.fileName = String.Empty;
            this.durationSeconds = 0.0;
            this.State = YMM.I;
        }

        /// <summary>Opens a multimedia file.</summary>
        public bool Open(string file_name)
        {
            // This overload uses MNM.CB as the render flags, no praFilter, and GSM.I as vrFilter.
            return this.Open(file_name, MNM.CB, (KOM)null, GSM.I);
        }

        /// <summary>Opens a multimedia file.</summary>
        public bool Open(string media_file, MNM render_flags, KOM praFilter, KOM vrFilter) {
            // Clear runs before the new source is built. Because it resets State to YMM.I, the
            // autoplay check in Open(TLM, ULM) never sees a playing state on this path.
            this.Clear();
            WLM msp = new WLM(media_file, JPM.I, praFilter, vrFilter, render_flags);
            if (msp != null) {
                // FileName is set before the source is opened. If Open(VLM) returns false,
                // FileName still holds this name.
                fileName = media_file;
                return this.Open((VLM)msp);
            }
            return false;
        }

        /// <summary>Opens a multimedia file.</summary>
        public bool Open(string media_file, BPC capture_device, MNM render_flags,
                       KOM praFilter, KOM vrFilter)
        {
            this.Clear();
            WLM msp = new WLM(media_file, capture_device, JPM.I, praFilter, vrFilter, render_flags);
            if (msp != null) {
                fileName = media_file;
                return this.Open((VLM)msp);
            }
            return false;
        }

        /// <summary>Opens a multimedia source that provides both the capturing and the
        /// parsing filters.</summary>
        /// <param name="source">[in] A source of the capturing, media parsing and
		///          audio/video renderer filters.</param>
        public bool Open(VLM source) {
            // The same object is passed as both sources, so Clear later takes its single-release
            // branch for it.
            return this.Open((TLM)source, (ULM)source);
        }

        /// <summary>Opens a multimedia file specifying the media parser and renderer sources.</summary>
        /// <param name="capturing">[in, optional] A source of the capturing filter.</param>
        /// <param name="parsing">[in, optional] Specifies a source of media parsing and
		///          audio/video renderer filters.</param>
        public virtual bool Open(TLM capturing, ULM parsing)
        {
            // Once the player is disposed, moManager is null and Open returns false without
            // changing any state.
            if (moManager == null) { return false; }

            // Whether the player was playing is read before anything changes. Playback restarts on
            // the new source only in that case.
            bool autoplay = this.State == YMM.AB;

            this.currentPos = 0.0;
            this.durationSeconds = 0.0;
            // The running engine is stopped before its sources are replaced. State itself is left
            // unchanged here.
            if ((this.State == YMM.AB) || (this.State == YMM.BB)){
                this.moManager.FB();
            }

            if (parsing != null) {
				ULM oldParsing = SourceParsing;
				SourceParsing = parsing;
				// The sink filter is created on the first Open and reused afterwards. Later opens
				// only swap its parsing source.
				if (SourceCaptureSinkFilter == null) {
					SourceCaptureSinkFilter = new INM(parsing);
				}
				else {
					SourceCaptureSinkFilter.PC = parsing;
				}
				ALM piUnk = SourceCaptureSinkFilter.IB;
                moManager.Z(piUnk);
                if ((oldParsing != null) && !object.ReferenceEquals(oldParsing, parsing) &&
                    !object.ReferenceEquals(oldParsing, SourceCapturing) && !object.ReferenceEquals(oldParsing, capturing)) {
                    WNC.I((object)oldParsing);
                }
                ZKM MediaInfo = piUnk.I();
                if (MediaInfo != null) {
                    // The parsing source's duration is the starting value. The capturing source
                    // below can only raise it.
                    this.durationSeconds = MediaInfo.EB();
                    IntPtr pItem = MediaInfo.GB();
                    // PtrToStructure copies the data, so CaptureAudioProps stays usable after
                    // MediaInfo is released.
                    this.CaptureAudioProps = (MPM)Marshal.PtrToStructure(pItem, typeof(MPM));
                    Marshal.ReleaseComObject(MediaInfo);
                }
                // Each interface fetched here is released once it has been read. The player keeps
                // only the SourceParsing and SourceCapturing objects.
                Marshal.ReleaseComObject(piUnk);
            }

            if (capturing != null) {
                ALM EngineSource = capturing.HB;
                // A capturing object whose HB is null is ignored entirely. It is not stored, and
                // it does not count toward success.
                if (EngineSource != null) {
                    TLM oldCapturing = SourceCapturing;
                    SourceCapturing = capturing;
                    ZKM MediaInfo = EngineSource.I();
                    if (MediaInfo != null) {
                        double duration_msec = MediaInfo.EB();
                        // The longer of the two durations is kept.
                        if (duration_msec > this.durationSeconds) {
                            this.durationSeconds = duration_msec;
                        }
                        IntPtr pItem = MediaInfo.HB();
                        this.CaptureVideoProps = (OPM)Marshal.PtrToStructure(pItem, typeof(OPM));
                        Marshal.ReleaseComObject(MediaInfo);
                    }
                    moManager.I(EngineSource);
                    if ((oldCapturing != null) && !object.ReferenceEquals(oldCapturing, capturing) &&
                        !object.ReferenceEquals(oldCapturing, SourceParsing)) {
                        WNC.I((object)oldCapturing);
                    }
                    Marshal.ReleaseComObject(EngineSource);
                }
            }

            // Open succeeds if at least one source is attached. The player then enters YMM.Z and
            // waits for Play unless autoplay applies.
            if ((SourceCapturing != null) || (SourceParsing != null)) {
                this.State = YMM.Z;
                if (autoplay) {
                    this.Play();
                }
                return true;
            }
            return false;
        }

        /// <summary>The play command.</summary>
        public void Play() {
            // Passing 0 and 0 plays from the start to the end of the clip.
            this.Play(0.0, 0.0);
        }

        /// <summary>The play command.</summary>
        public void Play(double start_pos, double stop_pos) {
            if (moManager != null) {
                // A paused player resumes instead of restarting, and start_pos and stop_pos are
                // ignored. In any other state besides YMM.Z and YMM.CB, Play does nothing.
                if (this.State == YMM.BB) {
					Resume();
                }
                else if ((this.State == YMM.Z) || (this.State == YMM.CB)) {
                    // A stop_pos of zero or less means play to the end. The value becomes the
                    // engine duration minus start_pos, with a minimum of 1. For example, a
                    // duration of 120 and a start of 30 give 90. The range is passed to the engine
                    // through BB when stop_pos is explicit or start_pos is positive.
                    if (stop_pos <= 0.0) {
                        double duration = moManager.AB();
                        if (duration > 0.0) {
                            stop_pos = Math.Max(duration - start_pos, 1);
                        }
                        else {
                            stop_pos = this.durationSeconds;
                        }
                        if (start_pos > 0.0) {
                            this.moManager.BB(start_pos, stop_pos);
                        }
                    }
                    else {
                        this.moManager.BB(start_pos, stop_pos);
                    }
                    this.currentPos = start_pos;
                    // Duration is overwritten with stop_pos, so after Play it shows the computed
                    // value, such as 90 in the example above.
                    this.durationSeconds = stop_pos;
                    this.moManager.GB();
                    this.State = YMM.AB;
                }
            }
        }

        /// <summary>The pause command.</summary>
        public void Pause() {
            // Pause has an effect only while playing. In every other state it does nothing.
            if ((moManager != null) && (this.State == YMM.AB)) {
                this.moManager.HB(false);
                this.State = YMM.BB;
            }
        }

        /// <summary>The resume command.</summary>
        public void Resume() {
            if (moManager != null) {
                if (this.State == YMM.BB) {
                    this.moManager.IB(false);
                    this.State = YMM.AB;
                }
            }
        }

        /// <summary>The stop command.</summary>
        public void Stop() {
            if (moManager != null) {
                // Stop acts only while playing or paused. From YMM.Z or YMM.CB, the state is left
                // unchanged.
                if ((this.State == YMM.BB) || (this.State == YMM.AB)) {
                    this.moManager.FB();
                    this.State = YMM.CB;
                }
            }
        }

        /// <summary>The seek command.</summary>
        public void Seek(double nSeconds, bool bFrames) {
            // Seek and SeekFrames make the same call. The bFrames flag decides the unit, not which
            // method is used.
            if (moManager != null) {
                this.moManager.JB(nSeconds, bFrames);
            }
        }

        /// <summary>The seek command.</summary>
        public void SeekFrames(double nFrames, bool bFrames) {
            if (moManager != null) {
                this.moManager.JB(nFrames, bFrames);
            }
        }

        /// <summary>The capture command.</summary>
        public bool Capture() {
            // Capture and CaptureImage both call KB. A true result only means a manager existed,
            // not that a frame was taken.
            if (moManager != null) {
                this.moManager.KB();
                return true;
            }
            return false;
        }

        /// <summary>The capture command.</summary>
        public bool CaptureImage() {
            if (moManager != null) {
                this.moManager.KB();
                return true;
            }
            return false;
        }

        /// <summary>Applies the specified deinterlace method to the captured image.</summary>
        public void Deinterlace(UIM nDeinterlaceMethod, string sTempBmpFilename) {
            if (moManager != null) {
                this.moManager.PB(nDeinterlaceMethod, sTempBmpFilename);
            }
        }

        /// <summary>Switch the audio stream on or off.</summary>
        public void EnableAudio(bool bEnableOnOff) {
            if (moManager != null) {
                this.moManager.OB(bEnableOnOff);
            }
        }

        /// <summary>Invokes the StateChanged event.</summary>
        protected virtual void OnStateChanged(XMM e) {
            // The handler is looked up in the per-player list at raise time. The lookup returns
            // null when nobody has subscribed.
            ZALRELIN eh = (ZALRELIN)(this.events[evStateChanged]);
            if (eh != null) {
                eh(this, e);
            }
        }

        /// <summary>Invokes the ProgressChanged event.</summary>
        protected virtual void OnProgressChanged(ProgressChangedEventArgs e) {
            ProgressChangedEventHandler eh = (ProgressChangedEventHandler)(this.events[evProgressChanged]);
            if (eh != null) {
                eh(this, e);
            }
        }

        /// <summary>Invokes the Completed event.</summary>
        protected virtual void OnCompleted(System.EventArgs e) {
            EventHandler eh = (EventHandler)(this.events[evComplete]);
            if (eh != null) {
                eh(this, e);
            }
        }

        /// <summary>Occurs when the player state is changed.</summary>
        public event ZALRELIN StateChanged {
			add { this.events.AddHandler(evStateChanged, value); }
			remove { this.events.RemoveHandler(evStateChanged, value); }
        }

        /// <summary>Occurs when the buffering progress is changed.</summary>
        public event ProgressChangedEventHandler ProgressChanged {
			add { this.events.AddHandler(evProgressChanged, value); }
			remove { this.events.RemoveHandler(evProgressChanged, value); }
        }

        /// <summary>Occurs when all playback operations have completed.</summary>
        public event System.EventHandler Completed {
			add { this.events.AddHandler(evComplete, value); }
			remove { this.events.RemoveHandler(evComplete, value); }
        }

        /// <summary>Gets the name of the open file.</summary>
        public string FileName {
            get { return fileName; }
        }
        /// <summary>Gets the current playback position, in seconds.</summary>
        public double CurrentPosition {
            get { return currentPos; }
        }
        /// <summary>Gets the duration of the clip in seconds.</summary>
        public double Duration {
            get { return durationSeconds; }
        }
        /// <summary>Gets the buffering state of the file.</summary>
        public double DisposablePosition {
            get { return bufferProgress; }
        }
        /// <summary>Gets a value which indicates whether playback operation is in progress.</summary>
        public bool IsPlaying {
            get { return (this.State == YMM.AB) || (this.State == YMM.BB); }
        }
        /// <summary>Gets or sets the current player state.</summary>
        public YMM State {
            get { return playbackState; }
            // StateChanged fires only on an actual change and carries the old and new states.
            // Assigning the current state raises nothing.
            private set { YMM oldState = this.playbackState;
                if (this.playbackState != value) {
                    this.playbackState = value;
                    this.OnStateChanged(new XMM(oldState, value));
                }
            }
        }
        /// <summary>Gets or sets whether to capture images from a video sources.</summary>
        public bool IsCaptureEnabled {
            get { return imageCaptureEnabled; }
            // Enabling capture writes 0 to the sink filter's PC, and disabling it writes back the
            // polling interval. Without a sink filter, only the flag changes.
            set { if (value != imageCaptureEnabled) {
                    imageCaptureEnabled = value;
                    if (SourceCaptureSinkFilter != null) {
                        if (value) {
                            SourceCaptureSinkFilter.PC = 0;
                        }
                        else {
                            SourceCaptureSinkFilter.PC = percentsCount;
                        }
                    }
                }
            }
        }
        /// <summary>Gets or sets the frequency of the stream polling. Default is 100.</summary>
        public int PollingInterval {
            get { return percentsCount; }
            set { if (value != percentsCount) {
                    // The new interval is written to PC even while capture is enabled, which
                    // replaces the 0 that IsCaptureEnabled wrote.
                    percentsCount = value;
                    if (SourceCaptureSinkFilter != null) {
                        SourceCaptureSinkFilter.PC = value;
                    }
                }
            }
        }
        /// <summary>Gets the collection of playback streams available in the multimedia file.</summary>
        public TMM Streams {
            get { return streamList; }
        }
        /// <summary>Gets the properties of the media captured with an audio source.</summary>
        public MPM CaptureAudioProperties {
            get { return CaptureAudioProps; }
        }
        /// <summary>Gets the properties of the media captured with a video source.</summary>
        public OPM CaptureVideoProperties {
            get { return CaptureVideoProps; }
        }
        /// <summary>Represents a collection of MediaStreams.</summary>
        public class TMM: VHM, IList, ICollection, IEnumerable
        {
            /// <summary>Initializes a new instance of the PrivaVio.AlraRio.UMM.TMM class.</summary>
            internal TMM(UMM parent)
            {
                this.parentPlayer = parent;
                // The list is filled once from the collector, while the player is being
                // constructed. After that it changes only through Add, Remove, RemoveAt and Clear.
                this.collector = parent.moManager.DB();
                int streamCount = this.collector.Z();
                this.streams = new ArrayList(streamCount);
                if (streamCount > 0)
                {
                    for (int i = 0; i < streamCount; i++)
                    {
                        NIM src = this.collector.BB(i);
                        VMM newStream = new VMM(parent, src);
                        this.streams.Add(newStream);
                    }
                    // The first stream is marked active. Nothing else in the collection keeps a
                    // single active stream.
                    this[0].IsActive = true;
                }
            }

            protected override void GB(bool disposing)
            {
                // parentPlayer is always cleared. The collector is released even on the finalizer
                // path, while the streams are cleared only when disposing.
                this.parentPlayer = null;
                if (disposing) {
                    this.Clear();
                }
                if (collector != null)
                {
                    int a = Marshal.FinalReleaseComObject(collector);
                    this.collector = null;
                }
                base.GB(disposing);
            }

            /// <summary>Adds an object to the end of the collection.</summary>
            public VMM Add(IntPtr userSourceObject, IQM mediaType) {
                NIM source = this.collector.I(userSourceObject, ref mediaType);
				VMM gms = new VMM(this.parentPlayer, source);
                // A stream added to an empty collection becomes active. The other Add overload
                // does not do this.
                if (this.Count == 0)
                {
                    gms.IsActive = true;
                }
                this.streams.Add(gms);
                return gms;
            }

            /// <summary>Adds an object to the end of the collection.</summary>
            public VMM Add(IntPtr userSourceObject, int majorType, int subType, int uintType, int longType) {
                IQM mediaType = IQM.I(majorType, subType, uintType, longType);
                NIM source = this.collector.I(userSourceObject, ref mediaType);
                VMM gms = new VMM(parentPlayer, source);
                this.streams.Add(gms);
                return gms;
            }

            /// <summary>Adds an object to the end of the collection (not used).</summary>
            int IList.Add(object value) {
                throw new NotSupportedException();
            }
            /// <summary>Removes all elements from the collection.</summary>
            public void Clear() {
                // Items are removed from the end so that each index passed to collector.AB still
                // matches the stream's position in the list.
                for (int i = this.streams.Count - 1; i >= 0; i--)
                {
                    VMM gms = (VMM)this.streams[i];
                    this.collector.AB(i);
                    this.streams.RemoveAt(i);
                    gms.Dispose();
                }
                this.streams.Clear();
            }
            /// <summary>Determines whether the collection contains a specific value.</summary>
            bool IList.Contains(object value) {
                return this.streams.Contains(value);
            }
            /// <summary>Determines the index of a specific item in the collection.</summary>
            int IList.IndexOf(object value) {
                return this.streams.IndexOf(value);
            }
            /// <summary>Inserts an item into the collection at the specified index (not used).</summary>
            void IList.Insert(int index, object value) {
                throw new NotSupportedException();
            }
            /// <summary>Gets a value indicating whether the collection has a fixed size.</summary>
            bool IList.IsFixedSize { get { return false; } }
            /// <summary>Gets a value indicating whether the collection is read-only.</summary>
            bool IList.IsReadOnly { get { return false; } }
            /// <summary>Removes the first occurrence of a specific object from the collection.</summary>
            void IList.Remove(object value) {
				Remove((VMM)value);
            }
            /// <summary>Determines the index of a specific item in the collection.</summary>
            public int IndexOf(VMM value) {
                return this.streams.IndexOf(value);
            }
            /// <summary>Determines whether the collection contains a specific value.</summary>
            public bool Contains(VMM value) {
                return this.streams.Contains(value);
            }
            /// <summary>Removes the first occurrence of a specific object from the collection.</summary>
            public void Remove(VMM item) {
                int idx = this.streams.IndexOf(item);
                if (idx >= 0) {
                    this.RemoveAt(idx);
                }
            }
            /// <summary>Removes the item at the specified index of the collection</summary>
            public void RemoveAt(int index) {
                // The list and the collector are indexed in parallel and must stay aligned. This
                // is why Insert and the indexer setters throw instead of changing either one.
                VMM stream = (VMM)this.streams[index];
                this.streams.RemoveAt(index);
                // The result of AB is not checked, and the stream is disposed either way.
                int hr = this.collector.AB(index);
                stream.Dispose();
            }
            /// <summary>Gets or sets the item at the specified index (not used).</summary>
            public VMM this[int index] {
                get { return (VMM)this.streams[index]; }
                set { throw new NotSupportedException(); }
            }
            /// <summary>Gets or sets the item at the specified index (not used).</summary>
            object IList.this[int index] {
                get { return this.streams[index]; }
                set { throw new NotSupportedException(); }
            }
            /// <summary>Copies the collection elements to the specified array.</summary>
            public void CopyTo(Array array, int index) {
                this.streams.CopyTo(array, index);
            }
            /// <summary>Returns the number of elements in the collection.</summary>
            public int Count { get { return this.streams.Count; } }
            /// <summary>Gets a value indicating whether the collection is synchronized.</summary>
            public bool IsSynchronized { get { return this.streams.IsSynchronized; } }
            /// <summary>Gets an object used to synchronize the collection.</summary>
            public object SyncRoot { get { return this.streams.SyncRoot; } }
            /// <summary>Gets an object used to enumerate the collection.</summary>
            public IEnumerator GetEnumerator() {
                return this.streams.GetEnumerator();
            }

            private UMM parentPlayer;
            private PIM collector;
            private ArrayList streams;
        }
    }
}
