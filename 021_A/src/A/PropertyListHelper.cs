/*
 * Static shortcuts around VQK reading, writing and decoding that always pass
 * XQK.kBinaryEncodeFlag, so callers never choose an encoding. The WriteXP overloads that take a
 * TQK or RQK first wrap the value in a new VQK. The Decode helpers call VQK.DecodeFrom and return
 * either the whole Items collection or the dictionary view of its first item. The class carries
 * Obsolete, so every use produces a compiler warning.
 */
using System;
using System.IO;

namespace A
{
    [Obsolete]
    [NSD]
    public static class PropertyListHelper
    {
        public static VQK ReadXP(string aPath) {
            return VQK.Read(aPath, XQK.kBinaryEncodeFlag);
        }

        public static VQK ReadXP(Stream aStream) {
            return VQK.Read(aStream, XQK.kBinaryEncodeFlag);
        }

        public static VQK ReadXP(byte[] aData, Int32 aOffset, Int32 aLength) {
            return VQK.Read(aData, aOffset, aLength, XQK.kBinaryEncodeFlag);
        }

        [NSD]
        public static byte[] WriteXP(VQK aXPList) {
            return aXPList.Encode(XQK.kBinaryEncodeFlag);
        }

        [NSD]
        public static byte[] WriteXP(TQK aDict) {
            return (new VQK(aDict)).Encode(XQK.kBinaryEncodeFlag);
        }

        [NSD]
        public static byte[] WriteXP(RQK aArray) {
            return (new VQK(aArray)).Encode(XQK.kBinaryEncodeFlag);
        }

        [NSD]
        public static void WriteXP(RQK aArray, string aPath) {
            (new VQK(aArray)).Write(aPath, XQK.kBinaryEncodeFlag);
        }

        [NSD]
        public static void WriteXP(VQK aXPList, Stream aStream) {
            aXPList.Encode(aStream, XQK.kBinaryEncodeFlag);
        }

        [NSD]
        public static void WriteXP(VQK aXPList, string aPath) {
            aXPList.Write(aPath, XQK.kBinaryEncodeFlag);
        }

        [NSD]
        public static void WriteXP(TQK aXPList, string aPath) {
            (new VQK(aXPList)).Write(aPath, XQK.kBinaryEncodeFlag);
        }

        public static VQK DecodeXP(byte[] aData) {
            return VQK.DecodeFrom(aData, XQK.kBinaryEncodeFlag);
        }

        public static RQK DecodeRQK(byte[] aData) {
            // This returns the Items collection itself rather than the VQK that holds it.
            return VQK.DecodeFrom(aData, XQK.kBinaryEncodeFlag).Items;
        }

        public static TQK DecodeTQK(byte[] aData) {
            // Only the first item is read, and any further decoded items are dropped.
            return VQK.DecodeFrom(aData, XQK.kBinaryEncodeFlag).Items[0].AsDict;
        }
    }
}
