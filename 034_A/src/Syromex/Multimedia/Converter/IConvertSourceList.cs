/*
 * Ordered, index-addressed list of conversion inputs, where each Add returns an IConvertSource for
 * the added file so that clip can be tuned further.
 */
using System;
using System.Runtime.InteropServices;
using Syromex.COM;

namespace Syromex.Multimedia.Converter
{
    [ComVisible(true)]
    [Guid("45FEA0D7-D96A-4F05-BF6E-C7298DCA262D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IConvertSourceList
    {
        IConvertSource Add(string fileName, DEC_MODEL decodeModel, double timeStart);

        /// <summary>
        /// Overload that also takes an IComFileProvider alongside the file name.
        /// </summary>
        IConvertSource Add(string fileName, IComFileProvider source, DEC_MODEL decodeModel, double timeStart);

        void RemoveAt(int index);

        void Clear();

        IConvertSource this[int index] { get; }

        int Count { get; }
    }
}
