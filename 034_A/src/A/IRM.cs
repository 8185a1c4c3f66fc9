/*
 * Holds the text tags of an output file and copies them into an HCN record. Every tag is a string,
 * including Year and TrackNumber, so no parsing or range check happens here.
 */
namespace A
{
	public class IRM : IMediaMetaInfo
	{
		public IRM()
		{
		}
		/// <summary>
		/// Each tag is handed to CVK.I together with its own HCN field. Album maps to BB, Artist to
		/// I, Year to CB, Genre to DB, Publisher to EB, Title to Z and TrackNumber to AB. Tags left
		/// unset are passed as null.
		/// </summary>
		public void I(ref HCN I)
		{
			CVK.I(this.Album, ref I.BB);
			CVK.I(this.Artist, ref I.I);
			CVK.I(this.Year, ref I.CB);
			CVK.I(this.Genre, ref I.DB);
			CVK.I(this.Publisher, ref I.EB);
			CVK.I(this.Title, ref I.Z);
			CVK.I(this.TrackNumber, ref I.AB);
		}
		public string Artist
		{
			get
			{
				return this.artist;
			}
			set
			{
				this.artist = value;
			}
		}
		public string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				this.title = value;
			}
		}
		/// <summary>
		/// Kept as a string, so values such as "3/12" are stored as given.
		/// </summary>
		public string TrackNumber
		{
			get
			{
				return this.trackNumber;
			}
			set
			{
				this.trackNumber = value;
			}
		}
		public string Album
		{
			get
			{
				return this.album;
			}
			set
			{
				this.album = value;
			}
		}
		public string Year
		{
			get
			{
				return this.year;
			}
			set
			{
				this.year = value;
			}
		}
		public string Genre
		{
			get
			{
				return this.genre;
			}
			set
			{
				this.genre = value;
			}
		}
		public string Publisher
		{
			get
			{
				return this.publisher;
			}
			set
			{
				this.publisher = value;
			}
		}
		private string artist;
		private string title;
		private string trackNumber;
		private string album;
		private string year;
		private string genre;
		private string publisher;
	}
}
