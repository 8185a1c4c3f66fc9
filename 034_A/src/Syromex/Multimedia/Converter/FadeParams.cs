/*
 * Holds fade-in and fade-out lengths for a conversion; IsEmpty reports when neither fade applies,
 * which is the case for a new instance.
 */
using System;

using Syromex.COM;
using Syromex.QCom;
using Syromex.Multimedia;
using Syromex.Multimedia.Interfaces;
using WS.VideoConverter;
namespace Syromex.Multimedia.Converter
{
    /// <summary>
    /// 淡入淡出参数
    /// </summary>
    public class FadeParams : IFadeParams
    {
        private RemoteMediaConverter owner;

        public FadeParams(RemoteMediaConverter owner)
        {
            this.owner = owner;
        }

        #region IFadeParams Members

        public double FadeInLength
        {
            get;
            set;
        }

        public double FadeOutLength
        {
            get;
            set;
        }

        /// <summary>
        /// Compares both lengths exactly with 0, so any nonzero length, even a negative one, makes
        /// the fades non-empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this.FadeInLength == 0 && this.FadeOutLength == 0;
            }
        }
        #endregion
    }

}
