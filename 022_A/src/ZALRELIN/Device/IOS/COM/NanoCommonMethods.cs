/*
 * Static helpers used by the iPod media code in this namespace: a numeric encoding of a file
 * extension, a one-shot progress step that can complete a progress object, a random 64-bit id, a
 * TagLib reader over an already open stream, two extension-to-kind lookups, and a stopwatch
 * start/log pair. The methods share no state, and each call stands alone. The exception is
 * PrintRunTime, which expects a stopwatch that is already running, such as one prepared by
 * StartSW.
 */
using System;
using System.IO;
using ZALRELIN.Common;
using System.Diagnostics;
using AbstractMetaFile = TagLib.File;
using Syromex.Multimedia;

namespace ZALRELIN.Device.IOS.COM
{
    class NanoCommonMethods
    {
        /// <summary>
        /// Calc each char hex num, alse convert to Int64
        /// 取扩展名的算法
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static long GetExtensionValue(string path)
        {
            try
            {
                // GetExtension keeps the leading dot, and upper-casing makes "song.mp3" and
                // "SONG.MP3" give the same value. A null path throws here, and a path with no
                // extension yields an empty string.
                string ext = System.IO.Path.GetExtension(path).ToUpper().Trim();
                if (ext.StartsWith("."))
                {
                    ext = ext.Substring(1);
                }
                // The trailing space is always encoded, so a file without an extension still
                // yields a value: " " becomes hex "20", which is 32.
                ext += " ";
                string result = string.Empty;
                foreach (char c in ext)
                {
                    // Each char becomes its unpadded lower-case hex code, appended in order, and
                    // letters, digits and the space each take two digits. Example: "MP3 " gives
                    // 4d, 50, 33 and 20, so the string is "4d503320".
                    result += Convert.ToString((int)c, 16);
                }
                // Parses the whole string as one number, so "4d503320" becomes 1297101600. More
                // than 16 hex digits, as from an extension longer than seven characters, does not
                // fit in a long and makes Convert throw, and that exception reaches the caller.
                long resultInt = Convert.ToInt64(result, 16);
                return resultInt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Progress with 2 Question
        /// </summary>
        /// <param name="progress">IProgress</param>
        /// <param name="minPercentage">the min percentage for call function</param>
        /// <param name="maxPercentage">the max percentage for call function</param>
        /// <returns>return false if progress is cancelled</returns>
        public static bool DoProgress(IProgress progress, int minPercentage, int maxPercentage)
        {
            // A null progress or an inverted range does nothing and returns true.
            if (progress != null && maxPercentage >= minPercentage)
            {
                // Each call gets a fresh seed from a new Guid's hash, so calls made close together
                // do not repeat the same value.
                Random random = new Random(Guid.NewGuid().GetHashCode());
                // Next(min, max) picks from min up to max minus one, or exactly min when both are
                // equal; for example, (10, 20) gives 10 to 19. When IProgressHelper.Async reports
                // true for that value, the progress is completed and false is returned.
                if (IProgressHelper.Async(progress, random.Next(minPercentage, maxPercentage)))
                {
                    // A StepsProgress is finished through FinalComplete; any other progress gets
                    // FireComplete.
                    if (progress is StepsProgress)
                    {
                        (progress as StepsProgress).FinalComplete();
                    }
                    else
                    {
                        progress.FireComplete();
                    }
                    return false;
                }
            }
            return true;
        }

        public static long GetPid()
        {
            // Eight random bytes are read as one Int64, so the id can be any value, including a
            // negative one, and no uniqueness is tracked.
            byte[] bytes = new byte[8];
            Random random;
            Guid guid = Guid.NewGuid();
            random = new Random(guid.GetHashCode());
            random.NextBytes(bytes);

            long id = BitConverter.ToInt64(bytes, 0);
            if (id + 10000 > Int64.MaxValue)
            {
                return id - 1000000;
            }
            else if (id - 10000 < Int64.MinValue)
            {
                return id + 1000000;
            }
            else
            {
                return id;
            }
        }

        /// <summary>
        /// refer to common.DeviceHelper.CreateTagFile
        /// </summary>
        /// <param name="name"></param>
        /// <param name="srcStream"></param>
        /// <returns></returns>
        public static AbstractMetaFile CreateTagFile(string name, Stream srcStream)
        {
            // The adapter hands TagLib the caller's stream for both reading and writing and does
            // not close it. TagLib moves the stream's position, which ParseMediaStream restores
            // afterwards.
            MediaFile mediaFile = new MediaFile(name, srcStream);
            try
            {
                return AbstractMetaFile.Create(mediaFile);
            }
            catch (Exception ex)
            {
                // A parse failure is logged and turned into a null result instead of an exception.
                Loger.WriteLine("CreateTagFile Error" + ex.Message, LogLevel.Error);
            }
            return null;
        }

        /// <summary>
        /// Get media kind string for IPodDB by extension
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        public static string GetMediaKind(string extension, bool isENG)
        {
            // Matching is case-insensitive through ToLower, and the dot is required, so "MP3"
            // without it falls to default. A null extension throws before any case is tried.
            switch (extension.ToLower())
            {
                case ".m4v":
                case ".mp4":
                    {
                        if (isENG)
                        {
                            return "MPEG-4 Video File";
                        }
                        else
                        {
                            return "MPEG-4 视频文件";
                        }
                    }
                case ".mp3":
                    {
                        if (isENG)
                        {
                            return "MPEG Audio File";
                        }
                        else
                        {
                            return "MPEG 音频文件";
                        }
                    }
                case ".m4b":
                case ".m4a":
                    {
                        if (isENG)
                        {
                            return "AAC Audio File";
                        }
                        else
                        {
                            return "AAC 音频文件";
                        }
                    }
                case ".wav":
                    {
                        if (isENG)
                        {
                            return "WAV Audio File";
                        }
                        else
                        {
                            return "WAV 音频文件";
                        }

                    }
                // The ringtone and movie kinds use one text for both languages.
                case ".m4r":
                    {
                        return "Ringtone";
                    }
                case ".mov":
                    {
                        return "Movie";
                    }
                case ".aif":
                    {
                        if (isENG)
                        {
                            return "AIFF Audio File";
                        }
                        else
                        {
                            return "AIFF 音频文件";
                        }
                    }
                default:
                    {
                        // Extensions outside this list are rejected rather than given a generic
                        // kind.
                        throw new ArgumentException("Unknown extension: GetMediaKind: " + extension);
                    }
            }
        }

        /// <summary>
        /// Short form of the lookup above without the language choice; it accepts the same
        /// extensions and throws the same exception for others.
        /// </summary>
        public static string GetMediaKind(string extension)
        {
            switch (extension.ToLower())
            {
                case ".m4v":
                case ".mp4":
                    {
                        return "MPEG-4";
                    }
                case ".mp3":
                    {
                        return "MPEG";
                    }
                case ".m4b":
                case ".m4a":
                    {
                        return "AAC";
                    }
                case ".wav":
                    {
                        return "WAV";
                    }
                case ".m4r":
                    {
                        return "Ringtone";
                    }
                case ".mov":
                    {
                        return "Movie";
                    }
                case ".aif":
                    {
                        return "AIFF";
                    }
                default:
                    {
                        throw new ArgumentException("Unknown extension: GetMediaKind: " + extension);
                    }
            }
        }

        public static void StartSW(Stopwatch sw)
        {
            if (sw == null)
            {
                sw = new Stopwatch();
            }
            else
            {
                // Reset clears any earlier elapsed time, so a later PrintRunTime reports only the
                // time since this call.
                sw.Reset();
            }
            sw.Start();
        }

        public static void PrintRunTime(Stopwatch sw, string flag)
        {
            // The watch is stopped before it is read, so the logged milliseconds stay fixed; a
            // null stopwatch throws.
            sw.Stop();
            Loger.WriteLine(flag + ": " + sw.ElapsedMilliseconds, LogLevel.Info);
        }
    }
    
}
