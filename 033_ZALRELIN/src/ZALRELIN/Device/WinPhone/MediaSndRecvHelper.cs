/*
 * Decodes a file-transfer response into a FileInfoData and writes any attached file bytes to a
 * fresh temporary folder. ReceiveResultData lets the base helper consume the header, then walks
 * properties made of a 16-bit length, a type byte and a payload. A type-7 property first announces
 * the data size; a later one with length -1 is followed by the raw file data. InnerRecord exposes
 * the FileInfoData from the latest call.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using DRAVERIA.Utilities;
using QUARELOR.Interaction;
using ZALRELIN.Business;
using ZALRELIN.Device.WinPhone;
using ZALRELIN.Device.WinPhone.Command;
using ZALRELIN.Device.WinPhone.Responsibility;
using ZALRELIN.Device.WinPhone.Serialization;
using ZALRELIN.Device.WinPhone.Facility;
using FENMETIX.BaseConnection;
using FENMETIX.BaseConnection.WPConnection;
using Newtonsoft.Json;

namespace ZALRELIN.Device.WinPhone
{
    #region Wp8FileSndRecver

    internal class Wp8FileSndRecver<T> : BaseSndRecvHelper<T>
        where T : class
    {
        private FileInfoData _fileInfo;

        public Wp8FileSndRecver( string commandPart )
            : base( commandPart )
        {
        }

        public override int ReceiveResultData( byte[] response, int index )
        {
            try
            {
                index = base.ReceiveResultData( response, index );

                int offset = 7;
                int length;
                long dataLength = 0;
                // A new FileInfoData is made on every call, so values from an earlier response are
                // not carried over.
                _fileInfo = new FileInfoData( );

                while ( offset < CommandLength )
                {
                    // The length is signed, so 0xFFFF reads as -1, which type 7 uses to mean raw
                    // file data follows.
                    length = ( int ) ( Int16 ) BitConverter.ToInt16( response, index );
                    index += 2;
                    byte propertyType = response[ index ];
                    index += sizeof( byte );

                    switch ( propertyType )
                    {
                        case 1:
                            _fileInfo.Path = Encoding.UTF8.GetString( response, index, length ).Trim( '\0' );
                            break;
                        case 3:
                            _fileInfo.Size = BitConverter.ToInt32( response, index );
                            break;
                        case 5:
                            _fileInfo.PathType = Encoding.UTF8.GetString( response, index, length );
                            break;
                        case 6:
                            break;
                        case 7:
                            // With length -1, the bytes at index are the file itself, sized by the
                            // dataLength an earlier type-7 property supplied (0 if none came
                            // first, giving an empty file); nothing is written when no path has
                            // been read.
                            if ( length == -1 )
                            {
                                if ( !string.IsNullOrEmpty( _fileInfo.Path ) )
                                {
                                    // The size check throws before any allocation; the catch below
                                    // logs it, so no file or LocalPath is produced.
                                    if ( dataLength < 0 || dataLength > response.Length - index )
                                    {
                                        throw new InvalidDataException( "File data length exceeds the response." );
                                    }

                                    // Each file gets its own folder, named by a dash-free GUID
                                    // under Wp8Files in the temp directory, so device files with
                                    // the same name do not collide; only the last segment of the
                                    // device path becomes the local name.
                                    string directory = Path.Combine( PathUtil.TempDirectory, "Wp8Files",
                                        Guid.NewGuid( ).ToString( ).Replace( "-", string.Empty ) );
                                    if ( !Directory.Exists( directory ) )
                                    {
                                        Directory.CreateDirectory( directory );
                                    }

                                    string localPath = Path.Combine( directory, Path.GetFileName( _fileInfo.Path ) );
                                    if ( File.Exists( localPath ) )
                                    {
                                        File.Delete( localPath );
                                    }

                                    using ( FileStream stream = new FileStream( localPath, FileMode.Create, FileAccess.ReadWrite ) )
                                    {
                                        byte[] data = new byte[ ( int ) dataLength ];
                                        Array.Copy( response, index, data, 0, data.Length );
                                        stream.Write( data, 0, data.Length );
                                        _fileInfo.Size = dataLength;
                                        _fileInfo.LocalPath = localPath;
                                    }
                                }
                            }
                            else
                            {
                                // A type-7 property with a positive length carries the Int64 size
                                // of the data that a later length -1 property holds.
                                dataLength = BitConverter.ToInt64( response, index );
                            }
                            break;
                    }

                    // Advance past the payload. For the data property, offset and index skip the
                    // file bytes and then whatever remains of the command, ending the loop.
                    // Example: CommandLength 100, offset 40 and dataLength 50 give offset 93 and
                    // move index a further 57 to the command's end; offset then becomes 100.
                    if ( length > 0 )
                    {
                        offset += 3 + length;
                        index += length;
                    }
                    else if ( propertyType == 7 )
                    {
                        offset += 3 + ( int ) dataLength;
                        index += ( int ) dataLength + ( CommandLength - offset );
                        offset = CommandLength;
                    }
                    else
                    {
                        // Other empty properties cost only their 3 header bytes.
                        offset += 3;
                    }
                }
            }
            catch ( Exception ex )
            {
                // Errors, including the size check, are only traced; the returned index is
                // wherever parsing stopped.
                Trace.WriteLine( string.Concat( "Receive Result Data Exception! - ", ex.Message ) );
            }

            return index;
        }

        internal override T InnerRecord
        {
            get { return ( object ) _fileInfo as T; }
        }
    }

    #endregion

    #region FileInfoData

    /// <summary>
    /// Path and PathType come from the device; LocalPath is set only after file data is saved, and
    /// Size is then overwritten by the data length.
    /// </summary>
    internal class FileInfoData
    {
        public string Path { get; set; }

        public long Size { get; set; }

        public string PathType { get; set; }

        public string LocalPath { get; set; }
    }

    #endregion
}
