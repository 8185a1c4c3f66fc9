/*
 * Loads and saves an iTunes library file. FromStream parses the outer root container, then Parse
 * decrypts the leading part of its payload with Rijndael in ECB mode, inflates the whole payload
 * to a temporary file and reads hdsm sections from it. Sections of type 1, 2, 9, 11 and 12 go to
 * the track, playlist, album, artist and settings wrappers. Save runs the path in reverse: it
 * optionally renumbers property orders, writes every node, deflates the result, encrypts the same
 * leading span and puts the root header in front. Loading needs a thread-static reader, which
 * FromStream sets before the constructor runs Parse. Byte order is kept separately for the root
 * header and for the decompressed sections.
 */
#define TRACE
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
namespace Syromex.iTunes {
	/// <summary>
	/// Represents the root of an iTunes Library file.
	/// </summary>
	public class iTunesLibrary {
		/// <summary>
		/// The size of a track data chunk.
		/// </summary>
		private const int TRACK_HEAD_LENGTH = 660;
		/// <summary>
		/// Track chunk size for version 11.1 and later; TrackHeadLength returns this value less 12.
		/// </summary>
		private const int TRACK_HEAD_LENGTH_111 = 736;
		/// <summary>
		/// The size of a playlist data chunk.
		/// </summary>
		private const int PLAYLIST_HEAD_LENGTH = 3408+12;

		/// <summary>
		/// The size of an artist data chunk.
		/// </summary>
		private const int ARTIST_HEAD_LENGTH = 80;

		/// <summary>
		/// The size of an album data chunk.
		/// </summary>
		private const int ALBUM_HEAD_LENGTH = 88;

		/// <summary>
		/// The root of the NodeContainer hierarchy in the iTunesLibrary that
		/// this instance represents.
		/// </summary>
		private NodeContainer root;
		
		/// <summary>
		/// Byte order of the decompressed hdsm sections. Parse sets it from their first four bytes,
		/// and Save writes with it.
		/// </summary>
		private Endian endian;
		/// <summary>
		/// Byte order of the root header. It is little-endian when the root signature is "mfdh" and
		/// big-endian otherwise. Parse must set it before DecryptDataLength is read.
		/// </summary>
		private Endian rootEndia;

		/// <summary>
		/// Set from the FromStream argument, which defaults to an empty string.
		/// </summary>
		public string LibFilePath;

		/// <summary>
		/// Hex text of a 64-bit value read from the root header by SetLibraryPersistentId. It stays
		/// null if that read throws.
		/// </summary>
		public string LibraryPersistentId;

		/// <summary>
		/// The ASCII bytes of this constant serve as both key and IV for every Rijndael transform
		/// below. ECB mode does not use the IV.
		/// </summary>
		private const string RGB_KEY = "BHUILuilfghuila3";
		/// <summary>
		/// Initializes the logging of the NodeHelper class.
		/// </summary>
		static iTunesLibrary(){
			NodeHelper.InitLog();
		}

		// Contained item nodes in an array for easier access.
		private List<INode> nodes = new List<INode>();
		/// <summary>
		/// Runs Parse right away. That reads the thread-static reader, so FromStream must assign it
		/// before calling this constructor.
		/// </summary>
		iTunesLibrary(NodeContainer root) {
			this.root = root;
			Parse();
		}

		/// <summary>
		/// Throws ArgumentException for a null or unreadable stream. The stream length is cast to
		/// int, and the reader is not disposed here because Close needs it later.
		/// </summary>
		public static iTunesLibrary FromStream(Stream stream,string libFilePath="") {
			if (stream == null || !stream.CanRead) {
				throw new ArgumentException("Stream");
			}
			// The reader is stored in a per-thread static field because Parse and Decompression
			// both read from it later; the library keeps it for Close.
			reader=new EndianAwareBinaryReader(stream, Endian.Big);

            // Parses only the outer container, whose first child describes the encrypted and
            // compressed payload that Parse reads next.
            NodeContainer root = NodeHelper.ParseRootContainer(reader, (int)stream.Length);

			iTunesLibrary itl=new iTunesLibrary(root);
			itl.libraryReader=reader;

            // This runs after the constructor because it needs rootEndia, which Parse sets.
            itl.SetLibraryPersistentId();
			itl.LibFilePath=libFilePath;
			return itl;
		}

		/// <summary>
		/// Closes the reader kept from FromStream. Parsed data stays usable afterwards, since Parse
		/// has already copied the payload into nodes.
		/// </summary>
		public void Close(){
			if(libraryReader!=null){
				libraryReader.Close();
			}
		}

		/// <summary>
		/// Finds the persistent id in the root header after the version string. Byte 4 holds the
		/// version length, so the scan starts at 5 plus that length; for a length of 6 it starts at
		/// 11. Leading zero bytes are skipped, and the 8 bytes read start one past the first
		/// non-zero byte. Any exception is traced and the id is left unset.
		/// </summary>
		private void SetLibraryPersistentId(){
            try
            {
                int offset = 5 + root.Header[4];
                int length = root.Header.Length - offset;
                byte[] tmp = new byte[length];
                Array.Copy(root.Header, offset, tmp, 0, length);
                int index = 0;
                // The bound length - 8 stops the scan early enough that the 8-byte read still has
                // room.
                for (; index < length - 8; index++)
                {
                    if (tmp[index] != 0)
                        break;
                }

                index++;
                ulong value = EndianAwareBinaryReader.ReadUInt64(tmp, index, rootEndia);
                LibraryPersistentId = value.ToString("X");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Get library Persistend Id Error {0}", ex));
            }
		}
		/// <summary>
		/// Order matters here. rootEndia comes first because DecryptDataLength depends on it.
		/// Decryption must run before Decompression, which appends the rest of the payload from the
		/// reader's current position. The section byte order is read before any node is parsed.
		/// </summary>
		private void Parse() {
			rootEndia=Endian.Big;
			if(root.Signature=="mfdh"){
				rootEndia=Endian.Little;
			}
			RootUnknownNode unknown=(RootUnknownNode)root.Children[0];
			// Only the first DecryptDataLength bytes of the payload are encrypted, capped at the
			// payload size. A stored value of zero means the whole payload. For example, 102400
			// with a 50000-byte payload gives 50000.
			int decrypLength=Math.Min(DecryptDataLength,unknown.Size);
			if(decrypLength==0){
				decrypLength=unknown.Size;
			}
			if (reader == null || reader.BaseStream == null) return;
			reader.BaseStream.Seek(unknown.Offset,SeekOrigin.Begin);
			// These bytes leave the reader positioned right after the encrypted span.
			// Decompression continues reading from that point.
			byte[] b=reader.ReadBytes(decrypLength);
			byte[] data=DeCrypt(b,decrypLength);
			string unzipFileName=Path.GetTempFileName();
			// Returns an open stream on unzipFileName. It is closed and the file deleted only
			// after every node has been read.
			Stream decompression=Decompression(data,unknown,unzipFileName);
			endian=Endian.Big;
			byte[] header=new byte[4];
			decompression.Seek(0,SeekOrigin.Begin);
			int readLength=decompression.Read(header,0,4);
			if(readLength<4){
				return;
			}
			// Decompressed data that starts with "hdsm" in ASCII is big-endian; any other first
			// four bytes switch to little-endian.
			if(string.Equals(Encoding.ASCII.GetString(header,0,4),"hdsm")==false){
				endian=Endian.Little;
			}
			using(EndianAwareBinaryReader readerDecryp=new EndianAwareBinaryReader(decompression,endian)){
				readerDecryp.BaseStream.Seek(0,SeekOrigin.Begin);
				// Reads top-level nodes until the stream ends. Null results from NodeHelper.Parse
				// are dropped.
				while(readerDecryp.BaseStream.Position<readerDecryp.BaseStream.Length){
					INode node=NodeHelper.Parse(readerDecryp,readerDecryp.BaseStream.Length);
					if(node!=null){
						nodes.Add(node);
					}
				}
			}
                // Cleanup failures are ignored so that a locked temp file cannot abort a load
                // whose nodes are already in memory.
                try
                {
                    decompression.Close();
                    System.IO.File.Delete(unzipFileName);
                }
                catch {
                    
                }
			// Nodes that are not hdsm containers make the Hdsm constructor throw, and they are
			// skipped. For each known type the later node wins, and type 16 and unlisted types are
			// kept in nodes only.
			foreach(INode node in nodes){
				Hdsm hdsm=null;
				try{
					hdsm=new Hdsm(node,endian);
				}catch{
					continue;
				}
				switch(hdsm.Type){
                        
					case 1:
						tracks=new TrackCollection((NodeContainer)node,this,endian);
						break;
					case 2:
						playlists=new PlaylistCollection((NodeContainer)node, this,endian);
						break;
                    case 9:
                        albums = new AlbumCollection((NodeContainer)node, this, endian);
                        break;
                    case 11:
                        artist = new ArtistCollection((NodeContainer)node, this, endian);
                        break;
                    case 12:
                        settings = new Settings((NodeContainer)node, endian);
                        break;
                    case 16:
                        break;
				}
			}
			// A library without a track or playlist section is rejected. Albums, artists and
			// settings may stay null.
			if(tracks==null ||playlists==null){
				throw new Exception("Parse Error");
			}
		}

		/// <summary>
		/// Gives each shared property string its order values. First-seen numbering runs before
		/// alphabetical ranking of the sort fields.
		/// </summary>
		void Sort() {
			FixNodesOrderNoSort();
			FixNodeOrderSort();
		}

		/// <summary>
		/// Numbers property values in first-seen order, with one dictionary per group shared by
		/// every track. Equal strings therefore get equal orders: artists "B", "A", "B" get 1, 2,
		/// 1. Albums and artists reuse the album, artist and feed URL groups, so their values keep
		/// the same numbers and new ones continue the count. MediaTitle and DownloadURL instead get
		/// a running counter per track, starting at 2 and 1.
		/// </summary>
		void FixNodesOrderNoSort() {
			int trackOrder= 2;
			int downloaded=1;
			List<SortNode> sortNodes=new List<SortNode>();
			SortNode albumOrder=new SortNode{ Kinds=new List<HohmKind>{ HohmKind.Album,HohmKind.AlbumName},ValueOrderDic=new Dictionary<string,int>(),Order=1};
			sortNodes.Add(albumOrder);
			SortNode artistOrder=new SortNode{ Kinds=new List<HohmKind>{ HohmKind.Artist,HohmKind.Composer,HohmKind.AlbumArtist,
				HohmKind.AlbumNodeArtist,HohmKind.AlbumNodeArtist2,HohmKind.ArtisName },ValueOrderDic=new Dictionary<string,int>(),Order=1};
			sortNodes.Add(artistOrder);
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.Genre },ValueOrderDic=new Dictionary<string,int>(),Order=1});
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.Kind },ValueOrderDic=new Dictionary<string,int>(),Order=1});
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.Comments },ValueOrderDic=new Dictionary<string,int>(),Order=1});
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.Category },ValueOrderDic=new Dictionary<string,int>(),Order=1});
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.Grouping },ValueOrderDic=new Dictionary<string,int>(),Order=1});
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.Description },ValueOrderDic=new Dictionary<string,int>(),Order=1});
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.Series },ValueOrderDic=new Dictionary<string,int>(),Order=1});
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.Episode },ValueOrderDic=new Dictionary<string,int>(),Order=1});
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.Path ,HohmKind.Location},ValueOrderDic=new Dictionary<string,int>(),Order=1});
			SortNode feedUrlOrder=new SortNode{ Kinds=new List<HohmKind>{ HohmKind.FeedURL,HohmKind.AlbumFeedURL },ValueOrderDic=new Dictionary<string,int>(),Order=1};
			sortNodes.Add(feedUrlOrder);
			foreach(Track track in Tracks){
				Property p=null;
				p=track.Properties.Find(HohmKind.MediaTitle);
				if(p!=null){
					p.Order=trackOrder++;
				}
				p=track.Properties.Find(HohmKind.DownloadURL);
				if(p!=null){
					p.Order=downloaded++;
				}
				foreach(var node in sortNodes){
					FixNodeOrderNoSort(track.Properties,node);
				}
			}
			if(Albums!=null){
				foreach(Album album in Albums){
					FixNodeOrderNoSort(album.Properties,albumOrder);
					FixNodeOrderNoSort(album.Properties,artistOrder);
					FixNodeOrderNoSort(album.Properties,feedUrlOrder);
				}
			}
			if(Artists!=null){
				foreach(Artist artist in Artists){
					FixNodeOrderNoSort(artist.Properties,artistOrder);
				}
			}
		}

		/// <summary>
		/// Ranks the values of the sort fields alphabetically. It first collects every distinct
		/// value per group from all tracks, then numbers them from 1 in sorted order and writes
		/// each track's rank back. Values "Beta" and "Alpha" become Alpha 1 and Beta 2.
		/// </summary>
		void FixNodeOrderSort() {
			var sortNodes=new List<SortNode>();
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.SortName},ValueOrderDic=new Dictionary<string,int>()});
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.SortAlbum},ValueOrderDic=new Dictionary<string,int>()});
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.SortArtist ,HohmKind.SortAlbumArtist},ValueOrderDic=new Dictionary<string,int>()});
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.SortComposer},ValueOrderDic=new Dictionary<string,int>()});
			sortNodes.Add(new SortNode{ Kinds=new List<HohmKind>{ HohmKind.SortSeries},ValueOrderDic=new Dictionary<string,int>()});
			foreach(Track track in Tracks){
				foreach(SortNode sortNode in sortNodes){
					foreach(HohmKind kind in sortNode.Kinds)
					{
						Property prop=track.Properties.Find(kind);
						if(prop!=null){
							// Only the keys matter in this pass. The zero is replaced once the
							// keys are sorted.
							sortNode.ValueOrderDic[prop.GetStringValue()]=0;
						}
					}
				}
			}
			// The invariant culture keeps the ranking the same on every machine, and false makes
			// the comparison case-sensitive.
			IComparer comparer=StringComparer.Create(System.Globalization.CultureInfo.InvariantCulture,false);
			foreach(SortNode sortNode in sortNodes){
				ArrayList keys=new ArrayList();
				keys.AddRange(sortNode.ValueOrderDic.Keys);
				keys.Sort(comparer);
				int index=1;
				foreach(string key in keys){
					sortNode.ValueOrderDic[key]=index++;
				}
			}
			foreach(Track track in Tracks){
				foreach(var sortNode in sortNodes){
					FixNodeOrderSort(track.Properties,sortNode);
				}
			}
		}

		/// <summary>
		/// For each kind in the group found on these properties, reuses the order already given to
		/// that string. Otherwise it hands out the group's next Order and records it. Exceptions,
		/// such as from GetStringValue, are traced and that property keeps its old order.
		/// </summary>
		static void FixNodeOrderNoSort(PropertyCollection properties,SortNode sortNode) {
			foreach(HohmKind kind in sortNode.Kinds)
			{
				Property prop=properties.Find(kind);
				if(prop!=null){
					try{
						int order;
						if(sortNode.ValueOrderDic.TryGetValue(prop.GetStringValue(),out order)){
							prop.Order=order;
						}else{
							prop.Order=sortNode.Order;
							sortNode.ValueOrderDic[prop.GetStringValue()]=sortNode.Order;
							sortNode.Order++;
						}
					}catch(Exception ex){
						Trace.WriteLine(string.Format("FixNoSortOrder Exception:{0}",ex.StackTrace));
					}
				}
			}
		}
		/// <summary>
		/// Looks up each property's rank as collected by FixNodeOrderSort. A value with no rank
		/// raises InvalidOperationException, which is caught and traced, so that property keeps its
		/// old order.
		/// </summary>
		static void FixNodeOrderSort(PropertyCollection properties,SortNode sortNode) {
			foreach(HohmKind kind in sortNode.Kinds)
			{
				Property prop=properties.Find(kind);
				if(prop!=null){
					try{
						int order;
						if(sortNode.ValueOrderDic.TryGetValue(prop.GetStringValue(),out order)){
							prop.Order=order;
						}else{
							throw new InvalidOperationException();
						}
					}catch(Exception ex){
						Trace.WriteLine(string.Format("FixNoSortOrder Exception:{0}",ex.StackTrace));
					}
				}
			}
		}

		/// <summary>
		/// One ordering group. Kinds lists the property kinds that share a numbering, ValueOrderDic
		/// maps each string value to its order, and Order is the next number FixNodeOrderNoSort
		/// hands out.
		/// </summary>
		class SortNode{
			public List<HohmKind> Kinds;
			public Dictionary<string,int> ValueOrderDic;
			public int Order;
		}

		/// <summary>
		/// Saves this instance to the specified stream.
		/// </summary>
		/// <param name="stream">
		/// The stream to write the compressed and encrypted library to.
		/// </param>
		/// <param name="smartOrder">
		/// Whether the ordering of the properties is rebuilt before saving.
		/// </param>
		internal void Save(Stream stream,bool smartOrder) {
			// Renumbering runs before serialisation so that the written nodes carry the new order
			// values.
			if(smartOrder){
				Sort();
			}
			// Two temp files are used, one for the raw node bytes and one for their deflated form.
			// Both are deleted at the end, and deletion failures are ignored.
			string zipFileName= Path.GetTempFileName();
			string compressionFileName=Path.GetTempFileName();
			using(FileStream zipFileStream= File.Open(zipFileName,FileMode.OpenOrCreate,FileAccess.ReadWrite,FileShare.None))
			using(EndianAwareBinaryWriter writer=new EndianAwareBinaryWriter(zipFileStream,endian)){
				using(FileStream compressionFileStream= File.Open(compressionFileName,FileMode.OpenOrCreate,FileAccess.ReadWrite,FileShare.None))
				using(DeflaterOutputStream deflaterOutput=new DeflaterOutputStream(compressionFileStream)){
					foreach (INode node in nodes) {
						NodeHelper.Write(writer, node);
					}
					// Both flushes are needed before rewinding; otherwise buffered node bytes
					// would be missing from the compressed copy.
					writer.Flush();
					zipFileStream.Flush();
					zipFileStream.Seek(0,SeekOrigin.Begin);
					byte[] buffer=new byte[4096];
					int readLength=0;
					while((readLength=zipFileStream.Read(buffer,0,buffer.Length))>0)
					{
						deflaterOutput.Write(buffer,0,readLength);
					}
					// Finish writes the final deflate block. Without it the stored length and the
					// encrypted head would not match a complete stream.
					deflaterOutput.Finish();
					((Stream)deflaterOutput).Flush();
					compressionFileStream.Flush();
					compressionFileStream.Seek(0,SeekOrigin.Begin);
					// Uses the same span rule as Parse: the header's DecryptDataLength capped at
					// the compressed size, where zero means all of it.
					int decryptLength=Math.Min(DecryptDataLength,(int)compressionFileStream.Length);
					if(decryptLength==0){
						decryptLength=(int)compressionFileStream.Length;
					}
					byte[] temp=new byte[decryptLength];
					int readCountTmp=compressionFileStream.Read(temp,0,decryptLength);
					// If nothing could be read, the method returns before writing anything to the
					// target stream.
					if(readCountTmp<=0)return;
					byte[] result=EnCryptBuffer(temp,0,decryptLength);
					// EnCryptBuffer returns only whole 16-byte blocks, so the read position moves
					// back by the leftover bytes and they are copied unencrypted. With
					// decryptLength 102405, the result holds 102400 bytes and the seek goes back
					// 5.
					compressionFileStream.Seek(-(decryptLength-result.Length),SeekOrigin.Current);
					using (BinaryWriter sWriter = new EndianAwareBinaryWriter(stream, Endian.Big)) {
						Util.WriteSignature(sWriter, root.Signature);
						// The header length counts the 4-byte signature and two 4-byte ints ahead
						// of the header bytes.
						sWriter.Write(12 + root.Header.Length);
						// The total length adds the whole compressed size, because the encrypted
						// head and the plain remainder together are exactly the compressed bytes.
						sWriter.Write((int)(12 + root.Header.Length + compressionFileStream.Length));
						sWriter.Write(root.Header);
						sWriter.Write(result);
						while((readCountTmp=compressionFileStream.Read(buffer,0,buffer.Length))>0)
						{
							sWriter.Write(buffer,0,readCountTmp);
						}
						sWriter.Flush();
					}
				}
			}
			try{
				File.Delete(zipFileName);
				File.Delete(compressionFileName);
			}catch{
			}
		}
		/// <summary>
		/// Always rebuilds property order before writing.
		/// </summary>
		public void Save(Stream stream){
			Save(stream,true);
		}

		/// <summary>
		/// Decrypts the first whole blocks of the specified data.
		/// </summary>
		/// <returns>The data with its leading blocks decrypted.</returns>
		/// <param name="data">The data to decrypt.</param>
		/// <param name="decryptDataLength">The number of bytes to decrypt.</param>
		internal static byte[] DeCrypt(byte[] data,int decryptDataLength) {
			return DeCrypt(data,0,decryptDataLength);
		}
		/// <summary>
		/// Returns only the decrypted whole blocks of the range, not the surrounding bytes. A
		/// length of 100 decrypts and returns 96 bytes.
		/// </summary>
		internal static byte[] DeCryptBuffer(byte[] data,int offset,int length){
			try {
				length -= length % 16;
	
				byte[] key = Encoding.ASCII.GetBytes(RGB_KEY);
				byte[] iv = Encoding.ASCII.GetBytes(RGB_KEY);
				var rijandael = Rijndael.Create();
				rijandael.Mode = CipherMode.ECB;
				rijandael.Padding = PaddingMode.None;
	
				using (var decryptor = rijandael.CreateDecryptor(key, iv)) {
					// PaddingMode.None requires a multiple of the block size, which the rounding
					// above ensures.
					return decryptor.TransformFinalBlock(data,offset,length);
				}
			} catch (NotSupportedException e) {
				throw new ItlException("Unable to decrypt library", e);
			}
		}
		/// <summary>
		/// Decrypts the whole 16-byte blocks of the range and returns a full-length copy of data.
		/// Bytes before offset and after the rounded range are copied as they are. With offset 0
		/// and length 100, bytes 0 to 95 are decrypted and bytes 96 to 99 keep their values.
		/// </summary>
		internal static byte[] DeCrypt(byte[] data,int offset,int length) {
			try {
				length -= length % 16;
	
				byte[] key = Encoding.ASCII.GetBytes(RGB_KEY);
				byte[] iv = Encoding.ASCII.GetBytes(RGB_KEY);
				var rijandael = Rijndael.Create();
				rijandael.Mode = CipherMode.ECB;
				rijandael.Padding = PaddingMode.None;
				
				using (var decryptor = rijandael.CreateDecryptor(key, iv)) {
					using (var stream = new MemoryStream()) {
						byte[] bufferChange=decryptor.TransformFinalBlock(data,offset,length);
						if(offset>0)
							stream.Write(data,0,offset);
						stream.Write(bufferChange,0,bufferChange.Length);
						// The tail is taken from offset + length after rounding, so any partial
						// block at the end stays in plaintext.
						stream.Write(data,offset+length,data.Length-(offset+length));
						return stream.ToArray();
					}
				}
			} catch (NotSupportedException e) {
				throw new ItlException("Unable to decrypt library", e);
			}
		}
		
		/// <summary>
		/// Encrypts the first whole blocks of the specified data.
		/// </summary>
		/// <param name="data">The data to encrypt.</param>
		/// <param name="enCryptDataLength">The number of bytes to encrypt.</param>
		public static byte[] EnCrypt(byte[] data,int enCryptDataLength) {
			return EnCrypt(data,0,enCryptDataLength);
		}
		/// <summary>
		/// Encrypts the whole blocks of the specified range and returns the
		/// data with that range replaced.
		/// </summary>
		/// <param name="data">The data to encrypt.</param>
		/// <param name="offset">The start of the range to encrypt.</param>
		/// <param name="length">The length of the range to encrypt.</param>
		public static byte[] EnCrypt(byte[] data,int offset,int length) {
			try {

				length -= length % 16;
	
				byte[] key = Encoding.ASCII.GetBytes(RGB_KEY);
				byte[] iv = Encoding.ASCII.GetBytes(RGB_KEY);
				var rijandael = Rijndael.Create();
				rijandael.Mode = CipherMode.ECB;
				rijandael.Padding = PaddingMode.None;
				
				using (var decryptor = rijandael.CreateEncryptor(key, iv)) {
					using (var stream = new MemoryStream()) {
						byte[] bufferChange=decryptor.TransformFinalBlock(data,offset,length);
						if(offset>0)
							stream.Write(data,0,offset);
						stream.Write(bufferChange,0,bufferChange.Length);
						stream.Write(data,offset+length,data.Length-(offset+length));
						return stream.ToArray();
					}
				}
			} catch (NotSupportedException e) {
				throw new ItlException("Unable to decrypt library", e);
			}
		}
		/// <summary>
		/// Returns only the encrypted whole blocks; the caller has to write the leftover length %
		/// 16 bytes itself, as Save does by seeking back.
		/// </summary>
		public static byte[] EnCryptBuffer(byte[] data,int offset,int length){
			try {
				int paddingLength=length;
				paddingLength -= length % 16;

				byte[] key = Encoding.ASCII.GetBytes(RGB_KEY);
				byte[] iv = Encoding.ASCII.GetBytes(RGB_KEY);
				var rijandael = Rijndael.Create();
				rijandael.Mode = CipherMode.ECB;
				rijandael.Padding = PaddingMode.None;
				
				using (var decryptor = rijandael.CreateEncryptor(key, iv)) {
					using (var stream = new MemoryStream()) {
						return decryptor.TransformFinalBlock(data,offset,paddingLength);
					}
				}
			} catch (NotSupportedException e) {
				throw new ItlException("Unable to decrypt library", e);
			}
		}

		/// <summary>
		/// Rebuilds the full compressed payload in a temp file. It writes the decrypted head, then
		/// reads up to data.Size more bytes from the thread-static reader, stopping early at end of
		/// stream. It then inflates the payload into unzipFileName. The returned stream stays open
		/// for the caller. Errors are traced, so the result may hold only partial output, or be
		/// null if the output file could not be opened.
		/// </summary>
		internal static Stream Decompression(byte[] orig,RootUnknownNode data,string unzipFileName)
		{
			string tempFile=Path.GetTempFileName();
            Stream unByteCompression = null;
            try
            {
			 unByteCompression=File.Open(unzipFileName,FileMode.OpenOrCreate,FileAccess.ReadWrite,FileShare.None);
			using (Stream tempFileStream = File.Open(tempFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)) {
				tempFileStream.Write(orig,0,orig.Length);
				long length=0;
				byte[] buffer=new byte[4096];
				while(length<data.Size){
					// The reader's position was left right after the encrypted span by Parse, so
					// these reads continue the compressed data without a gap.
					int readLength=reader.Read(buffer,0,4096);
					if(readLength<=0)
						break;
					tempFileStream.Write(buffer,0,readLength);
					length+=readLength;
				}
				tempFileStream.Flush();
				tempFileStream.Seek(0,SeekOrigin.Begin);
				using(InflaterInputStream inflaterStream = new InflaterInputStream(tempFileStream)){
					byte[] unzipBytes= new byte[4096];
					int unzipLength=0;
					while((unzipLength=inflaterStream.Read(unzipBytes,0,unzipBytes.Length))>0)
					{
						unByteCompression.Write(unzipBytes,0,unzipLength);
					}
					unByteCompression.Flush();
				}
			}
		}catch(Exception err){
                Trace.WriteLine(string.Format("Decompression Stream error:{0}",err));
            }
            finally
            {
                File.Delete(tempFile);
            }
            return unByteCompression;
		}
		
		/// <summary>
		/// Inflates a whole zlib buffer by way of a temp file and returns the bytes. Errors are
		/// traced and null is returned, and the temp file is always deleted.
		/// </summary>
		internal static byte[] Decompression(byte[] orig){
			byte[] retData=null;
			string tempFile=Path.GetTempFileName();
            try
            {
                using (Stream tempFileStream = File.OpenWrite(tempFile))
                {
                    using (MemoryStream ms = new MemoryStream(orig))
                    {
                        using (InflaterInputStream inflaterStream = new InflaterInputStream(ms))
                        {
                            byte[] bufferTmp = new byte[1024];
                            int readCount = 0;
                            while ((readCount = inflaterStream.Read(bufferTmp, 0, bufferTmp.Length)) > 0)
                            {
                                tempFileStream.Write(bufferTmp, 0, readCount);
                            }
                        }
                    }
                }
                using (FileStream fileStream = File.OpenRead(tempFile))
                {
                    retData = new byte[fileStream.Length];
                    fileStream.Read(retData, 0, retData.Length);
                }
            }
		catch(Exception err){
				Trace.WriteLine(string.Format("Decompression Stream error:{0}",err));
			}
            finally
            {
                File.Delete(tempFile);
            }
			return retData;
		}
		/// <summary>
		/// Deflates orig in memory. ToArray is called after the deflater is disposed so that the
		/// final block is included; MemoryStream.ToArray still works once the stream is closed.
		/// </summary>
		internal static byte[] Compression(byte[] orig)
		{
			using (MemoryStream compressedStream = new MemoryStream()) {
				using (MemoryStream ms = new MemoryStream(orig)) {
					using (DeflaterOutputStream deflaterStream = new DeflaterOutputStream(compressedStream)) {
						byte[] bufferTmp= new byte[1024];
						int readCount=0;
						while ((readCount = ms.Read(bufferTmp, 0, bufferTmp.Length)) > 0) {
							deflaterStream.Write(bufferTmp,0,readCount);
						}
					}
				}
				return compressedStream.ToArray();
			}
		}
		/// <summary>
		/// Returns the node as a NodeContainer only if its signature matches exactly. Otherwise it
		/// throws ArgumentException, which the Hdsm constructor relies on to reject other nodes.
		/// </summary>
		public static NodeContainer ConvertNodeContainer(INode node,string signature){
			if(node is NodeContainer==false ||
				string.Equals((node as NodeContainer).Signature,signature)==false){
				throw new ArgumentException(string.Format("NodeAdapter must be Init By Node With Signature == {0}",signature));
			}
			return (NodeContainer)node;
		}
		/// <summary>
		/// Gets the <see cref="NodeContainer"/> instance at the root of the
		/// <see cref="INode"/> instance hierarchy contained in this instance.
		/// </summary>
		public NodeContainer Root {
			get { return root; }
		}

		/// <summary>
		/// Gets the array of <see cref="INode"/> instances contained in this
		/// <see cref="INode"/>.
		/// </summary>
		[XmlArray("Nodes")]
		public IList<INode> Nodes {
			get { return nodes; }
		}
		[XmlAnyAttribute]
		public Version Version {
			// Byte 4 of the root header gives the length of an ASCII version string starting at
			// byte 5, parsed with System.Version. A string "11.1.3" gives Major 11 and Minor 1.
			get { return new Version(Encoding.ASCII.GetString(root.Header, 5, root.Header[4])); }
		}

		/// <summary>
		/// Gets the size of decrypted data.
		/// </summary>
		internal int DecryptDataLength {
			// Reads a 32-bit int at offset 80 of the root header, in the root byte order. The
			// setter writes the same position.
			get { return EndianAwareBinaryReader.ReadInt32(root.Header, ARTIST_HEAD_LENGTH, rootEndia); }
			set { EndianAwareBinaryWriter.WriteInt(root.Header, ARTIST_HEAD_LENGTH, value, rootEndia); }
		}
		private Settings settings;

		public Settings Settings {
			get { return settings; }
		}

		private PlaylistCollection playlists;

		public PlaylistCollection Playlists {
			get { return playlists; }
		}


		private TrackCollection tracks;

		public TrackCollection Tracks {
			get { return tracks; }
		}


		private ArtistCollection artist;

		public ArtistCollection Artists {
			get { return artist; }
		} 
		private AlbumCollection albums;

		public AlbumCollection Albums {
			get { return albums; }
		}
		
		/// <summary>
		/// Gets the size of a playlist data chunk.
		/// </summary>
		private int PlaylistHeadLength {
			get
            {
                // Each chunk length property returns the matching constant above less 12: 3420
                // becomes 3408, 660 becomes 648, 736 becomes 724, 80 becomes 68 and 88 becomes 76.
                return 3408;
            }
		}

		/// <summary>
		/// Gets the size of a track data chunk.
		/// </summary>
		private int TrackHeadLength {
			get
            {
                // Version 11.1 or later, or any major above 11, uses the longer track chunk. For
                // 11.0 the result is 648.
                if (Version.Major > 11 || (Version.Major == 11 && Version.Minor >= 1))
                {
                    return 724;
                }
                else {
                    return 648;
                }
            }
		}
		/// <summary>
		/// Gets the size of an artist data chunk.
		/// </summary>
		private int ArtistHeadLength {
			get { return 68; }
		}

		/// <summary>
		/// Gets the size of an album data chunk.
		/// </summary>
		private int AlbumHeadLength {
			get { return 76; }
		}
		
		/// <summary>
		/// Returns the text of the first child of the first type-4 hdsm container that has
		/// children, decoded with the system default encoding. The child must be an UnknownNode. It
		/// is empty when no such section exists.
		/// </summary>
		public string iTunesMediaPath{
			get{
				if(nodes.Count>0){
					foreach(INode node in nodes){
						Hdsm hdsm=null;
						try{
							hdsm=new Hdsm(node,endian);
						}catch{
							continue;
						}
						if(hdsm.Type==4){
							if(node is NodeContainer){
								if((node as NodeContainer).Children.Count>0){
									INode playlistHeadNode=(node as NodeContainer).Children[0];
									return  System.Text.Encoding.Default.GetString((playlistHeadNode as UnknownNode).Data);
								}
							}
						}
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Wraps a top-level hdsm container so its section type can be read. Type is the 32-bit int
		/// at offset 0 of the header.
		/// </summary>
		private class Hdsm{
			NodeContainer data;
			private Endian endian;
			public Hdsm(INode node,Endian endian){
				this.endian=endian;
				this.data=ConvertNodeContainer(node,"hdsm");
			}
			public int Type{
				get { return EndianAwareBinaryReader.ReadInt32(data.Header, 0, endian); }
			}
		}
		/// <summary>
		/// The reader of the load running on this thread; each library closes its own.
		/// </summary>
		[ThreadStatic]
		private static EndianAwareBinaryReader reader;
		/// <summary>
		/// Per-instance copy of the thread-static reader, so Close can still reach it after another
		/// load on the same thread has replaced the static field.
		/// </summary>
		private EndianAwareBinaryReader libraryReader;
		/// <summary>
		/// Playlists of the type 2 section, built with the playlist item signatures and chunk
		/// length. maxId tracks the largest Id seen through OnItemAdd, and Add gives new playlists
		/// maxId + 1.
		/// </summary>
		public class PlaylistCollection : NodeItemsCollection{
			private ulong maxId;
			internal iTunesLibrary owner;
			internal PlaylistCollection(NodeContainer nodeContainer,iTunesLibrary owner,Endian endian):
			base(nodeContainer,"hpim","hplm","Playlists",endian,owner.PlaylistHeadLength){
				this.owner=owner;
			}
			
			protected override IItem InitItem(NodeContainer item){
				return new Playlist(item,endian,headLength);
			}

			public Playlist Add(string name){
				Playlist playList=new Playlist(maxId+1,name,endian,headLength);
				InnerAdd(playList);
				return playList;
			}
			protected override void OnItemAdd (IItem item)
			{
				base.OnItemAdd (item);
				maxId=Math.Max(maxId,((Playlist)item).Id);
			}
			/// <summary>
			/// Calls Find(int), which matches DistinguishedKind, not the playlist Id; only
			/// Find(ulong) compares Id.
			/// </summary>
			public bool Contains(int id){
				return Find(id)!=null;
			}
			public Playlist Find(ulong id){
				foreach(Playlist playlist in this){
					if(playlist.Id==id)
						return playlist;
				}
				return null;
			}
			
			public bool Remove(ulong id){
				return Remove(Find(id));
			}
			public new Playlist this[int index]{
				get{return (Playlist)base[index];}
			}
			/// <summary>
			/// Returns the first playlist flagged IsMaster, or null if none is.
			/// </summary>
			public Playlist Master{
				get
				{
					foreach(Playlist playlist in this ){
						if(playlist.IsMaster){
							return playlist;
						}
					}
					return null;
				}
			}
			/// <summary>
			/// The getters from here to Application each look up a fixed DistinguishedKind through
			/// Find(int) and return null when no playlist has it.
			/// </summary>
			public Playlist Music{
				get{ return Find(4);}
			}
			public Playlist Movies{
				get{return Find(2);}
			}
			public Playlist TVShows{
				get{ return Find(3);}
			}
			public Playlist Book{
				get{ return Find(5);}
			}
			public Playlist Tones{
				get{ return Find(6);}
			}

			public Playlist Genius{
				get{ return Find(26);}
			}

			public Playlist MusicVideo{
				get
                {
                    // Tries kind 47 first and falls back to kind 205.
                    Playlist result = Find(47);
                    if (result == null) {
                        result = Find(205);
                    }
                    return result;
                }
			}
			public Playlist HomeVideos{
				get{ return Find(48);}
			}
			public Playlist AudioBooks{
				get{ return Find(58);}
			}
			public Playlist iTunesU{
				get{ return Find(31);}
			}
			public Playlist Podcast{
				get{ return Find(10);}
			}
			public Playlist Application{
				get{ return Find(18);}
			}

			public Playlist Find(int distinguishedKind){
				foreach(Playlist playlist in this){
					if(playlist.DistinguishedKind==distinguishedKind)
						return playlist;
				}
				return null;
			}
			public Playlist FindByName(string name){
				foreach(Playlist playlist in this){
					if(playlist.Name==name)
						return playlist;
				}
				return null;
			}
			/// <summary>
			/// Matches the exact name and also requires PlaylistKind.Common, so a special playlist
			/// with the same name is not returned.
			/// </summary>
			public Playlist FindCommonPlaylistByName(string name){
				foreach(Playlist playlist in this){
					if(playlist.Name==name && playlist.Kind==PlaylistKind.Common)
						return playlist;
				}
				return null;
			}
		}
		/// <summary>
		/// Tracks of the type 1 section. Every track gets a back reference to the owning library,
		/// and new tracks get the next integer Id and a random long persistent id.
		/// </summary>
		public class TrackCollection : NodeItemsCollection{
			private int maxId=0;
			private iTunesLibrary owner;
            internal TrackCollection(NodeContainer nodeContainer, iTunesLibrary owner, Endian endian) :
                base(nodeContainer, "htim", "htlm", "Tracks", endian, owner.TrackHeadLength)
			{
				this.owner=owner;
				// InitItem and OnItemAdd read owner. If they run while the base constructor is
				// loading items, owner is still null at that point, so this loop assigns it to
				// every loaded track afterwards.
				foreach(Track t in this){
					t.owner=owner;
				}
			}

			public Track Add(string name,string path,int size,
				int totalTime,short bitRate,int sampleRate,short year,int mediaKind){
				Track track=new Track(maxId+1,Util.GenerateRandomLongId(),name,endian,path,size,totalTime,bitRate,sampleRate,year,mediaKind,headLength);
				InnerAdd(track);
				return track;
			}
			/// <summary>
			/// Creates a feed-based track whose path and location both come from feedURL, and
			/// stamps DateAdded with the local time.
			/// </summary>
			public Track Add(string name,string category,string feedURL,int mediaKind){
				Track track=new Track(maxId+1,Util.GenerateRandomLongId(),name,endian,feedURL,feedURL,mediaKind,headLength);
				track.DateAdded=DateTime.Now;
				InnerAdd(track);
				return track;
			}

			protected override IItem InitItem(NodeContainer itemNode){
				Track track=new Track(itemNode,endian,headLength);
				track.owner=owner;
				return track;
			}

			protected override void OnItemAdd (IItem item)
			{
				((Track)item).owner=owner;
				base.OnItemAdd (item);
				// Keeps maxId at the largest Id seen, so after loading Ids 3 and 7, Add uses 8.
				maxId=Math.Max(maxId,((Track)item).Id);
			}

			public bool Contains(int id){
				return Find(id)!=null;
			}
			public Track Find(int id){
				foreach(Track track in this){
					if(track.Id==id){
						return track;
					}
				}
				return null;
			}
			/// <summary>
			/// Looks up by persistent id, unlike Find(int), which compares the integer Id.
			/// </summary>
			public Track Find(ulong pid){
				foreach(Track track in this){
					if(track.Pid==pid){
						return track;
					}
				}
				return null;
			}
			public bool Remove(int id){
				return Remove(Find(id));
			}
			public new Track this[int index]{
				get{ return (Track)base[index];}
			}
		}

		/// <summary>
		/// Artists of the type 11 section. New artists get maxId + 1 and a random long persistent
		/// id.
		/// </summary>
		public class ArtistCollection : NodeItemsCollection{
			private int maxId=0;
            public ArtistCollection(NodeContainer nodeContainer, iTunesLibrary owner, Endian endian) :
                base(nodeContainer, "hiim", "hilm", "Artist", endian, owner.ArtistHeadLength)
            {
				
			}
			protected override IItem InitItem(NodeContainer item){
				Artist artist=new Artist(item,endian,headLength);
				return artist;
			}

			protected override void OnItemAdd (IItem item)
			{
				base.OnItemAdd (item);
                maxId = Math.Max(maxId, ((Artist)item).Id);
            }

			public Artist Add(string name){
				Artist artist=new Artist(maxId+1,Util.GenerateRandomLongId(),name,endian,headLength);
				InnerAdd(artist);
				return artist;
			}

			public bool Contains(int id){
				return Find(id)!=null;
			}
			public Artist Find(int id){
				foreach(Artist artist in this){
					if(artist.Id == id)
						return artist;
				}
				return null;
			}
			/// <summary>
			/// Compares names with string.Equals, which is an ordinal, case-sensitive match; the
			/// first match is returned.
			/// </summary>
			public Artist Find(string artist){
				foreach(Artist ar in this){
					if(string.Equals(ar.Name,artist)){
						return ar;
					}
				}
				return null;
			}
			public bool Remove(int id){
				return Remove(Find(id));
			}
			public new Artist this[int index]{
				get{ return (Artist)base[index];}
			}
		}

		/// <summary>
		/// Albums of the type 9 section. New albums get maxId + 1 and a random long persistent id.
		/// </summary>
		public class AlbumCollection : NodeItemsCollection{
			private int maxId=0;
			public AlbumCollection(NodeContainer nodeContainer,iTunesLibrary owner,Endian endian):
			base(nodeContainer,"haim","halm","Albums",endian,owner.AlbumHeadLength){
				
			}
			protected override IItem InitItem(NodeContainer item){
				return new Album(item,endian,headLength);
			}

			/// <summary>
			/// Creates a normal album tied to trackId and the two artist names, with an empty feed
			/// URL.
			/// </summary>
			public Album Add(string name,ulong trackId,string artist,string artist2){
				int id=maxId+1;
                Album album = new Album(id, Util.GenerateRandomLongId(), trackId, name, endian, artist, artist2, string.Empty, headLength);
				album.Kind = AlbumKind.Normal;
				InnerAdd(album);
				return album;
			}

			/// <summary>
			/// Creates an album with only a name, a feed URL and the given kind. Its track id is 0
			/// and both artist names are empty.
			/// </summary>
			public Album Add(string name,string url ,AlbumKind kind){
				int id=maxId+1;
                Album album = new Album(id, Util.GenerateRandomLongId(),0, name, endian, string.Empty, string.Empty, url, headLength);
				album.Kind = kind;
				InnerAdd(album);
				return album;
			}

			protected override void OnItemAdd (IItem item)
			{
				base.OnItemAdd (item);
				maxId=Math.Max(maxId,((Album)item).Id);
			}

			public bool Contains(int id){
				return Find(id)!=null;
			}
			public Album Find(int id){
				foreach(Album album in this){
					if(album.Id == id)
						return album;
				}
				return null;
			}
			/// <summary>
			/// Albums with a null or empty FeedURL never match, even when feedUrl is empty.
			/// </summary>
			public Album Find(string feedUrl){
				foreach(Album ar in this){
					string feed=ar.FeedURL;
					if(!string.IsNullOrEmpty(feed)&&
						string.Equals(feedUrl,feed)){
						return ar;
					}
				}
				return null;
			}
			public bool Remove(int id){
				return Remove(Find(id));
			}
			public new Album this[int index]{
				get{ return  (Album)base[index];}
			}
		}
	}
}
