/*
 * Grabs single frames from a video source for preview, coordinated with whoever drives that
 * source. EnterSafe opens a window in which GetImage may pull a frame. LeaveSafe closes the
 * window, but first waits for any grab in progress to finish. GetImage waits about 100 ms for the
 * window to open and otherwise returns null. Init must supply a source before any frame can be
 * returned.
 */
using System;
using System.Threading;
using Syromex.Multimedia.Converter;
using Syromex.COM;
using Syromex.QCom;
using Syromex.Multimedia;
using WS.VideoConverter;
using Syromex.Multimedia.Interfaces;


namespace Syromex.Multimedia.Converter
{
    /// <summary>
    /// 图片预览
    /// </summary>
    public class ConverterPreview : DisposableObject, IConverterPreview
    {
        #region Fields

        /// <summary>
        /// Owned by this object: disposed when Init replaces it and on Dispose.
        /// </summary>
        private VideoPreview videoPreview;
        /// <summary>
        /// Set by EnterSafe and cleared by LeaveSafe. GetImage reads it outside the lock in its
        /// wait loop, which is why it is volatile.
        /// </summary>
        private volatile bool safe = false;
        /// <summary>
        /// True while GetImage is pulling a frame; LeaveSafe spins until it drops.
        /// </summary>
        private volatile bool getingImage = false;
        private readonly object safeLock = new object();

        #endregion


        #region Methods

        public ConverterPreview()
        {

        }


        protected override void Dispose(bool disposing)
        {
            if (this.videoPreview != null)
            {
                this.videoPreview.Dispose();
                this.videoPreview = null;
            }
            base.Dispose(disposing);
        }

        public void EnterSafe()
        {
            this.safe = true;
        }

        /// <summary>
        /// The wait happens while holding safeLock. Because GetImage re-checks safe under the same
        /// lock, no new grab can start once LeaveSafe is waiting.
        /// </summary>
        public void LeaveSafe()
        {
            lock (this.safeLock)
            {
                while (this.getingImage)
                {
                    Thread.Sleep(1);
                }
                this.safe = false;
            }
        }

        /// <summary>
        /// Any earlier preview is disposed before the new source is wrapped.
        /// </summary>
        public void Init(IVideoSource videoSource)
        {
            if (this.videoPreview != null)
            {
                this.videoPreview.Dispose();
            }
            this.videoPreview = new VideoPreview(videoSource);
        }

        /// <summary>
        /// Pulls one frame and discards it, without the EnterSafe handshake.
        /// </summary>
        public void PrepareFirstImage()
        {
            if (this.videoPreview != null)
            {
                this.videoPreview.GetFrame();
            }
        }

        public IMarshalBitmapData GetImage(int width, int height)
        {
            IMarshalBitmapData marshalBitmapData = null;
            if (this.videoPreview == null)
            {
                return marshalBitmapData;
            }

            // TickCount counts milliseconds. The integer subtraction stays correct even if the
            // counter wraps between the two reads.
            int time = Environment.TickCount;
            while (!this.safe)
            {
                Thread.Sleep(1);
                int t2 = Environment.TickCount;
                if (t2 - time > 100)
                {
                    return marshalBitmapData;
                }
            }

            // safe is read again under the lock because LeaveSafe may have cleared it after the
            // wait loop saw it set. getingImage is raised in the same locked step so that
            // LeaveSafe waits for this grab.
            bool grab;
            lock (this.safeLock)
            {
                grab = this.safe;
                if (grab)
                {
                    this.getingImage = true;
                }
            }

            if (grab)
            {
                try
                {
                    IDibImage dibImage = this.videoPreview.GetFrame();
                    // A missing or zero-sized frame gives null. A positive width and height go
                    // through ResizeTo; otherwise the frame is converted as it is.
                    if (dibImage != null && dibImage.GetWidth() > 0 && dibImage.GetHeight() > 0)
                    {
                        if (width > 0 && height > 0)
                        {
                            marshalBitmapData = ResizeTo(dibImage, width, height);
                        }
                        else
                        {
                            marshalBitmapData = MarshalBitmapData.FromDibImage(dibImage);
                        }
                    }
                }
                finally
                {
                    // Cleared in finally so LeaveSafe cannot spin forever if GetFrame throws.
                    this.getingImage = false;
                }

            }

            return marshalBitmapData;
        }



        private IMarshalBitmapData ResizeTo(IDibImage dibImage, int width, int height)
        {
            MarshalBitmapData preData = null;
            preData = MarshalBitmapData.FromDibImage(dibImage);

            return preData;
        }


        #region IConverterPreview 成员


        public IVideoSource Source
        {
            get
            {
                return this.videoPreview;
            }
        }

        #endregion

        #endregion


    }
}
