using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Syromex.iTunes;
using Xunit;

namespace Tests.Part024
{
    public class iTunesLibraryTests
    {
        // A library like iTunes writes it: an "hdfm" root whose header holds the version and the
        // length of the encrypted prefix, then the deflated, partly encrypted record stream.
        static byte[] BuildLibrary(Endian endian, int cryptLength)
        {
            var tracks = Section(1, "htlm", 1, endian);
            var track = new NodeContainer("htim", new byte[648]);
            EndianAwareBinaryWriter.WriteInt(track.Header, 4, 7, endian);
            EndianAwareBinaryWriter.WriteInt(track.Header, 24, 4000000, endian);
            EndianAwareBinaryWriter.WriteInt(track.Header, 28, 215900, endian);
            EndianAwareBinaryWriter.Write(track.Header, 40, (short)2009, endian);
            EndianAwareBinaryWriter.WriteInt(track.Header, 616, MediaKind.Music, endian);
            track.Children.Add(new Property(HohmKind.MediaTitle, PropertyEncoding.Unicode, "Song", endian).Data);
            track.Children.Add(new Property(HohmKind.Path, PropertyEncoding.UTF8, "/music/song.mp3", endian).Data);
            tracks.Children.Add(track);

            var playlists = Section(2, "hplm", 2, endian);
            playlists.Children.Add(PlaylistNode("Library", 10, 1, endian));
            playlists.Children.Add(PlaylistNode("Music", 557, 4, endian));

            var inner = new MemoryStream();
            var writer = new EndianAwareBinaryWriter(inner, endian);
            foreach (var node in new INode[] { tracks, playlists, Section(9, "halm", 0, endian), Section(11, "hilm", 0, endian) })
                NodeHelper.Write(writer, node);
            writer.Flush();

            var packed = new MemoryStream();
            using (var deflater = new DeflaterOutputStream(packed))
                deflater.Write(inner.ToArray(), 0, (int)inner.Length);
            byte[] payload = packed.ToArray();
            payload = iTunesLibrary.EnCrypt(payload, cryptLength == 0 ? payload.Length : Math.Min(cryptLength, payload.Length));

            byte[] header = new byte[100];
            header[4] = 4;
            Encoding.ASCII.GetBytes("11.0").CopyTo(header, 5);
            EndianAwareBinaryWriter.WriteInt(header, 80, cryptLength, Endian.Big);
            var file = new MemoryStream();
            var root = new EndianAwareBinaryWriter(file, Endian.Big);
            Util.WriteSignature(root, "hdfm");
            root.Write(12 + header.Length);
            root.Write(12 + header.Length + payload.Length);
            root.Write(header);
            root.Write(payload);
            return file.ToArray();
        }

        static NodeContainer Section(int type, string counter, int count, Endian endian)
        {
            var section = new NodeContainer("hdsm", new byte[4]);
            EndianAwareBinaryWriter.WriteInt(section.Header, 0, type, endian);
            var counterNode = new Node(counter, new byte[4]);
            EndianAwareBinaryWriter.WriteInt(counterNode.Header, 0, count, endian);
            section.Children.Add(counterNode);
            return section;
        }

        // A playlist holding track 7; flagOffset 10 marks the master list, 557 holds the built-in kind.
        static NodeContainer PlaylistNode(string title, int flagOffset, byte flag, Endian endian)
        {
            var playlist = new NodeContainer("hpim", new byte[3408]);
            playlist.Header[flagOffset] = flag;
            playlist.Children.Add(new Property(HohmKind.PlaylistTitle, PropertyEncoding.Unicode, title, endian).Data);
            var item = new NodeContainer("hptm", new byte[60]);
            EndianAwareBinaryWriter.WriteInt(item.Header, 12, 7, endian);
            playlist.Children.Add(item);
            return playlist;
        }

        [Fact]
        public void ReadsTracksAndPlaylistsOfALibraryFile()
        {
            var library = iTunesLibrary.FromStream(new MemoryStream(BuildLibrary(Endian.Big, 0)));

            Track track = library.Tracks[0];
            Assert.Equal(new object[] { 7, "Song", "/music/song.mp3", 4000000L, 215900, (short)2009, MediaKind.Music },
                new object[] { track.Id, track.Name, track.Path, track.Size, track.TotalTime, track.Year, track.MediaKind });
            Assert.Equal(new Version(11, 0), library.Version);
            Assert.Equal(PlaylistKind.Library, library.Playlists.Master.Kind);
            Assert.Equal("Music", library.Playlists.Music.Name);
            Assert.Equal(7, library.Playlists.Music.Items[0].TrackId);
        }

        [Fact]
        public void SavesAddedTrackAndPlaylistAndRemovedEntryAndReadsThemBack()
        {
            var library = iTunesLibrary.FromStream(new MemoryStream(BuildLibrary(Endian.Big, 1000)));
            library.Tracks.Add("New", "/music/new.m4a", 1234, 60000, 256, 44100, 2020, MediaKind.Music);
            library.Playlists.Add("Mine");
            library.Playlists.Music.Items.Remove(library.Playlists.Music.Items[0]);
            var saved = new MemoryStream();
            library.Save(saved);

            var reread = iTunesLibrary.FromStream(new MemoryStream(saved.ToArray()));
            Track added = reread.Tracks.Find(8);
            Assert.Equal(new object[] { "New", "/music/new.m4a", 1234L, 60000, (short)2020, DateTime.Today },
                new object[] { added.Name, added.Path, added.Size, added.TotalTime, added.Year, added.DateAdded.Date });
            Assert.Equal("Song", reread.Tracks.Find(7).Name);
            Assert.Equal(PlaylistKind.Common, reread.Playlists.FindByName("Mine").Kind);
            Assert.Equal(0, reread.Playlists.Music.Items.Count);
            Assert.Equal(1, reread.Playlists.Master.Items.Count);
        }

        [Fact]
        public void ReadsALittleEndianLibraryWithAnEncryptedPrefixOfPartialBlocks()
        {
            // 100 bytes of prefix: the 96 of whole blocks are encrypted, the other 4 pass through.
            var library = iTunesLibrary.FromStream(new MemoryStream(BuildLibrary(Endian.Little, 100)));

            Assert.Equal(new object[] { 7, "Song", 215900 },
                new object[] { library.Tracks[0].Id, library.Tracks[0].Name, library.Tracks[0].TotalTime });
            Assert.Equal(4, library.Playlists.Music.DistinguishedKind);
        }

        [Fact]
        public void LibraryWithoutPlaylistSectionIsRejected()
        {
            byte[] file = BuildLibrary(Endian.Big, 0);
            // Spoil the type of the playlist section: 2 becomes 3, a section type the parser ignores.
            var library = iTunesLibrary.FromStream(new MemoryStream(file));
            var playlists = (NodeContainer)library.Nodes[1];
            EndianAwareBinaryWriter.WriteInt(playlists.Header, 0, 3, Endian.Big);
            var saved = new MemoryStream();
            library.Save(saved);

            Exception e = Assert.Throws<Exception>(() => iTunesLibrary.FromStream(new MemoryStream(saved.ToArray())));
            Assert.Equal("Parse Error", e.Message);
        }

        [Fact]
        public void ValuesAreReadAndWrittenInTheChosenByteOrder()
        {
            var stream = new MemoryStream();
            var writer = new EndianAwareBinaryWriter(stream, Endian.Big);
            writer.Write(0x01020304);
            writer.Endian = Endian.Little;
            writer.Write(0x01020304);
            writer.Write(0x0000000100000002L);
            writer.Write(1.5);
            writer.Write(-2.25f);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 4, 3, 2, 1, 2, 0, 0, 0, 1, 0, 0, 0 }, stream.ToArray().Head(16));

            stream.Position = 0;
            var reader = new EndianAwareBinaryReader(stream, Endian.Big);
            Assert.Equal(0x01020304, reader.ReadInt32());
            Assert.Equal(0x04030201, reader.ReadInt32());
            reader.Endian = Endian.Little;
            Assert.Equal(0x0000000100000002L, reader.ReadInt64());
            Assert.Equal(1.5, reader.ReadDouble());
            Assert.Equal(-2.25f, reader.ReadSingle());
            Assert.Throws<EndOfStreamException>(() => reader.ReadInt16());

            // A uint above int.MaxValue in the low half must not spill into the high half.
            byte[] big = { 0, 0, 0, 1, 0x80, 0, 0, 0 };
            Assert.Equal(0x0000000180000000L, EndianAwareBinaryReader.ReadInt64(big, 0, Endian.Big));
        }

        [Fact]
        public void NodesKeepUnknownRecordsAndRejectBadLengths()
        {
            var bytes = new MemoryStream();
            var writer = new EndianAwareBinaryWriter(bytes, Endian.Big);
            var container = new NodeContainer("hohm", new byte[12]);
            container.Children.Add(new UnknownNode(Encoding.ASCII.GetBytes("zzzz-raw")));
            NodeHelper.Write(writer, container);
            byte[] written = bytes.ToArray();

            var reader = new EndianAwareBinaryReader(new MemoryStream(written), Endian.Big);
            var parsed = (NodeContainer)NodeHelper.Parse(reader, written.Length);
            Assert.Equal("zzzz-raw", Encoding.ASCII.GetString(((UnknownNode)parsed.Children[0]).Data));
            Assert.Equal(written.Length, parsed.Size);

            // An unknown record after a known one keeps to what is left of its container.
            var section = new NodeContainer("hdsm", new byte[4]);
            var track = new NodeContainer("htim", new byte[12]);
            track.Children.Add(new Node("htlm", new byte[4]));
            track.Children.Add(new UnknownNode(Encoding.ASCII.GetBytes("zzzz-raw")));
            section.Children.Add(track);
            section.Children.Add(new Node("hplm", new byte[4]));
            bytes = new MemoryStream();
            writer = new EndianAwareBinaryWriter(bytes, Endian.Big);
            NodeHelper.Write(writer, section);
            written = bytes.ToArray();
            reader = new EndianAwareBinaryReader(new MemoryStream(written), Endian.Big);
            parsed = (NodeContainer)NodeHelper.Parse(reader, written.Length);
            Assert.Equal("zzzz-raw", Encoding.ASCII.GetString(((UnknownNode)((NodeContainer)parsed.Children[0]).Children[1]).Data));
            Assert.Equal("hplm", ((Node)parsed.Children[1]).Signature);

            // A leaf whose length is shorter than its own signature and length field.
            byte[] bad = { (byte)'h', (byte)'t', (byte)'l', (byte)'m', 0, 0, 0, 4 };
            reader = new EndianAwareBinaryReader(new MemoryStream(bad), Endian.Big);
            Assert.Throws<InvalidDataException>(() => NodeHelper.Parse(reader, bad.Length));
        }

        [Fact]
        public void TextPropertiesFollowTheirEncodingAndByteOrder()
        {
            var big = new Property(HohmKind.Genre, PropertyEncoding.Unicode, "Jazz", Endian.Big);
            var little = new Property(HohmKind.Genre, PropertyEncoding.Unicode, "Jazz", Endian.Little);
            Assert.Equal(Encoding.BigEndianUnicode.GetBytes("Jazz"), big.GetBytesValue().Tail(16));
            Assert.Equal(Encoding.Unicode.GetBytes("Jazz"), little.GetBytesValue().Tail(16));

            // Windows-1252 text is stored as UTF-16 under the Unicode id, in the property's byte order.
            var latin = new Property(HohmKind.Genre, PropertyEncoding.Windows1252, "Café", Endian.Little);
            Assert.Equal((int)PropertyEncoding.Unicode, EndianAwareBinaryReader.ReadInt32(latin.GetBytesValue(), 0, Endian.Little));
            Assert.Equal("Café", latin.GetStringValue());
            Assert.Equal("Café", new Property(HohmKind.Genre, PropertyEncoding.Windows1252, "Café", Endian.Big).GetStringValue());
        }
    }

    static class ByteArrayParts
    {
        public static byte[] Head(this byte[] bytes, int count)
        {
            byte[] part = new byte[count];
            Array.Copy(bytes, part, count);
            return part;
        }

        public static byte[] Tail(this byte[] bytes, int start)
        {
            byte[] part = new byte[bytes.Length - start];
            Array.Copy(bytes, start, part, 0, part.Length);
            return part;
        }
    }
}
