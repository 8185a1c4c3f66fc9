/*
 * Creates, opens and updates a device database reached through a COM-created JLG object, and
 * copies the VMG library's tracks and playlists into it. The open and create paths read a database
 * file into one buffer and hand it to the object. They then set the object's id and name and write
 * key bytes back to the file, and for some files vt rewrites bytes from offset 88. The sync entry
 * points call CB on the library first and DB in a finally block, and turn each track and playlist
 * into object calls where a zero code means success. Helpers report failures through VPK.I, while
 * the sync loops throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using WsMediaInfo;
using Multimedia;

namespace iPodDevice
{
    internal static partial class ULG
    {
        /// <summary>
        /// Creates a fresh JLG object, or returns null when anything throws. CreateInstance
        /// supplies a raw IUnknown pointer, GetUniqueObjectForIUnknown wraps it in a runtime
        /// callable wrapper, and QSG.I turns that wrapper into the JLG reference. Callers pair it
        /// with a release through I(JLG) or vz.
        /// </summary>
        public static JLG I()
        {
            JLG _RetVal = null;
            try
            {
                IntPtr _Unknown = IntPtr.Zero;
                // On failure CreateInstance leaves _Unknown as IntPtr.Zero; the bool itself is not
                // tested here.
                bool _Created = ULG.CreateInstance(out _Unknown);
                _RetVal = QSG.I(Marshal.GetUniqueObjectForIUnknown(_Unknown));
                // The wrapper keeps the object alive through its own reference, so the reference
                // on the raw pointer can be dropped once the wrapper exists.
                Marshal.Release(_Unknown);
            }
            catch (Exception ex)
            {
                VPK.I(ORG.I(MRG.I(1199), ex.Message), (UPK)16);
                _RetVal = null;
            }

            return _RetVal;
        }

        /// <summary>
        /// FinalReleaseComObject drops the runtime wrapper's count to zero, so no holder of this
        /// reference may use the object afterwards; the remaining count is ignored. WriteInfoBlob
        /// calls this in its finally block, so its database argument is finished once it returns.
        /// </summary>
        public static void I(JLG I)
        {
            int _Count = Marshal.FinalReleaseComObject(I);
        }

        /// <summary>
        /// Writes key bytes for the device into sourcePath, then copies that file to
        /// destinationPath, and returns false after reporting any exception. When device.hd is 1
        /// the key is device.GB and the file also goes through vt with that key; any other hd uses
        /// device.FB and skips vt. File.Copy throws when destinationPath already exists, which
        /// lands in the catch and yields false.
        /// </summary>
        private static bool WriteKeyAndCopy(JLG database, GNG device, string sourcePath, string destinationPath)
        {
            try
            {
                using (Stream _MusicFile = device.TB.Z(sourcePath, MMG.BB))
                {
                    // The bool from the key write is ignored, so a false here still lets the copy
                    // go ahead.
                    bool _Written = ULG.I(database, device.JB, device.hd == 1 ? device.GB : device.FB, _MusicFile);

                    // Closing here releases the handle before vt reopens sourcePath for read and
                    // write below.
                    _MusicFile.Close();
                }

                if (device.hd == 1)
                {
                    ULG.vt(sourcePath, device.GB);
                }

                // The copy comes last so the destination receives the file after both the key
                // write and vt have changed it.
                File.Copy(sourcePath, destinationPath);
                return true;
            }
            catch (Exception ex)
            {
                VPK.I(ORG.I(MRG.I(1384), ex.Message), (UPK)16);
                return false;
            }
        }

        public static bool I(JLG I, bool Z, GNG AB, string BB, string CB) 
        {
            try
            {            
                if (Z == true)
                {
                    // Mode 1 sends the directory lookup down its name-matching branch, so AB.JB
                    // decides the directory type.
                    Z = ULG.I(1, AB.JB, AB.HB, AB.GB, out I);
                    if (Z == false)
                    {
                        return false;        
                    }

                    Z = ULG.WriteKeyAndCopy(I, AB, BB, CB);
                    if (Z == false)
                    {
                        return false;
                    }
                }
                
                // Same normalization as the name-matching branch of I(int, string), so the three
                // markers below are the ones that map to ILG.AB, ILG.BB and ILG.Z there.
                string _FilePath = AB.JB.Trim().ToLower().Replace(MRG.I(681), string.Empty);
                if (_FilePath.Contains(MRG.I(1461)) || _FilePath.Contains(MRG.I(1472)) || _FilePath.Contains(MRG.I(1483)))
                {
                    string _BackupPath = Path.Combine(AB.QB, MRG.I(1494));
                    if (!Directory.Exists(_BackupPath))
                    {
                        Directory.CreateDirectory(_BackupPath);                
                    }

                    string _BackupFile = Path.Combine(_BackupPath, MRG.I(1573));
                    if (!File.Exists(_BackupFile))
                    {
                        ULG.I(I, _BackupPath, AB.JB, AB.FB, AB.hd);
                    }
                }
            }
            catch (Exception ex)
            {
                VPK.I(ASG.I(MRG.I(1598), ex), (UPK)16);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rewrites the key file at path AB from scratch. Any existing file is deleted, and the
        /// parent folder is passed to Z.EB when Z.GB returns false for it. A new stream from Z.Z is
        /// then filled by I(JLG, string, string, Stream). CB selects the key: 1 uses DB and also
        /// runs vt with DB, while any other value uses EB and skips vt. Returns the key-write
        /// result, or false after an exception.
        /// </summary>
        public static bool I(JLG I, NMG Z, string AB, string BB, int CB, string DB, string EB)
        {
            bool _Success = true;
            try
            {
                if (File.Exists(AB))
                {
                    File.Delete(AB);
                }
                
                {
                    string _DiretoryPath = Path.GetDirectoryName(AB);
                    if (Z.GB(_DiretoryPath) == false)
                    {
                        bool VarTemp = Z.EB(_DiretoryPath);
                    }
                }

                using (Stream _Stream = Z.Z(AB, MMG.BB))
                {
                    _Success = ULG.I(I, BB, CB == 1 ? DB : EB, _Stream);

                    _Stream.Close();
                }

                // vt runs only after the using block has closed the stream, and only when the key
                // bytes were written.
                if (CB == 1)
                {
                    if (_Success)
                    {
                        ULG.vt(AB, DB);
                    }
                }
            }
            catch (Exception ex)
            {
                VPK.I(ASG.I(MRG.I(1649), ex), (UPK)16);
                _Success = false;
            }

            return _Success;
        }

        /// <summary>
        /// Finishes a database object and writes its derived files into folder Z. AB is classified
        /// with mode 1 of I(int, string), and ILG.I from that lookup returns false. When I.NC(Z,
        /// type) returns 0 and the object reports a non-zero id, the id goes into the two key
        /// tables in Z. WriteInfoBlob then produces the info file with key BB and flag CB and
        /// releases I. A non-zero NC result still returns true; exceptions return false.
        /// </summary>
        public static bool I(JLG I, string Z, string AB, string BB, int CB)
        {
            bool _RetVal = true;
            try
            {
                ILG _DirType = ULG.I(1, AB);
                if (_DirType == ILG.I)
                {
                    return false;
                }

                // Only a zero NC result moves on to the key and info writes.
                if (I.NC(Z, _DirType) == 0)
                {
                    long _ID = 0;
                    bool SC = ULG.I(I, out _ID);

                    string _SysinfoPath = Path.Combine(Z, MRG.I(1573));
                    string _IkeyPath = Path.Combine(Z, MRG.I(1706));

                    // An id of 0 skips every write below, so neither key table nor info file is
                    // touched.
                    if (_ID != 0)
                    {
                        // Sysinfo runs two formatted statements and Ikey one; see
                        // UpdateDatabaseKey.
                        ULG.UpdateDatabaseKey(_SysinfoPath, (long)_ID, ULG.DatabaseKind.Sysinfo);
                        ULG.UpdateDatabaseKey(_IkeyPath, (long)_ID, ULG.DatabaseKind.Ikey);

                        ULG.WriteInfoBlob(Z, I, BB, CB);
                    }
                }

                return _RetVal;            
            }
            catch (Exception ex)
            {
                VPK.I(MRG.I(1731), ex);
                _RetVal = false;
            }

            return _RetVal;
        }

        public static bool I(int I, string Z, string AB, string BB, out JLG CB)
        {
            if (string.IsNullOrEmpty(AB))
            {
                AB = Z;
            }

            CB = null;
            bool _Success = true;
            try
            {
                // Open the Database
                ILG _DirType = ULG.I(I, Z);
                if (_DirType == ILG.I)
                {
                    return false;
                }
                
                CB = ULG.I();
                if (CB == null)
                {
                    return false;
                }

                // HLG.I goes with ILG.CB, BB, AB and Z, the name-matched types other than DB; DB
                // and the numbered types EB, FB and GB get HLG.Z. Example: mode 6 gives ILG.FB, so
                // IC receives HLG.Z.
                HLG _DirFlag = HLG.Z;
                if (_DirType == ILG.CB || _DirType == ILG.BB || _DirType == ILG.AB || _DirType == ILG.Z)
                {
                    _DirFlag = HLG.I;
                }

                // A zero IC code is the only success; the id read and naming below do not change
                // _Success.
                _Success = (CB.IC(_DirFlag, _DirType) == 0);
                if (_Success == true)
                {
                    long _ID = 0;
                    // The name is set only when the id read succeeds, and its result does not
                    // affect the return value.
                    if (ULG.I(CB, out _ID) == true)
                    {
                        bool VarTemp = ULG.I(CB, (long)_ID, AB);
                    }
                }
            }
            catch (Exception ex)
            {
                VPK.I(ASG.I(MRG.I(1790), ex), (UPK)16);
                _Success = false;
            }

            return _Success;
        }

        /// <summary>
        /// Runs id-specific statements against the table file at databasePath through ZKK. Ikey
        /// formats one template with id, Sysinfo formats two and runs them in order, and any other
        /// kind runs none. _SysinfoDb.I() with no arguments follows the statements inside the using
        /// block. Always returns true, because exceptions are passed to VPK.I and swallowed.
        /// </summary>
        private static bool UpdateDatabaseKey(string databasePath, long id, ULG.DatabaseKind kind)
        {
            bool x = true;

            string mat = MRG.I(1851);
            string mat2 = MRG.I(1938);
            string mat3 = MRG.I(2031);
            string _Query = string.Empty;
            try
            {
                using (ZKK _SysinfoDb = new ZKK(databasePath))
                {
                    if (kind == ULG.DatabaseKind.Ikey)
                    {
                        _Query = string.Format(mat, id);
                        _SysinfoDb.I(_Query);
                    }
                    else if (kind == ULG.DatabaseKind.Sysinfo)
                    {
                        _Query = string.Format(mat2, id);
                        _SysinfoDb.I(_Query);
                        _Query = string.Format(mat3, id);
                        _SysinfoDb.I(_Query);
                    }

                    _SysinfoDb.I();
                }
            }
            catch (Exception ex)
            {
                VPK.I(MRG.I(2175), ex);
            }

            return x;
        }

        /// <summary>
        /// Turns the file MRG.I(2262) in directory into the file MRG.I(2291) beside it. The whole
        /// input goes to database.YB with key and flag, which also yields the output size. A buffer
        /// of that size is filled by database.ZB and written with FileMode.Create, replacing any
        /// earlier output, but only when both calls return 0. Always returns true. An absent input
        /// file throws out of this method, since the open sits outside the try.
        /// </summary>
        private static bool WriteInfoBlob(string directory, JLG database, string key, int flag)
        {
            bool _Success = true;
            
            using (FileStream _fs2 = new FileStream(Path.Combine(directory, MRG.I(2262)), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                try
                {
                    // The buffer is sized to the file length, and the same length goes to YB.
                    byte[] _buffer = PRG.I((int)_fs2.Length);
                    int _read = _fs2.Read(_buffer, 0, (int)_fs2.Length);

                    int _size = 0;
                    int _ret = database.YB(_buffer, (int)_fs2.Length, key, out _size, flag);
                    if (_ret == 0)
                    {
                        // Two calls: YB reports _size first, then ZB fills a buffer allocated to
                        // exactly that size.
                        byte[] _outBuffer = PRG.I(_size);                        
                        
                        int _ret2 = database.ZB(_outBuffer, _size);
                        if (_ret2 == 0)
                        {
                            using (FileStream _fs3 = File.Open(Path.Combine(directory, MRG.I(2291)), FileMode.Create))
                            {
                                _fs3.Write(_outBuffer, 0, _size);
                                _fs3.Close();
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even when YB or ZB fail or the write throws, so the caller loses the
                    // object in every case.
                    ULG.I(database);
                }

                _fs2.Close();
            }

            return _Success;
        }

        /// <summary>
        /// Opens database AB once BNG.IF(I, Z, AB, new KKG()) returns true. An absent Z returns
        /// false without a report. A false from BNG.IF is reported and returns false. Otherwise the
        /// result and CB come from I(NMG, string, int, out JLG) with type BB.
        /// </summary>
        public static bool I(NMG I, string Z, string AB, int BB, out JLG CB)
        {
            bool _RetVal = true;
            CB = null;
            if (File.Exists(Z))
            {
                if (BNG.IF(I, Z, AB, new KKG()) == false)
                {
                    VPK.I(MRG.I(2328), (UPK)16);
                    _RetVal = false;
                }
                else
                {
                    _RetVal = ULG.I(I, AB, BB, out CB);
                }
            }
            else
            {
                _RetVal = false;
            }

            return _RetVal;
        }

        /// <summary>
        /// Loads database file Z, read through I, into a new JLG object. I.IB(Z) must return true
        /// first, or the call is reported and fails. The whole stream is read into one buffer and
        /// handed to AB with HLG.I and type AB, and a zero result is success. On any failure,
        /// including an exception, BB is set back to null.
        /// </summary>
        public static bool I(NMG I, string Z, int AB, out JLG BB)
        {
            bool _RetVal = true;
            BB = null;

            try
            {
                if (I.IB(Z) == false)
                {
                    VPK.I(MRG.I(2377), (UPK)16);
                    return false;
                }

                BB = ULG.I();

                using (Stream _DbStream = I.Z(Z, MMG.Z))
                {
                    long length = _DbStream.Length;
                    byte[] _databuffer = PRG.I((int)length);
                    _DbStream.Read(_databuffer, 0, (int)SRG.I(_databuffer));

                    // The same SRG.I value serves as read count and as the size passed to AB, so
                    // both agree with the buffer allocated from the stream length.
                    _RetVal = (BB.AB(_databuffer, (int)SRG.I(_databuffer), HLG.I, AB) == 0);
                    _DbStream.Close();
                }
            }
            catch (Exception ex)
            {
                VPK.I(ASG.I(MRG.I(2436), ex), (UPK)16);
                _RetVal = false;
            }

            if (_RetVal == false)
            {
                BB = null;
            }

            return _RetVal;
        }

        /// <summary>
        /// Produces a raw COM pointer for the type from VRG.I through MLG.vn. instance stays
        /// IntPtr.Zero when an exception occurs. When RRG.I(instance, IntPtr.Zero) returns true the
        /// call is reported and returns false, though instance keeps what MLG.vn gave.
        /// </summary>
        private static bool CreateInstance(out IntPtr instance)
        {
            bool _RetVal = true;
            instance = IntPtr.Zero;
            try
            {
                instance = MLG.vn(Type.GetTypeFromHandle(VRG.I()));
                if (RRG.I(instance, IntPtr.Zero) == true)
                {
                    VPK.I(MRG.I(2471), (UPK)16);
                    return false;
                }                
            }
            catch(Exception ex)
            {
                VPK.I(ORG.I(MRG.I(2552), ex.Message), (UPK)16);
                _RetVal = false;
            }

            return _RetVal;
        }

        /// <summary>
        /// Opens an existing database file, names it and writes key bytes back into it. An empty
        /// name falls back to deviceName with a report, and an absent file is reported and gives
        /// null. dirType sets three values: ILG.CB gives type 0, HLG.I and flag 1; ILG.BB gives
        /// type 1, HLG.I and flag 1; ILG.AB and ILG.Z give type 1, HLG.I and flag 3; any other
        /// keeps type 1, HLG.Z and flag 3. A false from AB or WriteKeyFile releases the object
        /// through MC and returns null.
        /// </summary>
        private static JLG OpenDatabaseFile(string filePath, string deviceName, string key, string name, ILG dirType)
        {
            JLG _RetVal = null;

            if (string.IsNullOrEmpty(name))
            {
                VPK.I(MRG.I(2599), (UPK)16);
                name = deviceName;
            }

            try
            {
                if (File.Exists(filePath) == false)
                {
                    VPK.I(MRG.I(2688), (UPK)16);
                    return null;
                }

                byte _flag = 3;
                int _Type = 1;
                HLG _DirFlag = HLG.Z;
                if (dirType == ILG.CB)
                {
                    _Type = 0;
                    _DirFlag = HLG.I;
                    _flag = 1;
                }
                else if (dirType == ILG.BB)
                {
                    _DirFlag = HLG.I;
                    _flag = 1;
                }
                else if (dirType == ILG.AB || dirType == ILG.Z)
                {
                    _DirFlag = HLG.I;
                }

                bool _Success = true;
                
                _RetVal = ULG.I();

                // The file is opened directly with FileStream here, not through a device NMG as in
                // I(NMG, string, int, out JLG).
                using (FileStream _DbStream = new FileStream(filePath, FileMode.Open))
                {
                    long lenght = _DbStream.Length;
                    byte[] _databuffer = PRG.I((int)lenght);
                    int ret = _DbStream.Read(_databuffer, 0, (int)SRG.I(_databuffer));
                    _Success = (_RetVal.AB(_databuffer, (int)SRG.I(_databuffer), _DirFlag, _Type) == 0);

                    if (_Success)
                    {
                        // The stream must be closed before WriteKeyFile opens the same path again.
                        // FileStream(path, FileMode.Open) asks for read and write access while
                        // sharing only read, so a second open on a still-open handle fails.
                        _DbStream.Close();
                        long _ID = 0;
                        // The id read result is ignored, and the name is set with whatever id
                        // comes back.
                        ULG.I(_RetVal, out _ID);
                        ULG.I(_RetVal, (long)_ID, name);
                        // Example: ILG.BB leaves _flag at 1, so WriteKeyFile also runs vt on the
                        // file.
                        _Success = ULG.WriteKeyFile(_RetVal, (int)_flag, filePath, key, deviceName);
                    }

                    if (_Success == false)
                    {
                        VPK.I(MRG.I(2765), (UPK)16);
                        if (_RetVal != null)
                        {

                            // MC's return value is not used, and the reference is dropped right
                            // after.
                            int _Release = _RetVal.MC();
                        }
                        _RetVal = null;
                    }

                    _DbStream.Dispose();
                }
            }
            catch (Exception ex)
            {
                VPK.I(ORG.I(MRG.I(2836), ex.Message), (UPK)16);
                _RetVal = null;
            }

            return _RetVal;
        }

        /// <summary>
        /// Opens path and writes key bytes for deviceName through I(JLG, string, string, Stream),
        /// then runs vt on the file with key when flag is 1. A new FileStream starts at position 0,
        /// so the key bytes overwrite the start of the file rather than being appended. The key
        /// write's result is ignored; only an exception gives false.
        /// </summary>
        private static bool WriteKeyFile(JLG database, int flag, string path, string key, string deviceName)
        {
            try
            {
                using (FileStream _Stream = new FileStream(path, FileMode.Open))
                {
                    bool VarTemp = ULG.I(database, deviceName, key, _Stream);
                }

                if (flag == 1)
                {
                    ULG.vt(path, key);
                }

                return true;
            }
            catch (Exception ex)
            {
                VPK.I(ORG.I(MRG.I(2901), ex.Message), (UPK)16);
                return false;
            }
        }

        public static ILG I(int I, string Z)
        {
            if (string.IsNullOrEmpty(Z))
            {
                return ILG.I;
            }

            ILG _DirType = ILG.GB;
            if (I >= 4)
            {
                if (I == 5)
                {
                    _DirType = ILG.EB;
                }
                else if (I == 6)
                {
                    _DirType = ILG.FB;
                }
                else if (I == 7)
                {
                    _DirType = ILG.GB;
                }
            }
            else
            {
                string _DirName = Z.Trim().ToLower().Replace(MRG.I(681), string.Empty);
                // Order matters: a name holding both the 1472 and the 1461 marker is classed BB,
                // since that test runs first.
                if (_DirName.Contains(MRG.I(1472)))
                {
                    _DirType = ILG.BB;
                }
                else if (_DirName.Contains(MRG.I(1461)))
                {
                    _DirType = ILG.AB;
                }
                else if (_DirName.Contains(MRG.I(1483)))
                {
                    _DirType = ILG.Z;
                }
                else if (_DirName.Contains(MRG.I(2970))
                    || _DirName.Contains(MRG.I(2985))
                    || _DirName.Contains(MRG.I(2996))
                    || _DirName.Contains(MRG.I(3007))
                    || _DirName.Contains(MRG.I(3018)))
                {
                    _DirType = ILG.CB;
                }
                else if (_DirName.Contains(MRG.I(1248)))
                {
                    _DirType = ILG.DB;
                }
                else
                {
                    // The report embeds the normalized name between two MRG texts.
                    _DirType = ILG.I;
                    VPK.I(ZRG.I(MRG.I(3029), _DirName, MRG.I(3062)), (UPK)16);
                }
            }

            return _DirType;
        }

        /// <summary>
        /// Sets count bytes from offset onward to zero in place; a range past the end of buffer
        /// throws IndexOutOfRangeException.
        /// </summary>
        private static void ZeroBytes(ref byte[] buffer, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                buffer[i] = 0x0;
            }
        }

        public static void vt(string I, string Z)
        {
            using (FileStream _Stream = new FileStream(I, FileMode.Open))
            {
                byte[] _HexBytes = QRG.I;
                
                BinaryReader _BinaryReader = new BinaryReader(_Stream);
                // Seeking to 0 makes the read cover the file from its first byte.
                long _Result = _BinaryReader.BaseStream.Seek(0, SeekOrigin.Begin);
                byte[] _Buffer = PRG.I((int)_BinaryReader.BaseStream.Length);
                int _Result2 = _BinaryReader.Read(_Buffer, 0, (int)SRG.I(_Buffer));

                ULG.ZeroBytes(ref _Buffer, 24, 8);  
                
                ULG.ZeroBytes(ref _Buffer, 50, 20); 
                
                ULG.ZeroBytes(ref _Buffer, 88, 20); 
                
                // The zeroed ranges include 88–107, where the result is written, so ENG.I sees
                // zeros there whatever the file held.
                _HexBytes = ENG.I(Z, _Buffer);
                
                BinaryWriter _BinaryWriter = new BinaryWriter(_Stream);
                long _Result3 = _BinaryWriter.Seek(88, SeekOrigin.Begin);
                _BinaryWriter.Write(_HexBytes, 0, (int)SRG.I(_HexBytes));
                // Closing the BinaryWriter also closes _Stream, so the Close after it has nothing
                // left to do.
                _BinaryWriter.Close();

                _Stream.Close();
            }
        }

        /// <summary>
        /// Writes key bytes for device string Z and key AB into stream BB. Z is stripped of
        /// MRG.I(681), lowercased and tested in order: marker 3121 gives PKG.Z, four markers give
        /// PKG.I, two give PKG.BB, and no hit leaves PKG.AB. I.BB returns the needed length, a
        /// buffer of that length is filled by I.CB with the same PKG value, and the bytes go to
        /// BB's current position. Returns true only when both calls return 0 and SRG.I of the
        /// buffer is non-zero.
        /// </summary>
        public static bool I(JLG I, string Z, string AB, Stream BB)
        {
            int _Length;
            PKG _Device = PKG.AB;

            Z = Z.Replace(MRG.I(681), string.Empty).ToLower();
            if (Z.Contains(MRG.I(3121)))
            {
                _Device = PKG.Z;
            }
            else if (Z.Contains(MRG.I(2970))
                || Z.Contains(MRG.I(2985))
                || Z.Contains(MRG.I(2996))
                || Z.Contains(MRG.I(1472)))
            {
                _Device = PKG.I;
            }
            else if (Z.Contains(MRG.I(1248)) 
                || Z.Contains(MRG.I(3136)))
            {
                _Device = PKG.BB;
            }

            // The length comes first so the buffer below can be sized exactly; AB is lowercased
            // before it is passed.
            bool _Success = (I.BB(AB.ToLower(), _Device, out _Length) == 0);
            if (!_Success)
            {
                return false;
            }

            byte[] _ProtectedBytes = PRG.I(_Length);
            _Success = (I.CB((int)_Device, _ProtectedBytes, _Length) == 0);
            if (!_Success)
            {
                return false;
            }

            if ((int)SRG.I(_ProtectedBytes) != 0)
            {
                BB.Write(_ProtectedBytes, 0, _Length);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the object's own byte block into stream Z. I.I reports its length, I.Z fills a
        /// buffer of that size, and the full buffer goes to Z. A null object, or a non-zero result
        /// from either call, gives false with nothing written.
        /// </summary>
        public static bool Z(JLG I, Stream Z)
        {
            if (I == null)
            {
                return false;
            }

            int _Length;
            bool _Success = (I.I(out _Length) == 0);
            if (_Success == false)
            {
                return false;
            }

            byte[] _ProtectedBytes = PRG.I(_Length);
            _Success = (I.Z(_ProtectedBytes, _Length) == 0);
            if (_Success == false)
            {
                return false;
            }

            Z.Write(_ProtectedBytes, 0, (int)SRG.I(_ProtectedBytes));
            return true;
        }

        /// <summary>
        /// Returns true when I.QB returns 0 for id Z. All outputs are discarded, so EnsurePlaylist
        /// uses this as an existence test. One int variable receives every int output because none
        /// are read.
        /// </summary>
        public static bool I(JLG I, long Z)
        {
            string nonvideoStyle = string.Empty;
            int iPodExit;
            long iPodLastStop;
            return (I.QB(Z, out iPodExit, out iPodExit, out iPodExit, out iPodExit, out iPodLastStop, out iPodExit, out iPodExit, out iPodExit, out iPodExit, ref nonvideoStyle, out iPodExit, out iPodExit) == 0);
        }

        /// <summary>
        /// Creates the entry for UMG Z through I.UB, with Z.I as id and Z.Z as name. The derived
        /// arguments are: 1 when Z.GB is true, 1 when Z.EB is true, 1 when Z.HB is TMG.FB, the
        /// numeric value of Z.HB, and Z.BB converted with YNK.HB; the rest are fixed zeros. Returns
        /// true when UB returns 0.
        /// </summary>
        public static bool I(JLG I, UMG Z)
        {
            JLG _Obj = I;
            long _ID = Z.I;
            int _TvShowFlag;
            
            if (Z.GB == true)
            {
                _TvShowFlag = 1;
            }
            else
            {
                _TvShowFlag = 0;
            }

            int _Result = _Obj.UB(_ID 
                , _TvShowFlag
                , Z.EB ? 1 : 0
                , 0
                , Z.HB == TMG.FB ? 1 : 0
                , 0
                , 0x0L
                , 0
                , (int)Z.HB
                , 0
                , (int)YNK.HB(Z.BB)
                , Z.Z);
           
            return (_Result == 0);
        }

        /// <summary>
        /// Calls I.VB for id Z and maps a zero result to true.
        /// </summary>
        public static bool Z(JLG I, long Z)
        {
            bool _Success = (I.VB(Z) == 0);
            return _Success;
        }

        /// <summary>
        /// Calls I.WB(Z, AB). RebuildPlaylist and AddTracksToPlaylist call it with a playlist id
        /// and a track id, and throw on false.
        /// </summary>
        public static bool I(JLG I, long Z, long AB)
        {
            bool _Success = (I.WB(Z, AB) == 0);
            return _Success;
        }

        /// <summary>
        /// Calls I.XB(Z, AB); ClearPlaylist calls it with a playlist id and each id that vu listed
        /// under it.
        /// </summary>
        public static bool Z(JLG I, long Z, long AB)
        {
            bool _Success = (I.XB(Z, AB) == 0);
            return _Success;
        }

        /// <summary>
        /// Writes Z.BE as field 1 of entry Z.TB with the fixed flag FLG.I.
        /// </summary>
        public static bool I(JLG I, SMG Z)
        {
            int _oRes = I.KB(Z.TB, FLG.I, 1, Z.BE);
            return (_oRes == 0);
        }

        /// <summary>
        /// Same write as above, but the flag comes from Z.RM: FLG.Z when all PMG.DB bits are set in
        /// it, else FLG.DB.
        /// </summary>
        public static bool Z(JLG I, SMG Z)
        {
            FLG _Flag = (Z.RM & PMG.DB) == PMG.DB ? FLG.Z : FLG.DB;
            int _oRes = I.KB(Z.TB, _Flag, 1, Z.BE);
            return (_oRes == 0);
        }

        /// <summary>
        /// Writes string CB as field BB of entry Z, with null turned into an empty string first. AB
        /// is a numeric kind code mapped with I(int). The flag is FLG.Z when that kind has all
        /// PMG.DB bits, else FLG.DB. Example: AB = 0x9 maps to PMG.DB, so FLG.Z is used.
        /// </summary>
        public static bool I(JLG I, long Z, int AB, WLG BB, string CB)
        {
            if (string.IsNullOrEmpty(CB))
            {
                CB = string.Empty;
            }

            FLG _Flag = (ULG.I(AB) & PMG.DB) == PMG.DB ? FLG.Z : FLG.DB;
            int _Result = I.KB(Z, _Flag, (int)BB, CB);
            return (_Result == 0);
        }

        /// <summary>
        /// Same flag rule as the string overload, but writes the long value CB through I.LC.
        /// </summary>
        public static bool I(JLG I, long Z, int AB, VLG BB, long CB)
        {
            FLG _Flag = (ULG.I(AB) & PMG.DB) == PMG.DB ? FLG.Z : FLG.DB;
            int _Result = I.LC(Z, _Flag, (int)BB, CB);
            return (_Result == 0);
        }

        /// <summary>
        /// Writes BB as field 1 with the kind-based flag; SyncTrackGroups uses it to bring an
        /// entry's text in line with the library's BE.
        /// </summary>
        public static bool I(JLG I, long Z, int AB, string BB)
        {
            FLG _Flag = (ULG.I(AB) & PMG.DB) == PMG.DB ? FLG.Z : FLG.DB;
            int _Result = I.KB(Z, _Flag, 1, BB);
            return (_Result == 0);
        }

        /// <summary>
        /// Calls I.RB(Z, AB); the open, create and EnsurePlaylist paths use it to set a name for an
        /// id.
        /// </summary>
        public static bool I(JLG I, long Z, string AB)
        {
            bool _Success = (I.RB(Z, AB) == 0);
            return _Success;
        }

        /// <summary>
        /// Calls I.MB for id Z with the fixed FLG.I.
        /// </summary>
        public static bool AB(JLG I, long Z)
        {
            FLG _Flag = FLG.I;
            bool _Success = (I.MB(Z, _Flag) == 0);
            return _Success;
        }

        /// <summary>
        /// Unlike the masked tests above, AB is compared with PMG.DB for equality: exactly PMG.DB
        /// gives FLG.Z, and any other value gives FLG.I.
        /// </summary>
        public static bool I(JLG I, long Z, PMG AB)
        {
            FLG _Flag = AB == PMG.DB ? FLG.Z : FLG.I;
            bool _Success = (I.MB(Z, _Flag) == 0);
            return _Success;
        }

        /// <summary>
        /// Takes an id from I.NB, ignoring its result code, and calls I.XB with that id and Z.
        /// </summary>
        public static bool BB(JLG I, long Z)
        {
            long _iPodExit;
            int _Result = I.NB(out _iPodExit);
            return (I.XB(_iPodExit, Z) == 0);
        }

        /// <summary>
        /// Takes an id from I.NB the same way and calls I.WB with it and Z; I(JLG, VMG) calls this
        /// for each track it has just written.
        /// </summary>
        public static bool CB(JLG I, long Z)
        {
            long _iPodExit;
            int _Result = I.NB(out _iPodExit);
            return (I.WB(_iPodExit, Z) == 0);
        }

        /// <summary>
        /// Parses hex text at two characters per byte. The result has hex.Length / 2 bytes, so a
        /// trailing odd character is skipped. Convert.ToByte with base 16 throws FormatException on
        /// a non-hex pair. Example: "0A1F" gives {0x0A, 0x1F}, and "0A1" gives {0x0A}.
        /// </summary>
        private static byte[] HexToBytes(string hex)
        {
            byte[] intArray = PRG.I(hex.Length / 2);
            int num3 = 0;
            int num2 = 0;
            while (num2 < (int)SRG.I(intArray))
            {
                // num3 runs at twice num2: at num2 = 1 the pair at offsets 2–3 is parsed.
                intArray[num2] = Convert.ToByte(hex.Substring(num3, 2), 0x10);
                num3 += 2;
                num2++;
            }

            return intArray;
        }

        /// <summary>
        /// Builds the list of LNG entries, one per index below the count from vs. An entry whose HB
        /// is 1 is marked smart, and text from I.HC is hex-decoded into its DB. A null object is
        /// reported and gives null. An exception stops the loop and returns the entries built so
        /// far.
        /// </summary>
        public static List<LNG> vp(JLG I)
        {
            if (I == null)
            {
                VPK.I(MRG.I(3147), (UPK)31);
                return null;
            }

            List<LNG> _Playlists = new List<LNG>();
            try
            {
                // Get Playlist count
                int _Count = ULG.vs(I);

                // Populate Playlists
                for (int i = 0; i < _Count; i++)
                {
                    SKG _Playlist = new SKG(0);
                    // The return code is not checked; the entry is used as filled.
                    int ret = ULG.I(i, I, out _Playlist);

                    bool _isSmart = false;
                    string _Rules = string.Empty;
                    if (_Playlist.HB == 1)
                    {
                        _isSmart = true;
                        // The HC result code is ignored; only a non-empty _Rules leads to DB being
                        // set below.
                        int e = I.HC(_Playlist.I, _Playlist.HB, out _Rules);
                    }

                    // The numeric CB value becomes a DateTime through YNK.I.
                    DateTime _AddedDate = YNK.I((long)_Playlist.CB);
                    LNG _LlayList = new LNG(
                        _Playlist.I
                        , _Playlist.s
                        , string.Empty
                        , _AddedDate
                        , _isSmart                        
                        , (_Playlist.q == 1)
                        , _Playlist.DB
                        , false
                        , false);
                    // Parse Smart Rules
                    if (!string.IsNullOrEmpty(_Rules))
                    {
                        _LlayList.DB = ULG.HexToBytes(_Rules);
                    }
                    _Playlists.Add(_LlayList);
                }
            }
            catch (Exception ex)
            {
                VPK.I(ORG.I(MRG.I(3256), ex.Message), (UPK)31);
            }

            return _Playlists;
        }

        private static bool FindOrCreatePlaylistId(JLG database, List<LNG> playlists, int trackType, out long playlistId)
        {
            int _Count = 0;
            playlistId = 0;
            bool _Success = false;
            if (database.OB(out _Count) == 0)
            {
                long _Playlist;
                for (int i = 0; i < _Count; i++)
                {
                    if (database.PB(i, out _Playlist) == 0)
                    {
                        int _Type;
                        int _Time;
                        int _Added;
                        int _Modified;
                        long _Playcount;
                        int _CheckedCount;
                        int _CdNum;
                        int _PlType;
                        int _MasterFlag;
                        string _Name = string.Empty;
                        int _Podcast;
                        int _VideoFlag;
                        int _Result = database.QB(_Playlist, 
                            out _Type, 
                            out _Time, 
                            out _Added, 
                            out _Modified, 
                            out _Playcount, 
                            out _CheckedCount, 
                            out _CdNum, 
                            out _PlType, 
                            out _MasterFlag, 
                            ref _Name,
                            out _Podcast, 
                            out _VideoFlag);

                        // The first match wins, and the loop stops there.
                        if (_CdNum == trackType)
                        {
                            playlistId = _Playlist;
                            _Success = true;
                            break;
                        }
                    }
                }

                // Generate unique pid
                if (_Success == false)
                {
                    _Success = false;
                    long _UniqueId = 0L;
                    for (int i = 0; i < 3; i++)
                    {
                        _UniqueId = RandomNames.GenerateRandomLongId();
                        int _Index = playlists.FindIndex(p => p.I == _UniqueId);
                        if (_Index < 0)
                        {
                            break;
                        }

                        // The pause happens only after a clash; a first draw without a clash
                        // breaks out at once.
                        System.Threading.Thread.Sleep(50);
                    }
                    playlistId = _UniqueId;
                }
            }

            return _Success;
        }

        /// <summary>
        /// Maps a track kind to a playlist type number: PMG.CB gives 11, PMG.EB gives 34, and any
        /// other kind returns false with 0.
        /// </summary>
        private static bool GetTrackTypeFlag(PMG kind, out int flag)
        {
            flag = 0;   
            bool _Success = false;   
            if (kind == PMG.CB)
            {
                flag = 11;
                _Success = true;
            }
            else if(kind == PMG.EB)
            {
                flag = 34;
                _Success = true;
            }

            return _Success;
        }

        /// <summary>
        /// Makes sure a playlist exists for the kind of SMG AB, when that kind has a type number. A
        /// BB from 16 to 18 switches the date conversion from YNK.HB to YNK.EB. Without a matching
        /// playlist, one is created through I.UB with the id just drawn, the current time, and
        /// MRG.I(3359) as name for 11 or MRG.I(3374) for 34. Returns true whenever the kind has a
        /// type number, whatever UB returns. Example: RM = PMG.EB and BB = 17 give type 34 and a
        /// YNK.EB date.
        /// </summary>
        public static bool I(JLG I, List<LNG> Z, SMG AB, int BB)
        {        
            bool _RetVal = false;
            long _ID = 0;
            int _Flag = 0;
            bool kind = false;
            if (BB >= 16 && BB <= 18)
            {
                kind = true;
            }

            bool _Success = ULG.GetTrackTypeFlag(AB.RM, out _Flag);
            if (_Success)
            {
                _RetVal = true;

                // If does not exist create it
                _Success = ULG.FindOrCreatePlaylistId(I, Z, _Flag, out _ID);
                if (_Success == false)
                {
                    string _TrackTypeName = string.Empty;
                    if (_Flag == 11)
                    {
                        _TrackTypeName = MRG.I(3359);
                    }
                    else if (_Flag == 34)
                    {
                        _TrackTypeName = MRG.I(3374);
                    }

                    DateTime _TaggerDate = DateTime.Now;
                    if (kind == true)
                    {
                        int _oRet = I.UB(_ID, 0, 0, 24, (_Flag == 11 ? 1 : 0), 0, 0x0, 0, _Flag, 0, (int)YNK.EB(_TaggerDate), _TrackTypeName);
                    }
                    else
                    {
                        int _oRet = I.UB(_ID, 0, 0, 24, (_Flag == 11 ? 1 : 0), 0, 0x0, 0, _Flag, 0, (int)YNK.HB(_TaggerDate), _TrackTypeName);
                    }
                }
            }

            return _RetVal;
        }

        /// <summary>
        /// Writes SMG Z as entry Z.TB with the fixed flag FLG.I. A CB above 0 sets the _isPodcast
        /// argument to 1, and CB is also passed on with BB. A DB from 16 to 18 sends every date
        /// through YNK.EB, other values through YNK.HB. After I.JB, string fields go through I.LB,
        /// each optional one only when non-empty, followed by the type text from vx and the path.
        /// Always returns true; the JB and LB codes are not checked.
        /// </summary>
        public static bool I(JLG I, SMG Z, PMG AB, int BB, int CB, int DB)
        {
            int _isPodcast = 0;
            if (CB > 0)
            {
                _isPodcast = 1;
            }

            bool kind = false;
            if (DB >= 16 && DB <= 18)
            {
                kind = true;
            }

            // Get the type of track
            // Get ext            
            string _ext = Path.GetExtension(Z.LB).ToLower();
            // The file type code hashes the extension without its dot, uppercased and reversed,
            // joined with MRG.I(681). Example: ".mp3" becomes "MP3" and then "3PM" before ORG.I
            // and UAN.I.
            char[] _ExtChars = _ext.Trim('.').ToUpper().ToCharArray();
            Array.Reverse(_ExtChars);
            int _fileType = (int)UAN.I(ORG.I(MRG.I(681), new string(_ExtChars)));

            // 256 is passed when the lowercased extension contains MRG.I(3391), otherwise 0.
            int _hasVideo = _ext.ToLower().Contains(MRG.I(3391)) ? 256 : 0;
            FLG _Flag = FLG.I;

            int _oRet = 0;
            if (kind)
            {
                _oRet = I.JB(
                   Z.TB    
                   , _Flag
                   , _fileType
                   , _hasVideo
                   , (int)YNK.EB(DateTime.Now)
                   , (int)Z.FK
                   , (int)Z.PM
                   , Z.YCB
                   , Z.WM
                   , Z.XCB
                   , Z.VCB
                   , (int)YNK.EB(Z.RB)
                   , _isPodcast
                   , 0
                   , (Z.PB & QMG.AB) == QMG.AB ? 1 : 0
                   , (int)ULG.GetMediaKind(Z.PB, AB)
                   , (int)YNK.EB(Z.PCB)
                   , BB
                   , CB
                   );
            }
            else
            {
                _oRet = I.JB(
                   Z.TB 
                   , _Flag
                   , _fileType
                   , _hasVideo
                   , (int)YNK.HB(DateTime.Now)
                   , (int)Z.FK
                   , (int)Z.PM
                   , Z.YCB
                   , Z.WM
                   , Z.XCB
                   , Z.VCB
                   , (int)YNK.HB(Z.RB)
                   , _isPodcast
                   , 0
                   , (Z.PB & QMG.AB) == QMG.AB ? 1 : 0
                   , (int)ULG.GetMediaKind(Z.PB, AB)
                   , (int)YNK.HB(Z.PCB)
                   , BB
                   , CB
                   );
            }

            // Update strings
            int _Ret1 = I.LB(Z.TB, _Flag, 1, Z.BE);
            if (!string.IsNullOrEmpty(Z.SM))
            {
                int _Ret = I.LB(Z.TB, _Flag, 4, Z.SM);
            }
            if (!string.IsNullOrEmpty(Z.BDB))
            {
                int _Ret = I.LB(Z.TB, _Flag, 22, Z.BDB);
            }
            if (!string.IsNullOrEmpty(Z.CDB))
            {
                int _Ret = I.LB(Z.TB, _Flag, 12, Z.CDB);
            }
            if (!string.IsNullOrEmpty(Z.TM))
            {
                int _Ret = I.LB(Z.TB, _Flag, 3, Z.TM);
            }
            if (!string.IsNullOrEmpty(Z.UM))
            {
                int _Ret = I.LB(Z.TB, _Flag, 5, Z.UM);
            }
            if (!string.IsNullOrEmpty(Z.CT))
            {
                int _Ret = I.LB(Z.TB, _Flag, 18, Z.CT);
            }

            int _Ret3 = I.LB(Z.TB, _Flag, 6, ULG.vx(_ext));

            // Add the filepath
            string _FilePath = Z.LB;
            // Path form for field 2: everything up to and including the first ':' is dropped, then
            // each '/' and '\' becomes ':'. Example: "E:\Music\a.mp3" gives ":Music:a.mp3". A path
            // with no ':' keeps its start.
            int _Index = _FilePath.IndexOf(':');
            if (_Index >= 0)
            {
                _FilePath = _FilePath.Substring(_Index + 1);
            }
            string _SysPath = _FilePath.Replace('/', ':').Replace('\\', ':');
            int _Ret2 = I.LB(Z.TB, _Flag, 2, _SysPath);

            return true;
        }

        /// <summary>
        /// Writes SMG Z as a library track; the sync code uses this variant. The flag is FLG.Z when
        /// Z.RM has all PMG.DB bits, else FLG.I. Dates always go through YNK.HB, the podcast
        /// argument and the two trailing arguments are 0, and no field 18 is written. Always
        /// returns true.
        /// </summary>
        public static bool I(JLG I, SMG Z, PMG AB)
        {
            // Get the type of track
            // Get ext            
            string _ext = Path.GetExtension(Z.LB).ToLower();
            char[] _ExtChars = _ext.Trim('.').ToUpper().ToCharArray();
            Array.Reverse(_ExtChars);
            int _fileType = (int)UAN.I(ORG.I(MRG.I(681), new string(_ExtChars)));

            int _hasVideo = _ext.ToLower().Contains(MRG.I(3391)) ? 256 : 0;
            FLG _Flag = (Z.RM & PMG.DB) == PMG.DB ? FLG.Z : FLG.I;

            // Values above 1000 are divided by 1000. Example: 245000 becomes 245, while 900 is
            // passed unchanged.
            int _oRet = I.JB(
               Z.TB 
               , _Flag
               , _fileType
               , _hasVideo
               , (int)YNK.HB(DateTime.Now)
               , (int)Z.FK
               , (int)Z.PM
               , Z.YCB
               , Z.WM
               , ((Z.XCB > 1000) ? Z.XCB / 1000 : Z.XCB) // convert from ms to s
               , Z.VCB
               , (int)YNK.HB(Z.RB)
               , 0
               , 0
               , (Z.PB & QMG.AB) == QMG.AB ? 1 : 0
               , (int)ULG.GetMediaKind(Z.PB, AB)
               , (int)YNK.HB(Z.PCB)
               , 0
               , 0
               );

            // Update strings
            int _Ret1 = I.LB(Z.TB, _Flag, 1, Z.BE);
            if (!string.IsNullOrEmpty(Z.SM))
            {
                int _Ret = I.LB(Z.TB, _Flag, 4, Z.SM);
            }
            if (!string.IsNullOrEmpty(Z.BDB))
            {
                _Ret1 = I.LB(Z.TB, _Flag, 22, Z.BDB);
            }
            if (!string.IsNullOrEmpty(Z.CDB))
            {
                int _Ret = I.LB(Z.TB, _Flag, 12, Z.CDB);
            }
            if (!string.IsNullOrEmpty(Z.TM))
            {
                int _Ret = I.LB(Z.TB, _Flag, 3, Z.TM);
            }
            if (!string.IsNullOrEmpty(Z.UM))
            {
                int _Ret = I.LB(Z.TB, _Flag, 5, Z.UM);
            }

            // _Ret1 is reused for later calls, and none of the codes are read.
            _Ret1 = I.LB(Z.TB, _Flag, 6, ULG.vx(_ext));

            // Add the filepath
            string _FilePath = Z.LB;
            int _Index = _FilePath.IndexOf(':');
            if (_Index >= 0)
            {
                _FilePath = _FilePath.Substring(_Index + 1);
            }
            string _SysPath = _FilePath.Replace('/', ':').Replace('\\', ':');
            int _Ret2 = I.LB(Z.TB, _Flag, 2, _SysPath);

            return true;
        }

        /// <summary>
        /// Returns the count output of Z.SB for id I; SB's result code is ignored.
        /// </summary>
        public static int  I(long I, JLG Z)
        {
            int _RetVal = 0;
            int _Result = Z.SB(I, out _RetVal);
            return _RetVal;
        }

        /// <summary>
        /// Reads the object's id through I(JLG, out long) and passes it with Z and AB to I.GC,
        /// returning GC's code; the id read is not checked.
        /// </summary>
        public static int I(JLG I, int Z, byte[] AB)
        {
            int _Result = -1;
            long _ID = 0x0L;
            ULG.I(I, out _ID);
            _Result = I.GC(_ID, Z, AB);
            return _Result;
        }

        public static int I(long I, int Z, JLG AB, out long BB)
        {
            int _Result = AB.TB(I, Z, out BB);
            return 0;
        }

        /// <summary>
        /// Returns true when the first output of I.QB for id Z is non-zero; the other outputs and
        /// QB's code are discarded.
        /// </summary>
        public static bool DB(JLG I, long Z)
        {
            bool _Success = false;
            long _ID;
            int _geniusID;
            int _Rating;
            int _gapless;
            int _PreGap;
            int _PostGap;
            int _SoundCheck;
            int _Volume;
            int _StartTime;
            int _StopTime;
            string _Description = string.Empty;
            int _Artwork;

            I.QB(Z, out _Artwork, out _geniusID, out _Rating, out _gapless, out _ID, out _PreGap, out _PostGap, out _SoundCheck, out _Volume, ref _Description, out _StartTime, out _StopTime);
            if (_Artwork != 0)
            {
                _Success = true;
            }
           
            return _Success;
        }

        /// <summary>
        /// Reads the object's id through I.NB and gives true on a zero result.
        /// </summary>
        public static bool I(JLG I, out long Z)
        {
            return (I.NB(out Z) == 0);  
        }

        /// <summary>
        /// Returns the string output of I.QB for the object's own id from I.NB. Neither code is
        /// checked, and _Path starts as an empty string before the call.
        /// </summary>
        public static string vq(JLG I)
        {
            long _itdbid;
            I.NB(out _itdbid);

            string _Path = string.Empty;
            long pid;
            int _Count = 0;
            int _Result = I.QB(_itdbid, out _Count, out _Count, out _Count, out _Count, out pid, out _Count, out _Count, out _Count, out _Count, ref _Path, out _Count, out _Count);
            return _Path;
        }

        /// <summary>
        /// Collects every id listed under I. The count comes from Z.SB, then Z.TB fills AB index by
        /// index, and BB is set to the count. No code is checked and the return is always 0, while
        /// the array length equals the reported count.
        /// </summary>
        public static int I(long I, JLG Z, out long[] AB, out int BB)
        {
            int _Count = 0;
            int _Result = Z.SB(I, out _Count);
            BB = _Count;

            AB = new long[_Count];

            int i = 0;
            long _oTrack = 0;
            for (i = 0; i < _Count; i++)
            {
                _oTrack = 0;
                Z.TB(I, i, out _oTrack);
                AB[i] = _oTrack;
            }

            return 0;
        }

        /// <summary>
        /// Lists every playlist id by index through I.OB and I.PB. Any non-zero code throws
        /// InvalidOperationException, so callers get either the full list or an exception.
        /// </summary>
        public static long[] vr(JLG I)
        {
            List<long> _Playlists = new List<long>();
            long playlist;
            int _Index = 0;
            if (I.OB(out _Index) == 0)
            {
                for (int i = 0; i < _Index; i++)
                {
                    if (I.PB(i, out playlist) != 0)
                    {
                        throw new InvalidOperationException(MRG.I(3398));
                    }
                    _Playlists.Add(playlist);
                }
            }
            else
            {
                throw new InvalidOperationException(MRG.I(3398));
            }

            return _Playlists.ToArray();
        }

        /// <summary>
        /// Lists the ids under Z through I.SB and I.TB, throwing on any non-zero code like vr.
        /// </summary>
        public static long[] vu(JLG I, long Z)
        {
            List<long> _Tracks = new List<long>();
            int _TrackCount;
            if (I.SB(Z, out _TrackCount) != 0)
            {
                throw new InvalidOperationException(MRG.I(3439));
            }
            
            for (int i = 0; i < _TrackCount; i++)
            {
                long _Track;
                if (I.TB(Z, i, out _Track) != 0)
                {
                    throw new InvalidOperationException(MRG.I(3534));
                }
                _Tracks.Add(_Track);
            }
            return _Tracks.ToArray();
        }

        /// <summary>
        /// Syncs the VMG library into an open object. Z.CB runs first, and Z.DB runs in the finally
        /// block even when a step throws. SyncTrackGroups first reconciles existing entries and
        /// returns the library ids it found. Each library track from Z.HB(PMG.Z) not among them is
        /// written and passed to CB. Playlists the library no longer has are then removed, and the
        /// library's playlists are ensured and refilled. Failures throw InvalidOperationException
        /// to the caller.
        /// </summary>
        public static void I(JLG I, VMG Z)
        {
            try
            {
                // Update local database first
                Z.CB();

                List<long> _Playlists = ULG.SyncTrackGroups(I, Z);

                SMG _Track;
                SMG[] _TVShowTracks = Z.HB(PMG.Z);
                for (int i = 0; i < _TVShowTracks.Length; i++)
                {
                    _Track = _TVShowTracks[i];
                    // Tracks found by SyncTrackGroups were already handled there, so only the
                    // others are written here.
                    if (!_Playlists.Contains((long)_Track.TB))
                    {
                        // The track's own RM is passed as the kind, which sets the flag inside
                        // I(JLG, SMG, PMG).
                        if (!ULG.I(I, _Track, _Track.RM))
                        {
                            throw new InvalidOperationException(MRG.I(3398));
                        }

                        if (!CB(I, _Track.TB))
                        {
                            throw new InvalidOperationException(MRG.I(3398));
                        }
                    }
                }

                // Remove deleted playlists            
                ULG.RemoveDeletedPlaylists(I, Z);

                // The TMG.HB and TMG.FB playlists are each handled once, for the first one of that
                // type; later ones of the same type are skipped.
                bool _PodcastChecked = false;
                bool _SmartChecked = false;
                UMG _Playlist;
                UMG[] _Playlists1 = Z.QB();
                for (int i = 0; i < _Playlists1.Length; i++)
                {
                    _Playlist = _Playlists1[i];
                    long _Obj = _Playlist.I;
                    TMG _Type = _Playlist.HB;
                    if (_Type == TMG.HB)
                    {
                        if (!_SmartChecked)
                        {
                            _SmartChecked = true;
                            ULG.EnsurePlaylist(I, _Playlist, _Obj);
                            ULG.RebuildPlaylist(I, Z, _Playlist);
                        }
                        continue;
                    }
                    else if (_Type == TMG.FB)
                    {
                        if (!_PodcastChecked)
                        {
                            _PodcastChecked = true;
                            ULG.EnsurePlaylist(I, _Playlist, _Obj);
                            ULG.RebuildPlaylist(I, Z, _Playlist);
                        }
                        continue;
                    }
                    else if (_Playlist.FB == false)
                    {
                        // Any other playlist is handled only when its FB is false; with FB true it
                        // is skipped.
                        ULG.EnsurePlaylist(I, _Playlist, _Obj);
                        ULG.RebuildPlaylist(I, Z, _Playlist);
                        continue;
                    }
                }
            }
            finally
            {
                Z.DB();
            }
        }

        /// <summary>
        /// Refills one playlist from the library, throwing on any failed add. A TMG.HB playlist is
        /// cleared and given every PMG.EB track, and a TMG.FB playlist is cleared and given every
        /// PMG.CB track. Of the other types, only a TMG.I playlist with FB false is cleared and
        /// given the ids from library.SB(playlist.I, PMG.Z). All others are left as they are.
        /// </summary>
        private static void RebuildPlaylist(JLG database, VMG library, UMG playlist)
        {
            switch (playlist.HB)
            {
                case TMG.HB:
                    {
                        ULG.ClearPlaylist(database, playlist.I);

                        SMG _Track;
                        SMG[] _Podcasts = library.HB(PMG.EB);
                        for (int i = 0; i < _Podcasts.Length; i++)
                        {
                            _Track = _Podcasts[i];
                            if (!ULG.I(database, playlist.I, _Track.TB))
                            {
                                throw new InvalidOperationException(MRG.I(3619));
                            }
                        }
                    }
                    break;

                case TMG.FB:
                    {
                        ULG.ClearPlaylist(database, playlist.I);

                        SMG _Track;
                        SMG[] _TVShows = library.HB(PMG.CB);
                        for (int i = 0; i < _TVShows.Length; i++)
                        {
                            _Track = _TVShows[i];
                            if (!ULG.I(database, playlist.I, _Track.TB))
                            {
                                throw new InvalidOperationException(MRG.I(3619));
                            }
                        }
                    }
                    break;

                default:
                    {
                        if (!playlist.FB)
                        {
                            if (playlist.HB == TMG.I)
                            {
                                ULG.ClearPlaylist(database, playlist.I);

                                long[] _iPods = library.SB(playlist.I, PMG.Z);
                                for (int i = 0; i < _iPods.Length; i++)
                                {
                                    long _Track = _iPods[i];
                                    if (!ULG.I(database, playlist.I, _Track))
                                    {
                                        throw new InvalidOperationException(MRG.I(3619));
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Fetches every id under playlistId through vu, then calls Z(JLG, long, long) for each and
        /// throws on a failure. The whole list is taken up front, so the calls do not disturb the
        /// loop.
        /// </summary>
        private static void ClearPlaylist(JLG database, long playlistId)
        {
            long _iPod;
            long[] _iPods = vu(database, playlistId);
            for (int i = 0; i < _iPods.Length; i++)
            {
                _iPod = _iPods[i];
                if (!ULG.Z(database, playlistId, _iPod))
                {
                    throw new InvalidOperationException(MRG.I(3619));
                }
            }
        }

        /// <summary>
        /// Makes playlistId exist with the library's name. If the existence test I(JLG, long)
        /// passes, QB is read again for the stored name. RB is called only when that name differs
        /// from playlist.Z by an ordinal, case-sensitive comparison. Otherwise the entry is created
        /// through UB with the numeric type HB, a 1 in the fifth argument for TMG.FB, and the date
        /// from YNK.HB. A failed read or create throws.
        /// </summary>
        private static void EnsurePlaylist(JLG database, UMG playlist, long playlistId)
        {
            if (ULG.I(database, playlistId))
            {
                long _ID;
                int dummy;
                int _oType;
                string _oName = string.Empty;
                string _iName = string.Empty;
                if (database.QB(playlistId, out _oType, out dummy, out dummy, out dummy, out _ID, out dummy, out dummy, out dummy, out dummy, ref _oName, out dummy, out dummy) == 0)
                {
                    if (!string.Equals(playlist.Z, _oName))
                    {
                        ULG.I(database, playlistId, playlist.Z);
                    }
                }
                else
                {
                    throw new InvalidOperationException(MRG.I(3398));
                }
            }
            else
            {
                // If does not exist create it
                int _Result = database.UB(
                    playlistId,
                    0,
                    0,
                    0,
                    (playlist.HB == TMG.FB ? 1 : 0),
                    0,
                    0x0L,
                    0,
                    (int)playlist.HB,
                    0,
                    (int)YNK.HB(playlist.BB),
                    playlist.Z
                    );                
                if (_Result != 0)
                {
                    throw new InvalidOperationException(MRG.I(3398));
                }
            }
        }

        /// <summary>
        /// Calls VB for each id from vr that library.RB does not know. Since &amp;&amp;
        /// short-circuits, ids the library still has are never passed to VB. A non-zero VB result
        /// throws.
        /// </summary>
        private static void RemoveDeletedPlaylists(JLG database, VMG library)
        {
            long _ID;
            long[] _Lists = vr(database);
            for (int i = 0; i < _Lists.Length; i++)
            {
                _ID = _Lists[i];
                if (library.RB(_ID) == null && database.VB(_ID) != 0)
                {
                    throw new InvalidOperationException(MRG.I(3398));
                }
            }
        }

        private static List<long> SyncTrackGroups(JLG database, VMG library)
        {
            List<long> _GroupList = new List<long>();
            _GroupList.Clear();
            TKG _Playlist = new TKG();
            // _Playlist is reset through URG.I before the loop; EC then fills it for each index.
            URG.I(ref _Playlist);
            try
            {
                for (int i = database.CC() - 1; i >= 0; i--) // iterate backwards so item will not shift index.
                {
                    string _Title = string.Empty;
                    if (database.EC(i, out _Playlist, out _Title) == 0)
                    {
                        SMG _Track = library.IB(_Playlist.I);
                        if (_Track == null)
                        {
                            // Track was deleted so changing type
                            ULG.RemoveFromPlaylists(database, _Playlist);
                            // Example: a GB of 0x9 maps to PMG.DB, so I(JLG, long, PMG) passes
                            // FLG.Z to MB; any other kind passes FLG.I.
                            PMG _TrackType = ULG.I((int)_Playlist.GB);
                            if (!ULG.I(database, _Playlist.I, _TrackType))
                            {
                                VPK.I(MRG.I(3398), (UPK)16);
                            }
                        }
                        else
                        {
                            _GroupList.Add(_Track.TB);

                            if ((long)_Playlist.I != 0)
                            {
                                // string.Equals is ordinal and case-sensitive, so a change in case
                                // alone also triggers the rewrite.
                                if (!string.Equals(_Track.BE, _Playlist.ao))
                                {
                                    if (!ULG.I(database, (long)_Playlist.I, (int)_Playlist.GB, _Track.BE))
                                    {
                                        VPK.I(MRG.I(3676), (UPK)16);
                                    }
                                }
                            }
                            else
                            {
                                VPK.I(MRG.I(3676), (UPK)16);
                            }
                        }
                    }
                    else
                    {
                        VPK.I(MRG.I(3676), (UPK)16);
                    }
                }
            }
            catch (Exception ex)
            {
                VPK.I(ORG.I(MRG.I(3749), ex.Message), (UPK)16);
            }

            return _GroupList;
        }

        /// <summary>
        /// Takes entry out of every playlist. Each playlist's ids come from vu, and XB is called
        /// only where an id equals entry.I, since &amp;&amp; stops at the comparison. A non-zero XB
        /// result throws.
        /// </summary>
        private static void RemoveFromPlaylists(JLG database, TKG entry)
        {
            long _ID;
            long[] _Lists = vr(database);
            for (int i = 0; i < _Lists.Length; i++)
            {
                _ID = _Lists[i];
                long _Track;
                long[] _Tracks = vu(database, _ID);
                int j = 0;
                while (j < (int)LSG.I(_Tracks))
                {
                    _Track = _Tracks[j];
                    if ((long)_Track == entry.I && database.XB((long)_ID, (long)entry.I) != 0)
                    {
                        throw new InvalidOperationException(MRG.I(3398));
                    }
                    j++;
                }
            }
        }

        /// <summary>
        /// Passes Z to I.FC and returns its code with AB as the output; AB is zeroed first.
        /// </summary>
        public static int I(JLG I, long Z, out long AB)
        {
            AB = 0;
            return I.FC(Z, out AB);
        }

        /// <summary>
        /// Returns the count from I.OB; its result code is ignored.
        /// </summary>
        public static int vs(JLG I)
        {
            int _Count = 0;
            int ret = I.OB(out _Count);
            return _Count;
        }

        public static int I(int I, JLG Z, out UKG AB)
        {
            AB = new UKG();
            TKG _Playlist = new TKG();
            URG.I(ref _Playlist);
            string _szPlaylistTitle = string.Empty;
            try
            {
                int ret2 = Z.EC(I, out _Playlist, out _szPlaylistTitle);                
                if (_Playlist.I != 0)
                {
                    AB.be = _Playlist.ao;
                    AB.Z = _Playlist.ap;
                    AB.AB = _Playlist.aq;
                    AB.BB = _Playlist.ar;
                    AB.CB = _Playlist.at;
                    AB.DB = _Playlist.au;
                    AB.EB = _Playlist.az;
                    AB.FB = _Playlist.ax;
                    AB.HB = _Playlist.ba;
                    AB.GB = _Playlist.bb;                    
                    AB.IB = _Playlist.bc;
                    AB.JB = _Playlist.av;
                    AB.KB = _Playlist.aw;
                    AB.LB = _Playlist.ay;
                    AB.I.GB = _Playlist.GB;
                    AB.I.DB = _Playlist.DB;
                    AB.I.EB = _Playlist.EB;
                    AB.I.u = _Playlist.u;
                    AB.I.I = _Playlist.I;
                    AB.I.ac = _Playlist.ac;
                    AB.I.w = _Playlist.w;
                    AB.I.af = _Playlist.af;
                    AB.I.BB = _Playlist.BB;
                    AB.I.ak = _Playlist.ak;
                    AB.I.CB = _Playlist.CB;
                    AB.I.ae = _Playlist.ae;
                    AB.I.JB = _Playlist.JB;
                    AB.I.v = _Playlist.v;
                    AB.I.ba = _Playlist.ba;
                    AB.I.ad = _Playlist.ad;
                    AB.I.HB = _Playlist.HB;
                    AB.I.Z = _Playlist.Z;
                    AB.I.ay = _Playlist.ay;
                    AB.I.ax = _Playlist.ax;
                    AB.I.av = _Playlist.av;
                }                
            }
            catch (Exception ex)
            {
                VPK.I(ORG.I(MRG.I(3826), ex.Message), (UPK)16);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Returns I.CC(), the same count SyncTrackGroups uses as its start index.
        /// </summary>
        public static int Z(JLG I)
        {
            int _Count = 0;
            _Count = I.CC();

            return _Count;
        }

        /// <summary>
        /// Returns I.AC(Z) unchanged.
        /// </summary>
        public static int Z(JLG I, int Z)
        {
            int _Count = 0;
            _Count = I.AC(Z);

            return _Count;
        }

        /// <summary>
        /// Maps a track kind and its QMG flags to an XLG value. For PMG.EB and PMG.CB the flags
        /// must equal QMG.AB exactly. PMG.CB then gives XLG.BB, and any other flags give XLG.AB,
        /// even flags that also include QMG.AB. The neighbouring masked argument in the JB calls
        /// can still be 1 in that case. Unlisted kinds give XLG.I, as PMG.AB does.
        /// </summary>
        private static XLG GetMediaKind(QMG flags, PMG kind)
        {
            switch (kind)
            {
                case PMG.DB: return XLG.CB;                    
                case PMG.EB:
                    {
                        if (flags == QMG.AB)
                        {
                            return XLG.EB;
                        }
                        else
                        {
                            return XLG.DB;
                        }
                    }

                case PMG.BB: return XLG.Z;
                case PMG.AB: return XLG.I;
                case PMG.CB:
                    {
                        if (flags == QMG.AB)
                        {
                            return XLG.BB;
                        }
                        else
                        {
                            return XLG.AB;
                        }
                    }

                case PMG.FB: return XLG.FB;
                case PMG.GB: return XLG.GB;
                case PMG.IB: return XLG.HB;
                default: return XLG.I;
            }
        }

        /// <summary>
        /// Returns UAN.I of value, the same hash the write methods apply to the reversed extension.
        /// </summary>
        private static uint ComputeHash(string value)
        {
            return UAN.I(value);
        }

        /// <summary>
        /// Maps a lowercased extension to a type string from the MRG table. Three extensions share
        /// the first result, three the second, and four more have one each. Callers pass
        /// Path.GetExtension output, dot included. No match is reported and gives an empty string,
        /// which the callers still write as field 6.
        /// </summary>
        public static string vx(string I)
        {
            string _Ext = I.ToLower();
            if (_Ext == MRG.I(723) || _Ext == MRG.I(732) || _Ext == MRG.I(3913))
            {
                return MRG.I(3931);
            }
            if (_Ext == MRG.I(741) || _Ext == MRG.I(759) || _Ext == MRG.I(3922))
            {
                return MRG.I(3956);
            }
            if (_Ext == MRG.I(750))
            {
                return MRG.I(3977);
            }
            if (_Ext == MRG.I(795))
            {
                return MRG.I(3996);
            }
            if (_Ext == MRG.I(768))
            {
                return MRG.I(4015);
            }
            if (_Ext == MRG.I(777))
            {
                return MRG.I(1004);
            }
            if (_Ext == MRG.I(786))
            {
                return MRG.I(1021);
            }

            // The report carries the argument as passed, before lowercasing.
            VPK.I(ORG.I(MRG.I(1082), I), (UPK)16);
            return string.Empty;
        }
        
        /// <summary>
        /// Builds a device database from the library from scratch. I(int, ...) creates and names
        /// it, with the Major of Z.OB as the mode, so values from 4 up pick the type by number. Key
        /// bytes are written to stream AB, and the library is bracketed by CB and DB. Each track
        /// from I.HB(PMG.Z) is written, playlists are created and filled, and the key bytes are
        /// written again to a new stream on AB. A failed create releases the object through vz and
        /// returns null. Exceptions after it propagate to the caller.
        /// </summary>
        public static JLG I(VMG I, IMG Z, string AB)
        {
            JLG _RetVal = null;
            if (ULG.I(Z.OB.Major, Z.JB, Z.HB, Z.FB, out _RetVal))
            {
                try
                {
                    using (Stream _MusicFile = Z.TB.Z(AB, MMG.BB))
                    {
                        // This first key write runs before any track or playlist is added; the one
                        // after the finally block runs once they are in.
                        ULG.I(_RetVal, Z.JB, Z.FB, _MusicFile);
                    }

                    // Update local database
                    I.CB();

                    // Handle all tracks 
                    SMG _Track;
                    SMG[] _Tracks = I.HB(PMG.Z);
                    for (int i = 0; i < _Tracks.Length; i++)
                    {
                        _Track = _Tracks[i];
                        if (!ULG.I(_RetVal, _Track, _Track.RM))
                        {
                            throw new InvalidOperationException(MRG.I(4034));
                        }
                    }

                    // Handle all playlists                   
                    bool _PodcastChecked = false;
                    bool _SmartChecked = false;
                    UMG _Playlist;
                    UMG[] _Playlists = I.QB();
                    for (int i = 0; i < _Playlists.Length; i++)
                    {
                        _Playlist = _Playlists[i];
                        switch (_Playlist.HB)
                        {
                            // As in the update path, the first TMG.HB playlist gets all PMG.EB
                            // tracks and the first TMG.FB playlist all PMG.CB tracks, and later
                            // ones of those types are skipped. No clearing is done here, unlike
                            // RebuildPlaylist.
                            case TMG.HB:
                                {
                                    if (!_SmartChecked)
                                    {
                                        _SmartChecked = true;
                                        ULG.AddTracksToPlaylist(_RetVal, _Playlist, I.HB(PMG.EB));
                                    }
                                }
                                break;
                            case TMG.FB:
                                {
                                    if (!_PodcastChecked)
                                    {
                                        _PodcastChecked = true;
                                        ULG.AddTracksToPlaylist(_RetVal, _Playlist, I.HB(PMG.CB));
                                    }
                                }
                                break;
                            default:
                                {
                                    // Other playlists with FB false are created through I(JLG,
                                    // UMG) and given the ids from I.SB(_Playlist.I, PMG.Z); those
                                    // with FB true are never created.
                                    if (!_Playlist.FB)
                                    {
                                        if (!ULG.I(_RetVal, _Playlist))
                                        {
                                            throw new InvalidOperationException(MRG.I(4034));
                                        }
                                        {
                                            long _Track2;
                                            long[] _Tracks2 = I.SB(_Playlist.I, PMG.Z);
                                            for (int j = 0; j < _Tracks2.Length; j++)
                                            {
                                                _Track2 = _Tracks2[j];
                                                if (!ULG.I(_RetVal, _Playlist.I, _Track2))
                                                {
                                                    throw new InvalidOperationException(MRG.I(3619));
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
                finally
                {
                    I.DB();
                }

                // The first stream was disposed with its using block, so a new one is opened on
                // AB.
                using (Stream _DbStream = Z.TB.Z(AB, MMG.BB))
                {
                    ULG.I(_RetVal, Z.JB, Z.FB, _DbStream);
                }
            }
            else
            {
                // After a failed create, _RetVal may hold the object made before IC failed; vz
                // releases it when it is non-null.
                ULG.vz(_RetVal);
                _RetVal = null;
            }

            return _RetVal;
        }

        /// <summary>
        /// Creates playlist through I(JLG, UMG) and adds each track's TB to it through I(JLG, long,
        /// long), throwing on the first failure. It does not clear first, unlike RebuildPlaylist.
        /// </summary>
        private static void AddTracksToPlaylist(JLG database, UMG playlist, SMG[] tracks)
        {
            if (!ULG.I(database, playlist))
            {
                throw new InvalidOperationException(MRG.I(4034));
            }

            SMG _Track;
            SMG[] _Tracks = tracks;
            for (int i = 0; i < _Tracks.Length; i++)
            {
                _Track = _Tracks[i];
                if (!ULG.I(database, playlist.I, _Track.TB))
                {
                    throw new InvalidOperationException(MRG.I(3619));
                }
            }
        }

        /// <summary>
        /// Returns the first playlist whose seventh QB output equals Z, like FindOrCreatePlaylistId
        /// but without drawing a new id. No match, or a failed OB, gives false with AB = 0.
        /// </summary>
        public static bool I(JLG I, int Z, out long AB)
        {
            int _Count;
            if (I.OB(out _Count) == 0)
            {
                long _Playlist;
                for (int i = 0; i < _Count; i++)
                {
                    if (I.PB(i, out _Playlist) == 0)
                    {
                        int _Type;
                        int _Time;
                        int _Added;
                        int _Modified;
                        long _Playcount;
                        int _CheckedCount;
                        int _CdNum;
                        int _PlType;
                        int _MasterFlag;
                        string _Name = string.Empty;
                        int _Podcast;
                        int _VideoFlag;
                        int _Result = I.QB(_Playlist,
                            out _Type,
                            out _Time,
                            out _Added,
                            out _Modified,
                            out _Playcount,
                            out _CheckedCount,
                            out _CdNum,
                            out _PlType,
                            out _MasterFlag,
                            ref _Name,
                            out _Podcast,
                            out _VideoFlag);

                        if (_CdNum == Z)
                        {
                            AB = _Playlist;
                            return true;
                        }
                    }
                }
            }

            AB = 0;
            return false;
        }

        /// <summary>
        /// Maps a numeric kind code to a PMG value. The switch runs before the ranges, so 0x4 to
        /// 0x7, 0xC and the three 0x2xxx codes give PMG.CB. After that, 0x8–0xF give DB; 0x10–0x1F
        /// and 0x200000–0x200002 give EB; 35 and 0x20–0x3F give FB; 0x40–0x7F give GB. Anything
        /// else, including 0 and negative values, gives HB. Example: 0xC gives CB rather than DB,
        /// 0x9 gives DB and 0x80 gives HB.
        /// </summary>
        public static PMG I(int I)
        {
            switch (I)
            {
                case 0x1: return PMG.AB;
                case 0x2:
                case 0x3: return PMG.BB;
                case 0xc:
                case 0x200c:
                case 0x2006:
                case 0x2004:
                case 0x4:
                case 0x5:
                case 0x6:
                case 0x7: return PMG.CB;
            }

            if (I >= 0x8 && I < 0x10)
            {
                return PMG.DB;
            }

            // && binds tighter than ||, so the range test is one alternative next to the three
            // exact codes.
            if (I == 0x200000 || I == 0x200001 ||
                I == 0x200002 ||
                I >= 0x10 && I < 0x20)
            {                
                return PMG.EB;
            }
            if (I == 35 || I >= 0x20 && I < 0x40)
            {
                return PMG.FB;
            }
            if (I >= 0x40 && I < 0x80)
            {
                return PMG.GB;
            }

            return PMG.HB;
        }

        /// <summary>
        /// Calls MC on the object when it is not null and ignores the result; unlike I(JLG), it
        /// does not go through Marshal.
        /// </summary>
        public static void vz(JLG I)
        {
            if (I != null)
            {
                int _Release = I.MC();
            }
        }

        /// <summary>
        /// Selects the statement set in UpdateDatabaseKey: Sysinfo runs two templates and Ikey one.
        /// </summary>
        private enum DatabaseKind : int
        {
            Sysinfo = 0,
            Ikey = 1,
        }
    }    
}
