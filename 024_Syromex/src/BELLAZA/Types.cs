/*
 * Declares the shared contracts and value sets of a binary record model. These are a byte-order
 * choice for field reads and writes, and record and atom interfaces that expose a stream offset
 * and size alongside Read and Write. There are also event handler delegates, and enumerations for
 * sources, sync and match states, media kinds, field ids, versions and item status.
 */
using System;
using System.IO;
using A;

namespace BELLAZA
{
	/// <summary>
	/// Selects byte order for the LibraryUtility four-character-code methods that take an
	/// offsetType.
	/// </summary>
	public enum StreamOffsetTypeEnum : int
	{
		BigEndian = 0,
		LittleEndian = 1,
	}

	public interface IBinaryRecord
	{
		/// <summary>
		/// Takes a length besides the reader, unlike IAtom.Read, which takes only the reader.
		/// </summary>
		bool Read( BinaryReader reader, long length );
		bool Write( BinaryWriter writer );
		long Offset
		{
			get;
		}
		int Size
		{
			get;
		}
	}

	public enum DataObjectType : int
	{
		Type0 = 0,
		Type1 = 1,
		Type2 = 2,
		Type3 = 3,
		Type4 = 4,
		Type5 = 5,
		Type6 = 6,
		Type7 = 7,
		Type8 = 8,
		Type9 = 9,
		Type10 = 10,
		Type11 = 11,
		Type12 = 12,
		Type13 = 13,
		Type14 = 14,
		Type15 = 15,
		Type16 = 16,
		Type17 = 17,
		Type18 = 18,
		Type19 = 19,
		Type20 = 20,
		Type21 = 21,
		Type22 = 22,
		Type23 = 23,
		Type24 = 24,
		Type25 = 25,
		Type26 = 26,
		Type27 = 27,
		Type28 = 28,
		Type29 = 29,
		Type30 = 30,
		Type31 = 31,
		Type32 = 32,
		Type33 = 33,
		Type34 = 34,
		Type35 = 35,
	}

	public interface IBinaryRecordOwner
	{
		IBinaryRecord Record
		{
			get;
		}
	}

	public delegate void RecordEventHandler( object sender, DIH e );

	public enum SourceType : int
	{
		Primary = 2,
		Secondary = 3,
		Extended = 6,
		None = 0,
	}

	public enum SyncState : int
	{
		None = 0,
		Pending = 1,
		Completed = 2,
		Failed = 3,
	}

	public enum MatchMode : int
	{
		None = 0,
		Partial = 1,
		Exact = 2,
	}

	public delegate void ProgressEventHandler( object sender, LIH e );

	/// <summary>
	/// Several values are sums of others: PodcastAudiobook 12 is Podcast 4 plus Audiobook 8,
	/// VideoPodcast 6 is Podcast 4 plus Video 2, and TVShowVideo 66 is TVShow 64 plus Video 2. The
	/// values are therefore not limited to single bits, although the enum has no Flags attribute.
	/// </summary>
	public enum MediaKindType : int
	{
		None = 0,
		Audio = 1,
		Video = 2,
		PodcastAudiobook = 12,
		Podcast = 4,
		VideoPodcast = 6,
		Audiobook = 8,
		ITunesU = 2097152,
		ITunesUTagged = 2105344,
		ITunesUVideo = 2097154,
		ITunesUTaggedVideo = 2105346,
		MusicVideoAudio = 33,
		MusicVideoCombined = 35,
		TVShow = 64,
		TVShowVideo = 66,
		Book = 1048576,
		TaggedPodcast = 8196,
		TaggedVideoPodcast = 8198,
		ITunesUTaggedAudio = 2105345,
		HomeVideo = 4194304,
		AlertTone = 8388608,
		VoiceMemo = 16384,
	}

	public interface IAtom
	{
		bool Read( BinaryReader reader );
		bool Write( BinaryWriter writer );
		long Offset
		{
			get;
		}
		string Type
		{
			get;
		}
		int Size
		{
			get;
		}
		/// <summary>
		/// An atom reports its header length separately from its total Size.
		/// </summary>
		int HeaderSize
		{
			get;
		}
	}

	public interface IAtomContainer
	{
		VHH Children
		{
			get;
		}
		void AddAtom( IAtom atom );
		void RemoveAtom( IAtom atom );
	}

	public enum DataFieldId : int
	{
		Field7 = 7,
		Field28 = 28,
		Field29 = 29,
		Field30 = 30,
		Field31 = 31,
		Field32 = 32,
		Field33 = 33,
		Field34 = 34,
		Field42 = 42,
		Field52 = 52,
	}

	public interface IVersionInfo
	{
		int Major
		{
			get;
			set;
		}
		int Minor
		{
			get;
			set;
		}
		int Revision
		{
			get;
			set;
		}
	}

	public enum ItemStatus : int
	{
		None = 0,
		Added = 1,
		Modified = 2,
		Deleted = 3,
		Unchanged = 4,
	}
}
