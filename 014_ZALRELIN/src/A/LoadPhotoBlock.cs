/*
 * Decodes a file block into a FileRecord. When the block carries the file bytes inline, it writes
 * them to a new, uniquely named folder under a gentmp directory and records LocalPath and Size.
 * Fields are walked until read reaches Length. Field 7 first supplies the content length, and a
 * later field 7 with size -1 marks the inline content, after which the walk jumps to the block
 * end. Exceptions, including InvalidDataException for a bad length, are logged through Trace, and
 * the current offset is returned.
 */
using System;
using System.Text;
using System.IO;
using ZALRELIN.Device.Blackberry.Utility;
using ZALRELIN.Device.BlackBerry.Utility;
using ZALRELIN.Device.BlackBerry.Serialization;
using System.Diagnostics;

namespace A
{
    internal class LoadPhotoBlock<T0> : BaseLoadBlock<T0> where T0 : class
    {
        #region Private Variable
        private FileRecord file;
        #endregion

        #region Constructors
        public LoadPhotoBlock( string tag ) : base( tag )
        { 
        }
        #endregion

        #region Class Methods
        public override int ParseBlock( byte[] data, int offset )
        {
            try
            {
                offset = base.ParseBlock( data, offset );
                int read = 7;
	            int size;
                long fileSize = 0;
                // A fresh FileRecord is created on each call, so fields from an earlier block
                // never carry over.
                this.file = new FileRecord();
                while ( read < this.Length )
	            {
                    size = BitConverter.ToInt16( data, offset );
		            offset += 2;
		            byte field = data[ offset ];
                    offset++;
                    switch ( field )
                    {
                        case 1:
                            // Device path of the file; its file-name part names the local copy.
                            this.file.Path = Encoding.UTF8.GetString( data, offset, size ).Trim( '\0' );
                            break;
                        case 3:
                            this.file.Size = BitConverter.ToInt32( data, offset );
                            break;
                        case 5:
                            this.file.PathType = Encoding.UTF8.GetString( data, offset, size );
                            break;
                        case 6:
                            break;
                        case 7:
                            // size -1 marks inline content whose length came from an earlier field
                            // 7; any other size carries that length as an Int64.
                            if ( size == -1 )
                            {
                                if ( !string.IsNullOrEmpty( this.file.Path ) )
                                {
                                    // Rejects a length that is negative or longer than the rest of
                                    // the buffer, which also keeps the checked int cast below from
                                    // overflowing.
                                    if ( fileSize < 0 || fileSize > data.Length - offset )
                                        throw new InvalidDataException();
                                    string root = GMK.Z.Z.AB
                                        + @"ZALRELIN.Device.StandardizedBackup.Blackberry\gentmp\";
                                    // 创建目录
                                    string directory = root + Guid.NewGuid().ToString().Replace( "-", string.Empty );
                                    if ( !Directory.Exists( directory ) )
                                    {
                                        Directory.CreateDirectory( directory );
                                    }

                                    // Path.GetFileName drops the device directories, so the copy
                                    // lands directly in the new folder, which the dash-free GUID
                                    // makes unique per call.
                                    string localPath = Path.Combine( directory, Path.GetFileName( this.file.Path ) );
                                    if ( File.Exists( localPath ) )
                                    {
                                        File.Delete( localPath );
                                    }
                                    using ( FileStream stream = new FileStream( localPath, FileMode.Create, FileAccess.ReadWrite ) )
                                    {
                                        byte[] content = new byte[ checked( (int) fileSize ) ];
                                        Array.Copy( data, offset, content, 0, content.Length );
                                        stream.Write( content, 0, content.Length );
                                        this.file.Size = fileSize;
                                        this.file.LocalPath = localPath;
                                    }
                                }
                            }
                            else
                            {
                                fileSize = BitConverter.ToInt64( data, offset );
                            }
                            break;
                    }
		            // Ordinary fields advance read and offset by their size.
		            if ( size > 0 )
		            {
                        read = read + 3 + size;
			            offset += size;
		            }
                    else if ( field == 7 )
		            {
                        // Content field: skip the file bytes and any bytes left in the block, then
                        // set read to Length to end the loop. For example, with Length 100, read
                        // 40 and fileSize 50, read becomes 93 and offset moves forward by 57.
                        read = read + 3 + (int) fileSize;
			            offset += (int) fileSize + ( this.Length - read );
			            read = this.Length;
                    }
	            }
                return offset;
            }
            catch ( Exception ex )
            {
                Trace.WriteLine( XMC.I( 285 ) + ex.Message );
                return offset;
            }
        }
        #endregion

        internal override T0 Data
        {
            get
            {
                return this.file as T0;
            }
        }
    }
}
