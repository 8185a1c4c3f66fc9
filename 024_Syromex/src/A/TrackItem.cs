namespace A
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO;
  using System.Text;
  using Syromex.iTunes;
  #region Using Directives



  #endregion
  /// <summary>
  /// Represents a track, track node header.
  /// </summary>
  public class TrackItem : EHH
  {
    /// <summary>
    /// buffer.
    /// </summary>
    private GIH buffer;

    /// <summary>
    /// 元数据表头
    /// </summary>
    private HHH metadata;

    /// <summary>
    /// iTunesLibrary object which this item belongs to.
    /// </summary>
    internal VIH library;

    /// <summary>
    /// 是否已添加播放歌曲数目
    /// </summary>
    private bool playCountAdded;

    /// <summary>
    /// Initializes a new instance of the TrackItem class.
    /// </summary>
    internal TrackItem(BIH node, BHH endian, int index)
      : this(endian)
    {
      // The buffer and metadata are assigned before the loop below, because the label it builds
      // reads Index from the buffer and Title from the metadata.
      this.buffer = VIH.I(node, NJH.I(1715));
      this.metadata = new HHH(this.buffer, endian);

      // Each element of the data buffer goes through QJH.I and is passed to KIH.I with a label
      // built from this track's Index and Title.
      foreach (object child in this.buffer.FB)
      {
        BIH e = QJH.I(child);
        KIH.I(string.Format(NJH.I(2709), this.Index, this.Title), e, endian);
      }
    }
    /// <summary>
    /// Field initializers run before the chained constructor body, so every constructor replaces
    /// this default with its endian argument.
    /// </summary>
    private BHH endian = BHH.Z;

    /// <summary>
    /// Initializes a new instance of the TrackItem class.
    /// </summary>
    /// <param name="endian">Byte ordering.</param>
    private TrackItem(BHH endian)
    {
      // Every other constructor chains here first, so this.endian is set before any property
      // accessor below reads it.
      this.endian = endian;
    }

    /// <summary>
    /// Start new iPod Podcast track initializes a new instance of the TrackItem
    /// class.
    /// </summary>
    internal TrackItem(
      int id,
      ulong songId,
      string title,
      BHH endian,
      string path,
      string feedUrl,
      int itemKind,
      int length):
      this(endian)
    {
      // Each fixed field is written into this array at its offset, so length must cover the
      // furthest one touched. ItemKind at 616 needs at least 620 bytes.
      byte[] e = OJH.I(length);
      this.buffer = new GIH(NJH.I(1715), e);
      this.metadata = new HHH(this.buffer, endian);

      // These setters write through buffer and metadata, so they must come after the two
      // assignments above.
      this.Index = id; // 轨道ID
      this.SongId = songId; // 长ID
      this.ItemKind = itemKind; // iTunes Store Item Kind (Video/Media/Browser/...Podcast...)
      this.Title = title; // 音频文件名
      // Location here receives the path as given. The FilePath setter writes Location as an
      // absolute path instead, so the two kinds of track hold different things under Location.
      this.SetValue(DJH.CC, feedUrl); // 播客RSS xml 路径
      this.SetValue(DJH.FB, path); // 播客文件路径
      this.Visible = true; // isPodcast
    }

    /// <summary>
    /// Start new iPod track Initializes a new instance of the TrackItem class.
    /// </summary>
    internal TrackItem(
      int id,
      ulong songId,
      string title,
      BHH endian,
      string path,
      int size,
      int duration,
      short bitrate,
      int unknown48,
      short artwork,
      int itemKind,
      int length):
      this(endian)
    {
      // The sizing rule matches the podcast constructor: ItemKind at 616 is the furthest field
      // written, so length must be at least 620.
      byte[] e = OJH.I(length);
      this.buffer = new GIH(NJH.I(1715), e);
      this.metadata = new HHH(this.buffer, endian);

      this.Index = id;
      this.ItemKind = itemKind;
      this.SongId = songId; // 歌曲ID
      this.Title = title; // 音频文件名
      // The FilePath setter ignores a null or empty path, which leaves both Path and Location
      // unset.
      this.FilePath = path; // 音频文件路径
      // DateTime.Now has Kind Local, so WriteLocalTime stores it without shifting it by the UTC
      // offset.
      this.LastModified = System.DateTime.Now;
      this.AddedTime = System.DateTime.Now;
      this.Size = size; // 音频文件长度
      this.Duration = duration; // 音频文件的时长
      this.Bitrate = bitrate; // 歌曲比特率
      this.Unknown48 = unknown48;
      // Artwork and Year read and write the same two bytes at offset 40, so this also sets Year.
      this.Artwork = artwork;
      this.Visible = true;

      // If deriving the type from path throws, for example on a null or malformed path, s stays
      // empty and FileTypeName is written from an empty string.
      string s = string.Empty;
      try
      { // 音频文件取编码格式大写
        // The name is uppercased before the lookup because the stored type name is expected to be
        // uppercase.
        s = VKH.I(RPK.CB(path).ToUpper(), NJH.I(1814));
      }
      catch
      {
      }
      this.FileTypeName = s;
    }

    /// <summary>
    /// 添加播放歌曲数目
    /// </summary>
    public void AddPlayCount()
    {
      // This only sets the flag. PlayCount at offset 12 is not changed here.
      this.playCountAdded = true;
    }

    /// <summary>
    /// Writes the specified data to the buffer.
    /// </summary>
    /// <param name="position">The position in the current stream.</param>
    /// <param name="buffer">An array of bytes. </param>
    /// <param name="offset">The zero-based byte offset in buffer at which to
    /// begin.</param>
    /// <param name="count">The number of bytes to write. </param>
    /// <exception cref="System.ArgumentException">offset and count describe
    /// an invalid range in buffer.</exception>
    /// <exception cref="System.ArgumentNullException">buffer is null.
    /// </exception>
    public void Write(int position, byte[] buffer, int offset, int count)
    {
      // A MemoryStream over an existing array has a fixed size. Writing past its end throws
      // NotSupportedException, so Write can never lengthen the record. The bytes land directly in
      // FB, and ToArray then swaps in a copy of the same contents.
      using (MemoryStream e = new MemoryStream(this.buffer.FB))
      {
        e.Position = (long)position;
        e.Write(buffer, offset, count);
        this.buffer.FB = e.ToArray();
      }
    }

    /// <summary>
    /// Reads a sequence of bytes from the current stream and advances the
    /// position within the stream by the number of bytes read.
    /// </summary>
    /// <param name="position">The position in the current stream.</param>
    /// <param name="buffer">When this method returns, contains the specified
    /// byte array with the values between offset and (offset + count - 1)
    /// replaced by the characters read from the current stream.</param>
    /// <param name="offset">The byte offset in buffer at which to begin
    /// reading.</param>
    /// <param name="count">The maximum number of bytes to read.</param>
    public void Read(int position, byte[] buffer, int offset, int count)
    {
      using (MemoryStream e = new MemoryStream(this.buffer.FB))
      {
        e.Position = (long)position;
        // Read may stop short near the end of FB, and its count is discarded. Destination bytes
        // beyond what was available keep their previous contents. Example: with a 620-byte FB,
        // position 600 and count 40 fill only 20 bytes.
        e.Read(buffer, offset, count);
      }
    }

    /// <summary>
    /// Gets the value of the associated with type.
    /// </summary>
    /// <param name="name">The mhoh type.</param>
    /// <returns>The associated mhoh type.</returns>
    public string GetValue(DJH name)
    {
      // ToHohmKind throws NotSupportedException for any DJH value it has no case for.
      return this.metadata.en(ToHohmKind(name));
    }

    /// <summary>
    /// 获取元数据表头SID对应的数值
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool TryGetValue(DJH name, out string value)
    {
      // An unmapped name throws from ToHohmKind instead of returning false.
      return this.metadata.BB(ToHohmKind(name), out value);
    }

    /// <summary>
    /// Sets the value of the associated with type.
    /// </summary>
    /// <param name="name">The mhoh type.</param>
    /// <param name="value">The associated mhoh type.</param>
    public void SetValue(DJH name, string value)
    {
      this.metadata.CB(ToHohmKind(name), value);
    }

    /// <summary>
    /// 是否存在某个元数据表头SID
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool ContainsValue(DJH name)
    {
      return this.metadata.eo(ToHohmKind(name));
    }

    public IEnumerator GetEnumerator()
    {
      return this.metadata.GetEnumerator();
    }

    /// <summary>
    /// DJH枚举转换成具体HohmKind枚举
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private HohmKind ToHohmKind(DJH name)
    {
      // Every DJH value a caller passes needs a case here. Anything else reaches the default and
      // throws through GetValue, TryGetValue, SetValue and ContainsValue.
      switch (name)
      {
        case DJH.I:
          return HohmKind.MediaTitle;
        case DJH.Z:
          return HohmKind.Album;
        case DJH.AB:
          return HohmKind.Artist;
        case DJH.BB:
          return HohmKind.Genre;
        case DJH.CB:
          return HohmKind.Kind;
        case DJH.DB:
          return HohmKind.Comments;
        case DJH.EB:
          return HohmKind.Category;
        case DJH.FB:
          return HohmKind.Location;
        case DJH.GB:
          return HohmKind.Composer;
        case DJH.HB:
          return HohmKind.Path;
        case DJH.IB:
          return HohmKind.Grouping;
        case DJH.JB:
          return HohmKind.Description;
        case DJH.KB:
          return HohmKind.DownloadURL;
        case DJH.LB:
          return HohmKind.iTunesSummary;
        case DJH.MB:
          return HohmKind.iTunesPodcastKeywords;
        case DJH.NB:
          return HohmKind.Series;
        case DJH.OB:
          return HohmKind.Episode;
        case DJH.PB:
          return HohmKind.AlbumArtist;
        case DJH.QB:
          return HohmKind.ContentRating;
        case DJH.RB:
          return HohmKind.AssetInfo;
        case DJH.SB:
          return HohmKind.SortName;
        case DJH.TB:
          return HohmKind.SortAlbum;
        case DJH.UB:
          return HohmKind.SortArtist;
        case DJH.VB:
          return HohmKind.SortAlbumArtist;
        case DJH.WB:
          return HohmKind.Copyright;
        case DJH.XB:
          return HohmKind.VersionName;
        case DJH.YB:
          return HohmKind.PackageName;
        case DJH.ZB:
          return HohmKind.SortComposer;
        case DJH.AC:
          return HohmKind.SortSeries;
        case DJH.CC:
          return HohmKind.FeedURL;
        case DJH.EC:
          return HohmKind.Flavor;
        case DJH.FC:
          return HohmKind.CloudArtworkToken;
        case DJH.GC:
          return HohmKind.ReDownloadParams;
        case DJH.HC:
          return HohmKind.Acount;
        case DJH.IC:
          return HohmKind.AlbumFeedURL;
        case DJH.JC:
          return HohmKind.PodcastUnknown1;
        default:
          throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Gets the absolute define path, use the file path.
    /// </summary>
    /// <param name="path">Relative paths.</param>
    /// <returns>Absolute paths.</returns>
    public static string GetAbsolutePath(string relativePath)
    {
      string path;
      string root = NJH.I(2411);
      // Path.Combine returns relativePath alone when it is already rooted, and throws
      // ArgumentNullException when it is null.
      path = Path.Combine(root, relativePath);
      return path;
    }

    #region Properties

    /// <summary>
    /// 该字段必须和文件长度相同 (在字节交换之后)
    /// </summary>
    public int DataLength
    {
      get
      {
        // The offsets in this class are byte positions in FB. Values are read and written in the
        // track's endian order unless noted otherwise.
        return CHH.ef(this.buffer.FB, 0, this.endian);
      }

      private set
      {
        DHH.I(this.buffer.FB, 0, value, this.endian);
      }
    }

    /// <summary>
    /// Gets index number 曲目序号
    /// </summary>
    /// <returns>
    /// track index number.
    /// </returns>
    public int Index
    {
      get
      {
        return CHH.ef(this.buffer.FB, 4, this.endian);
      }

      private set
      {
        DHH.I(this.buffer.FB, 4, value, this.endian);
      }
    }

    /// <summary>
    /// Gets a value indicating whether 输出到手机播放
    /// </summary>
    /// <returns><c>true</c> if item can be written to iPod; otherwise,
    /// <c>false</c>.</returns>
    public bool Visible
    {
      get
      {
        // Any positive stored value reads as true, and zero or a negative value reads as false.
        // The setter only ever writes 1 or 0.
        return CHH.ef(this.buffer.FB, 8, this.endian) > 0;
      }

      private set
      {
        DHH.I(this.buffer.FB, 8, value ? 1 : 0, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 这首歌已经被播放的次数
    /// </summary>
    /// <returns>
    /// playback count.
    /// </returns>
    internal int PlayCount
    {
      get
      {
        return CHH.ef(this.buffer.FB, 12, this.endian);
      }

      private set
      {
        DHH.I(this.buffer.FB, 12, value, this.endian);
      }
    }

    /// <summary>
    /// Gets ID identifier
    /// </summary>
    /// <returns>Type identifier.</returns>
    public string TypeIdentifier
    {
      get
      {
        // 没有必要任何字节交换
        return Encoding.ASCII.GetString(this.buffer.FB, 16, 4);
      }
    }

    /// <summary>
    ///  获取扫描文件的时间
    /// </summary>
    /// <returns>
    /// Last modification for MP3 files.
    /// </returns>
    public DateTime LastModified
    {
      get
      {
        // LastModified, LastPlayedTime, AddedTime and PodcastReleaseTime use local-time
        // conversion, while LastAccessTime and ModificationTime use UTC. Swapping the helper
        // shifts the stored value by the machine's UTC offset.
        return ItemHelper.ReadLocalTime(this.buffer.FB, 20, this.endian);
      }

      set
      {
        ItemHelper.WriteLocalTime(this.buffer.FB, 20, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets the size.
    /// 返回音频文件的大小（单位：字节）
    /// </summary>
    /// <returns>the size for audio file (in bytes)</returns>
    public long Size
    {
      get
      {
        // The size is stored in 32 bits. The getter reads through uint, so sizes up to
        // 4,294,967,295 round-trip. For example, 3,000,000,000 is written as the int
        // -1,294,967,296 and reads back as 3,000,000,000. Larger sizes keep only their low 32
        // bits.
        return (uint)CHH.ef(this.buffer.FB, 24, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 24, (int)value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets the total runtime (in milliseconds)
    /// 返回音频文件总的运行时间（以毫秒为单位）
    /// </summary>
    /// <returns>the duration (in milliseconds).</returns>
    public int Duration
    {
      get
      {
        return CHH.ef(this.buffer.FB, 28, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 28, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 专辑里面的歌曲的个数
    /// </summary>
    /// <returns>
    /// track number.
    /// </returns>
    public int TrackNumber
    {
      get
      {
        return CHH.ef(this.buffer.FB, 32, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 32, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 专辑歌曲的总个数
    /// </summary>
    /// <returns>
    /// The number of tracks on album.
    /// </returns>
    public int TrackCount
    {
      get
      {
        return CHH.ef(this.buffer.FB, 36, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 36, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 该歌曲的年发行时间戳
    /// </summary>
    /// <returns>
    /// The item year.
    /// </returns>
    internal short Year
    {
      get
      {
        // Year shares offset 40 with Artwork, so writing either property changes the other.
        return CHH.ee(this.buffer.FB, 40, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 40, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 专辑用内部封面图片文件
    /// </summary>
    /// <returns></returns>
    public short Artwork
    {
      get
      {
        return CHH.ee(this.buffer.FB, 40, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 40, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 该歌曲的比特率
    /// </summary>
    /// <returns>
    /// The bitrate.
    /// </returns>
    public short Bitrate
    {
      get
      {
        return CHH.ee(this.buffer.FB, 44, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 44, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 音频文件的采样率
    /// </summary>
    /// <returns></returns>
    internal short SampleRate
    {
      get
      {
        return CHH.ee(this.buffer.FB, 46, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 46, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    /// <returns></returns>
    public int Unknown48
    {
      get
      {
        return CHH.ef(this.buffer.FB, 48, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 48, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    public int Unknown52
    {
      get
      {
        return CHH.ef(this.buffer.FB, 52, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 52, value, this.endian);
      }
    }

    /// <summary>
    /// 音乐文件的质量（0-100）
    /// </summary>
    internal int Quality
    {
      get
      {
        return CHH.ef(this.buffer.FB, 56, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 56, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    internal int Unknown60
    {
      get
      {
        return CHH.ef(this.buffer.FB, 60, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 60, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    public int Unknown64
    {
      get
      {
        return CHH.ef(this.buffer.FB, 64, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 64, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    internal short Unknown68
    {
      get
      {
        return CHH.ee(this.buffer.FB, 68, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 68, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether 是否被压缩？
    /// </summary>
    /// <returns>
    /// <c>true</c> if item is compilation; otherwise, <c>false</c>.
    /// </returns>
    public bool Compilation
    {
      get
      {
        // The value is read as unsigned 16 bits, so any nonzero value is true. The setter writes
        // only 1 or 0.
        return CHH.ei(this.buffer.FB, 70, this.endian) > 0;
      }

      set
      {
        DHH.I(this.buffer.FB, 70, (ushort)(value ? 1 : 0), this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    internal int Unknown72
    {
      get
      {
        return CHH.ef(this.buffer.FB, 72, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 72, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    internal int Unknown76
    {
      get
      {
        return CHH.ef(this.buffer.FB, 76, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 76, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    internal int Unknown80
    {
      get
      {
        return CHH.ef(this.buffer.FB, 80, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 80, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 歌曲的码率，该值是实际种子（这随机化播放列表变化）
    /// </summary>
    public int Seed
    {
      get
      {
        return CHH.ef(this.buffer.FB, 84, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 84, value, this.endian);
      }
    }

    /// <summary>
    /// 获取 或 设置 时间戳，当该歌曲上一次播放时间
    /// End time. 最后一次播放的时间戳（1970年的squence记录）
    /// </summary>
    public DateTime LastPlayedTime
    {
      get
      {
        return ItemHelper.ReadLocalTime(this.buffer.FB, 88, this.endian);
      }

      set
      {
        ItemHelper.WriteLocalTime(this.buffer.FB, 88, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    public short Unknown92
    {
      get
      {
        return CHH.ee(this.buffer.FB, 92, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 92, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets DISC序列号
    /// </summary>
    public short DiscNumber
    {
      get
      {
        return CHH.ee(this.buffer.FB, 94, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 94, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    public byte Unknown96
    {
      get
      {
        // A single byte needs no byte-order handling.
        return this.buffer.FB[96];
      }

      set
      {
        this.buffer.FB[96] = value;
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    internal byte Unknown97
    {
      get
      {
        return this.buffer.FB[97];
      }

      set
      {
        this.buffer.FB[97] = value;
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    internal short Unknown98
    {
      get
      {
        return CHH.ee(this.buffer.FB, 98, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 98, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    internal int Unknown100
    {
      get
      {
        return CHH.ef(this.buffer.FB, 100, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 100, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 回放次数？？
    /// </summary>
    internal int PlaybackCount2
    {
      get
      {
        return CHH.ef(this.buffer.FB, 104, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 104, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 歌曲添加到该库的时间
    /// </summary>
    /// <returns>
    /// Added time.
    /// </returns>
    public DateTime AddedTime
    {
      get
      {
        return ItemHelper.ReadLocalTime(this.buffer.FB, 108, this.endian);
      }

      set
      {
        ItemHelper.WriteLocalTime(this.buffer.FB, 108, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 歌曲发行时间
    /// </summary>
    /// <returns>
    /// Release time. 从1970年开始的时间戳
    /// </returns>
    internal int ReleaseTimestamp
    {
      get
      {
        return CHH.ef(this.buffer.FB, 112, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 112, value, this.endian);
      }
    }

    /// <summary>
    /// Gets 获取字符串形式的歌曲ID
    /// </summary>
    /// <returns>
    /// Track song ID as string.
    /// </returns>
    public string SongIdString
    {
      get
      {
        return this.SongId.ToString(NJH.I(1830));
      }
    }

    /// <summary>
    /// Gets or sets the track's ID #
    /// </summary>
    /// <returns>
    /// Track song ID.
    /// </returns>
    public ulong SongId
    {
      get
      {
        return CHH.ek(this.buffer.FB, 116, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 116, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 播客的序列号
    /// </summary>
    public ulong PodcastId
    {
      get
      {
        // The 8-byte field at 300 is used only when FB has more than 308 bytes (length - 156 >
        // 152). With exactly 308 bytes the getter returns 0 and the setter writes nothing, without
        // raising an error.
        long n = this.buffer.FB.LongLength - 156;
        if (n > 152)
        {
          // Offset 300 falls inside GroupingKey's 192-byte range (276 to 467), so the two
          // properties share bytes.
          return CHH.ek(this.buffer.FB, 300, this.endian);
        }
        return 0;
      }

      set
      {
        long n = this.buffer.FB.LongLength - 156;
        if (n >152)
        {
          DHH.I(this.buffer.FB, 300, value, this.endian);
        }
      }
    }

    /// <summary>
    /// Gets or sets 文件类型名，没有标记，必须大写
    /// </summary>
    public string FileTypeName
    {
      get
      {
        // JJH.I packs the type name into the single 32-bit field at 128 and JJH.fm unpacks it. It
        // is not stored as a tagged metadata string.
        int n = CHH.ef(this.buffer.FB, 128, this.endian);
        string s = Encoding.ASCII.GetString(JJH.fm(n));
        return s;
      }

      private set
      {
        // Encoding.ASCII turns characters outside 0 to 127 into '?' before packing.
        byte[] buf = Encoding.ASCII.GetBytes(value);
        int n = JJH.I(buf, 0);

        DHH.I(this.buffer.FB, 128, n, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    internal int Unknown132
    {
      get
      {
        return CHH.ef(this.buffer.FB, 132, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 132, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    internal int Unknown136
    {
      get
      {
        return CHH.ef(this.buffer.FB, 136, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 136, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    internal int Unknown140
    {
      get
      {
        return CHH.ef(this.buffer.FB, 140, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 140, value, this.endian);
      }
    }

    /// <summary>
    /// 获取或设置 歌曲的最后访问时间
    /// Last visit（访问） time
    /// </summary>
    public DateTime LastAccessTime
    {
      get
      {
        // This field is converted as UTC, unlike the local-time fields.
        return ItemHelper.ReadUtcTime(this.buffer.FB, 144, this.endian);
      }

      set
      {
        ItemHelper.WriteUtcTime(this.buffer.FB, 144, value, this.endian);
      }
    }

    /// <summary>
    /// 获取或设置 歌曲最后修改时间
    /// Modification（修改） time
    /// </summary>
    public DateTime ModificationTime
    {
      get
      {
        return ItemHelper.ReadUtcTime(this.buffer.FB, 148, this.endian);
      }

      set
      {
        ItemHelper.WriteUtcTime(this.buffer.FB, 148, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 文件名对应的编码，用来对应从PC文件的UTF-8转换对应编码的方式，在MHBD中注册
    /// </summary>
    public ushort FileNameEncoding
    {
      get
      {
        return CHH.ei(this.buffer.FB, 152, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 152, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 文件名
    /// </summary>
    /// <returns>
    /// File name.
    /// </returns>
    public string FileName
    {
      get
      {
        // The 50 bytes from 154 run up to Unknown204 at 204. WriteString rejects a value whose
        // encoded form is not exactly 50 bytes.
        return this.ReadString(154, 50);
      }

      set
      {
        this.WriteString(154, 50, value);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    public int Unknown204
    {
      get
      {
        return CHH.ef(this.buffer.FB, 204, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 204, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets the artist ID.
    /// </summary>
    /// <returns>
    /// Type identifier.
    /// </returns>
    public int ArtistId
    {
      get
      {
        return CHH.ef(this.buffer.FB, 208, this.endian);
      }

      set
      {
        // The id is written before the library checks. It stays stored even when a check below
        // throws, and in that case the names are left unchanged.
        DHH.I(this.buffer.FB, 208, value, this.endian);
        if (this.library == null)
        {
          throw new InvalidOperationException(NJH.I(2444));
        }
        ArtistItem header = this.library.I.fe(value);
        if (header == null)
        {
          throw new InvalidOperationException(NJH.I(2505));
        }
        // Album, Artist and AlbumArtist are copied from the artist record, with Artist taking
        // AlbumArtist2 rather than AlbumArtist. Setting AlbumId afterwards replaces Artist again.
        this.Album = header.AlbumName;
        this.Artist = header.AlbumArtist2;
        this.AlbumArtist = header.AlbumArtist;
      }
    }

    /// <summary>
    /// Gets or sets the album ID.
    /// </summary>
    /// <returns>
    /// Type identifier.
    /// </returns>
    public string AlbumKey
    {
      get
      {
        // The 44 bytes from 212 end where Unknown256 starts at 256.
        return this.ReadString(212, 44);
      }

      set
      {
        this.WriteString(212, 44, value);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    public int Unknown256
    {
      get
      {
        return CHH.ef(this.buffer.FB, 256, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 256, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets the genre ID.
    /// </summary>
    /// <returns>
    /// Type identifier.
    /// </returns>
    public int GenreId
    {
      get
      {
        return CHH.ef(this.buffer.FB, 260, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 260, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    internal int Unknown264
    {
      get
      {
        return CHH.ef(this.buffer.FB, 264, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 264, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets the composer ID.
    /// </summary>
    /// <returns>
    /// Type identifier.
    /// </returns>
    public int ComposerId
    {
      get
      {
        return CHH.ef(this.buffer.FB, 268, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 268, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets the podcast release time.
    /// </summary>
    public DateTime PodcastReleaseTime
    {
      get
      {
        return ItemHelper.ReadLocalTime(this.buffer.FB, 272, this.endian);
      }

      set
      {
        ItemHelper.WriteLocalTime(this.buffer.FB, 272, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets the grouping.
    /// </summary>
    /// <returns>
    /// Type identifier.
    /// </returns>
    public string GroupingKey
    {
      get
      {
        // The 192 bytes from 276 end where AlbumId starts at 468.
        return this.ReadString(276, 192);
      }

      set
      {
        this.WriteString(276, 192, value);
      }
    }

    /// <summary>
    /// Gets or sets 意义不明
    /// </summary>
    public int AlbumId
    {
      get
      {
        return CHH.ef(this.buffer.FB, 468, this.endian);
      }

      set
      {
        // This follows the same order as ArtistId: the id is stored first, then looked up. If the
        // library is missing or has no album with that id, it throws with the new id already kept.
        DHH.I(this.buffer.FB, 468, value, this.endian);
        if (this.library == null)
        {
          throw new InvalidOperationException(NJH.I(2444));
        }
        AlbumItem header = this.library.I.fd(value);
        if (header == null)
        {
          throw new InvalidOperationException(NJH.I(2505));
        }
        // Only Artist is updated, from the album's ArtistName. Whichever of ArtistId and AlbumId
        // is set last decides Artist.
        this.Artist = header.ArtistName;
      }
    }

    /// <summary>
    /// Gets or sets 意义不明，这是专辑的编码名
    /// </summary>
    /// <returns>
    /// Type identifier.
    /// </returns>
    public string AlbumCode
    {
      get
      {
        // The 144 bytes from 472 end where ItemKind starts at 616.
        return this.ReadString(472, 144);
      }

      set
      {
        this.WriteString(472, 144, value);
      }
    }

    /// <summary>
    /// Gets or sets the iTunes Store item kind.
    /// </summary>
    /// <returns>
    /// Item kind.
    /// </returns>
    public int ItemKind
    {
      get
      {
        return CHH.ef(this.buffer.FB, 616, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 616, value, this.endian);
      }
    }

    /// <summary>
    /// Gets or sets 播客的访问Feed播客列表
    /// </summary>
    /// <returns>
    /// Type identifier.
    /// </returns>
    public string TrailingData
    {
      get
      {
        // The range runs from 620 to HeaderLength. A header of exactly 620 bytes gives a
        // zero-length range, and a shorter header gives a negative count.
        return this.ReadString(620, ((int)AKH.I(this.buffer.FB)) - 620);
      }

      set
      {
        this.WriteString(620, ((int)AKH.I(this.buffer.FB)) - 620, value);
      }
    }

    /// <summary>
    /// Gets the actual header length.
    /// </summary>
    /// <returns>
    /// Header length (ex. 160).
    /// </returns>
    public int HeaderLength
    {
      get
      {
        return (int)AKH.I(this.buffer.FB);
      }
    }

    /// <summary>
    /// Reads a string from buffer.
    /// </summary>
    /// <param name="index">The index into the buffer.</param>
    /// <param name="byteCount">The number of characters.</param>
    /// <returns>String data.</returns>
    private string ReadString(int index, int byteCount)
    {
      return JJH.I(this.buffer.FB, index, byteCount);
    }

    /// <summary>
    /// Writes a string into buffer.
    /// </summary>
    /// <param name="index">The index into the buffer.</param>
    /// <param name="byteCount">The number of characters.</param>
    /// <param name="value">The value to store.</param>
    private void WriteString(int index, int byteCount, string value)
    {
      // The size of the encoded value, as reported by AKH.I, must equal byteCount exactly.
      // Otherwise InvalidOperationException is thrown before anything is copied, so the buffer
      // stays untouched.
      byte[] buf = JJH.Z(value);

      if ((int)AKH.I(buf) != byteCount)
      {
        throw new InvalidOperationException();
      }

      Array.Copy(buf, 0, this.buffer.FB, index, byteCount);
    }

    /// <summary>
    /// Turns the character into a hexadecimal value.
    /// </summary>
    /// <param name="upper">The character.</param>
    /// <param name="lower">The other character.</param>
    /// <returns>A hexadecimal value.</returns>
    private byte ToHexByte(char upper, char lower)
    {
      // Example: ('3', 'F') gives 3 * 16 | 15 = 63.
      return (byte)((TrackItem.ToHexDigit(upper) * 16) | TrackItem.ToHexDigit(lower));
    }

    /// <summary>
    /// Turns a character to HC.
    /// </summary>
    /// <param name="ch">Character.</param>
    /// <returns>hc value.</returns>
    private static byte ToHexDigit(char ch)
    {
      // Input is expected to be '0' to '9' or 'A' to 'F'. A lowercase letter does not map into 10
      // to 15: 'f' gives 102 + 10 - 65 = 47.
      if (ch <= '9')
      {
        return (byte)(ch - '0');
      }
      return (byte)((ch + 10) - 'A');
    }

    /// <summary>
    /// Gets or sets MediaTitle。标题
    /// </summary>
    /// <returns>
    /// String data.1
    /// </returns>
    public string Title
    {
      get
      {
        return this.metadata.en(this.ToHohmKind(DJH.I));
      }

      set
      {
        this.metadata.CB(this.ToHohmKind(DJH.I), value);
      }
    }

    /// <summary>
    /// Gets or sets 专辑名
    /// </summary>
    /// <returns>
    /// String data.3
    /// </returns>
    public string Album
    {
      get
      {
        return this.metadata.en(this.ToHohmKind(DJH.Z));
      }

      set
      {
        this.metadata.CB(this.ToHohmKind(DJH.Z), value);
      }
    }

    /// <summary>
    /// Gets or sets the artist. 歌手名
    /// </summary>
    /// <returns>
    /// String data.2
    /// </returns>
    public string Artist
    {
      get
      {
        return this.metadata.en(this.ToHohmKind(DJH.AB));
      }

      set
      {
        this.metadata.CB(this.ToHohmKind(DJH.AB), value);
      }
    }

    /// <summary>
    /// Gets or sets 专辑作者（通常是合集名字,by ...）
    /// </summary>
    /// <returns>
    /// String data.5
    /// </returns>
    public string AlbumArtist
    {
      get
      {
        return this.metadata.en(this.ToHohmKind(DJH.PB));
      }

      private set
      {
        this.metadata.CB(this.ToHohmKind(DJH.PB), value);
      }
    }

    /// <summary>
    /// Gets or sets 流派，通常满足国际标准《》
    /// </summary>
    /// <returns>
    /// String data.
    /// </returns>
    public string Genre
    {
      get
      {
        return this.metadata.en(this.ToHohmKind(DJH.BB));
      }

      set
      {
        this.metadata.CB(this.ToHohmKind(DJH.BB), value);
      }
    }

    /// <summary>
    /// Gets or sets the path of iTunes XML file which relative according to iTunes database
    /// 歌曲名（用于XML文档）
    /// </summary>
    /// <returns>
    /// String data.
    /// </returns>
    public string FilePath
    {
      get
      {
        return this.metadata.en(this.ToHohmKind(DJH.HB));
      }

      set
      {
        // 播客的路径的赋值是特殊的赋值操作
        if (!string.IsNullOrEmpty(value))
        {
          // Path gets the value as given and Location gets its absolute form from GetAbsolutePath.
          // A null or empty value is ignored, so this setter cannot clear either field.
          this.metadata.CB(this.ToHohmKind(DJH.HB), value);
          this.metadata.CB(this.ToHohmKind(DJH.FB), TrackItem.GetAbsolutePath(value));
        }
      }
    }

    /// <summary>
    /// Gets or sets 作曲家
    /// </summary>
    /// <returns>
    /// String data.
    /// </returns>
    public string Composer
    {
      get
      {
        return this.metadata.en(this.ToHohmKind(DJH.GB));
      }

      set
      {
        this.metadata.CB(this.ToHohmKind(DJH.GB), value);
      }
    }

    /// <summary>
    /// Gets or sets Podcast series (播客的剧集，如专属节目)
    /// </summary>
    /// <returns>
    /// String data.
    /// </returns>
    public string Series
    {
      get
      {
        return this.metadata.en(this.ToHohmKind(DJH.NB));
      }

      set
      {
        this.metadata.CB(this.ToHohmKind(DJH.NB), value);
      }
    }

    /// <summary>
    /// Gets or sets the track's grouping. （歌曲分类）
    /// </summary>
    public string Grouping
    {
      get
      {
        return this.metadata.en(this.ToHohmKind(DJH.IB));
      }

      set
      {
        this.metadata.CB(this.ToHohmKind(DJH.IB), value);
      }
    }

    /// <summary>
    /// Gets or sets Podcast episode ID. （每集播客的名字）
    /// </summary>
    /// <returns>
    /// String data.
    /// </returns>
    public string Episode
    {
      get
      {
        return this.metadata.en(this.ToHohmKind(DJH.OB));
      }

      set
      {
        this.metadata.CB(this.ToHohmKind(DJH.OB), value);
      }
    }

    /// <summary>
    /// Gets 获取节点对象
    /// </summary>
    /// <returns>节点对象.</returns>
    public BIH Node
    {
      get
      {
        return this.buffer;
      }
    }

    /// <summary>
    /// Gets 获取元数据表头
    /// </summary>
    /// <returns>metadata</returns>
    public HHH Metadata
    {
      get
      {
        return this.metadata;
      }
    }

    #endregion //// Properties

    #region Accessor

    /// <summary>
    /// Gets 获取歌曲封面文件在iPod上的绝对路径
    /// Absolute filename.
    /// </summary>
    /// <returns>file path, based on iPod filesystem and is absolute.</returns>
    public string ArtworkFilePath
    {
      get
      {
        // This requires library to be set, since a null library throws NullReferenceException
        // here. An empty cp yields an empty path, which HasArtwork and Artworks treat as no file.
        string path = this.library.cp;
        if (string.IsNullOrEmpty(path))
        {
          return string.Empty;
        }

        if (string.IsNullOrEmpty(this.SongIdString))
        {
          return string.Empty;
        }

        StringBuilder sb = new StringBuilder();
        // The base folder is the directory holding the file named by library.ch.
        FileInfo info = new FileInfo(this.library.ch);
        sb.Append(info.Directory);
        // Separators are always '/', whatever the platform's directory separator is.
        sb.Append('/');
        sb.Append(NJH.I(2568));
        sb.Append('/');
        sb.Append(NJH.I(2595));
        sb.Append('/');

        // BitConverter uses the machine's byte order, normally little-endian on .NET Framework,
        // and the array is reversed when endian is BHH.I.
        byte[] buf = BitConverter.GetBytes(this.SongId);
        if (this.endian == BHH.I)
        {
          Array.Reverse(buf);
        }

        sb.Append(path);
        sb.Append('/');
        // The three folder levels come from the low nibble of buf[7], then its high nibble, then
        // the low nibble of buf[6]. Example: little-endian SongId 0x123456789ABCDEF0 without
        // reversal gives buf[7] = 0x12 and buf[6] = 0x34, so the values 2, 1 and 4. After
        // reversal, buf[7] = 0xF0 and buf[6] = 0xDE give 0, 15 and 14.
        sb.Append(string.Format(NJH.I(2606), buf[7] & 15));
        sb.Append('/');
        sb.Append(string.Format(NJH.I(2606), (buf[7] >> 4) & 15));
        sb.Append('/');
        sb.Append(string.Format(NJH.I(2606), buf[6] & 15));
        sb.Append(string.Concat(new object[] { '/', path, NJH.I(2619), this.SongIdString }));
        sb.Append(NJH.I(2622));
        return sb.ToString();
      }
    }

    /// <summary>
    /// Gets a value indicating whether item has artwork.
    /// </summary>
    /// <returns>
    /// <c>true</c> if item has artwork; otherwise, <c>false</c>.
    /// </returns>
    public bool HasArtwork
    {
      get
      {
        // File.Exists returns false for an empty path or when the check itself fails, so no
        // exception escapes here.
        return System.IO.File.Exists(this.ArtworkFilePath);
      }
    }

    /// <summary>
    /// Gets all artworks in *.ithmb.
    /// </summary>
    /// <returns>
    /// The artworks.
    /// </returns>
    public List<byte[]> Artworks
    {
      get
      {
        List<byte[]> artworks = new List<byte[]>();

        try
        {
          // Any exception while reading is traced and the items collected so far are returned. A
          // damaged file therefore yields a partial list rather than an error.
          string path = this.ArtworkFilePath;
          if (!File.Exists(path))
          {
            return artworks;
          }

          using (FileStream ms = File.OpenRead(path))
          {
            // The file is read in BHH.Z byte order, whatever this track's endian is.
            using (CHH reader = new CHH(ms, BHH.Z))
            {
              long total = ms.Length;
              while (total > 0)
              {
                // Each record starts with its total length and then its type. The seeks below
                // assume these two took 8 bytes.
                int headerLength = reader.ReadInt32();

                string headerType = JJH.I((BinaryReader)reader);

                // 波形图
                if (TJH.I(headerType, NJH.I(2633)))
                {
                  int dataLength = reader.ReadInt32();
                  // Seeking dataLength - 12 skips past the length, type and dataLength already
                  // read to reach the payload. Example: headerLength 100 and dataLength 40 skip 28
                  // bytes to offset 40, then read the remaining 60 bytes, ending at the record's
                  // end.
                  reader.BaseStream.Seek(dataLength - 12, SeekOrigin.Current);
                  byte[] data = OJH.I(headerLength - dataLength);
                  int n = reader.Read(data, 0, (int)AKH.I(data));
                  artworks.Add(data);
                }
                else
                {
                  // This skips the rest of an unmatched record; its first 8 bytes were already
                  // consumed.
                  reader.BaseStream.Seek(headerLength - 8, SeekOrigin.Current);
                }

                // total counts down by whole record lengths, so the loop ends once the file's byte
                // count is used up.
                total -= headerLength;
              }
            }
          }
        }
        catch (Exception e)
        {
          Trace.WriteLine(string.Format(NJH.I(2642), e));
        }

        return artworks;
      }
    }

    #endregion //// Accessor

    /// <summary>
    /// Determine whether the specified object is equal to track.
    /// </summary>
    /// <param name="obj">Target to compare.</param>
    /// <returns>True if those is same.</returns>
    public override bool Equals(object obj)
    {
      TrackItem track = obj as TrackItem;
      if (track != null)
      {
        // Equality is by Index alone, matching GetHashCode. Two tracks with the same Index are
        // equal even if all their other fields differ.
        return track.GetHashCode() == this.GetHashCode() ? true : false;
      }

      return false;
    }

    /// <summary>
    /// Get hash code, a part of Equals implementation.
    /// </summary>
    /// <returns>Another hash code value.</returns>
    public override int GetHashCode()
    {
      return this.Index.GetHashCode();
    }
  }
}
