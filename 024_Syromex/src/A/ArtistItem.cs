namespace A
{
  #region Using Directives
  using System;
  using Syromex.iTunes;

  #endregion

  /// <summary>
  /// Represents a artist, artist node header.
  /// </summary>
  public class ArtistItem : EHH
  {
    /// <summary>
    /// Data buffer.
    /// </summary>
    private GIH buffer;

    /// <summary>
    /// Type endian.
    /// </summary>
    private BHH endian;

    /// <summary>
    /// Sub headers.
    /// </summary>
    private HHH metadata;

    /// <summary>
    /// Initializes a new instance of the ArtistItem class.
    /// </summary>
    internal ArtistItem(BIH node, BHH endian, int index)
    {
      // endian is set before the metadata and the field accessors, which all read it.
      this.endian = endian;
      this.buffer = VIH.I(node, NJH.I(1724));
      this.metadata = new HHH(this.buffer, endian);
    }

    /// <summary>
    /// Initializes a new instance of the ArtistItem class.
    /// </summary>
    internal ArtistItem(int id, ulong persistentId, ulong firstAlbumId, string albumName, BHH endian, string albumArtist, string albumArtist2,
      string feedUrl, int length)
    {
      this.endian = endian;
      // length must reach Unknown29 at offset 29, so the buffer needs at least 30 bytes. The
      // constructor itself writes only up to offset 27, the end of FirstAlbumId.
      byte[] buf = OJH.I(length);
      this.buffer = new GIH(NJH.I(1724), buf);
      this.metadata = new HHH(this.buffer, endian);

      // These setters write into the buffer and metadata, so they must come after both are
      // created.
      this.Id = id;
      this.AlbumName = albumName;
      this.PersistentId = persistentId;
      this.FirstAlbumId = firstAlbumId;
      this.AlbumArtist = albumArtist;
      this.AlbumArtist2 = albumArtist2;
      this.FeedUrl = feedUrl;
    }

    #region Properties

    /// <summary>
    /// Gets the six bytes since 0x0c.
    /// </summary>
    /// <returns>Marker flags.</returns>
    public int Marker
    {
      get
      {
        return CHH.ef(this.buffer.FB, 0, this.endian);
      }

      private set
      {
        DHH.I(this.buffer.FB, 0, value, this.endian);
      }
    }

    /// <summary>
    /// Gets the PID for this artist 为前4个孤立个字节的id
    /// </summary>
    /// <returns>Index.</returns>
    public int Id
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
    /// Gets get PID as string.
    /// pid转储成string
    /// </summary>
    /// <returns>Index in string.</returns>
    public string PersistentIdString
    {
      get
      {
        ulong number = this.PersistentId;
        return number.ToString(NJH.I(1830));
      }
    }

    /// <summary>
    /// Gets the ID.
    /// </summary>
    /// <returns>ID.</returns>
    public ulong PersistentId
    {
      get
      {
        return CHH.ek(this.buffer.FB, 8, this.endian);
      }

      private set
      {
        DHH.I(this.buffer.FB, 8, value, this.endian);
      }
    }

    /// <summary>
    /// Gets 获取该节点通道类型 02: track 03: album 06?: zero reference
    /// </summary>
    /// <returns>Type.</returns>
    public GJH NodeType
    {
      get
      {
        // Bytes 2, 3 and 6 map to named values. Every other byte, including 0, reads as GJH.BB.
        switch (this.buffer.FB[16])
        {
          case 0x02:
            return GJH.I;
          case 0x03:
            return GJH.Z;
          case 0x06:
            return GJH.AB;
          default:
            return GJH.BB;
        }
      }

      set
      {
        // The enum's numeric value is written as-is, not through the mapping above. A value reads
        // back as the same member only when its numeric value is the byte the getter maps to that
        // member.
        this.buffer.FB[16] = (byte)value;
      }
    }

    /// <summary>
    /// Gets unknown byte, 这个字节往往会跟随其他字节作为一个整体，一起移动
    /// </summary>
    /// <returns>Unknown byte.</returns>
    public byte Unknown17
    {
      get
      {
        return this.buffer.FB[17];
      }

      set
      {
        this.buffer.FB[17] = value;
      }
    }

    /// <summary>
    /// Gets unknown byte, 这个字节在容许的范围内可以是0 ... 11 (0x0b); 过了百搭值，
    /// 列表里面紧接的字节通常是 0x00，所以是合法的。
    /// </summary>
    /// <returns>Unknown 2 bytes.</returns>
    public short Unknown18
    {
      get
      {
        // This 16-bit value occupies offsets 18 to 19, between Unknown17 and FirstAlbumId.
        return CHH.ee(this.buffer.FB, 18, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 18, value, this.endian);
      }
    }

    /// <summary>
    /// Gets PID of the first album by this artist
    /// </summary>
    /// <returns>ID.</returns>
    public ulong FirstAlbumId
    {
      get
      {
        // These 8 bytes occupy offsets 20 to 27 and end just before Unknown28.
        return CHH.ek(this.buffer.FB, 20, this.endian);
      }

      set
      {
        DHH.I(this.buffer.FB, 20, value, this.endian);
      }
    }

    /// <summary>
    /// Gets 给出的索引到字符串列表中，当 mhii分项类型是 1507329（也就是 06），参考 ArtistList项的 索引是从那个字符串列表而来的。在这种情况下，此字节的内容是 僵尸。
    /// </summary>
    /// <returns>Unknown.</returns>
    public byte Unknown28
    {
      get
      {
        return this.buffer.FB[28];
      }

      set
      {
        this.buffer.FB[28] = value;
      }
    }

    /// <summary>
    /// Gets unknown, 总是与 0x36结尾
    /// </summary>
    /// <returns>Unknown.</returns>
    public byte Unknown29
    {
      get
      {
        return this.buffer.FB[29];
      }

      set
      {
        this.buffer.FB[29] = value;
      }
    }

    /// <summary>
    /// Gets or sets 专辑名称（第一个播放的归属专辑名字）
    /// Sort key?
    /// </summary>
    /// <returns>
    /// String data.
    /// </returns>
    public string AlbumName
    {
      get
      {
        return this.metadata.en(HohmKind.AlbumName);
      }

      set
      {
        this.metadata.CB(HohmKind.AlbumName, value);
      }
    }

    /// <summary>
    /// Gets or sets 更多播客创作者参考
    /// </summary>
    /// <returns>
    /// String data.
    /// </returns>
    public string AlbumArtist
    {
      get
      {
        // TrackItem copies this into its AlbumArtist when a track's ArtistId is set.
        return this.metadata.en(HohmKind.AlbumNodeArtist);
      }

      set
      {
        this.metadata.CB(HohmKind.AlbumNodeArtist, value);
      }
    }

    /// <summary>
    /// Gets or sets 更多播客创作者参考
    /// </summary>
    /// <returns>
    /// String data.
    /// </returns>
    public string AlbumArtist2
    {
      get
      {
        // TrackItem copies this into its Artist when a track's ArtistId is set. It is a separate
        // metadata kind from AlbumArtist.
        return this.metadata.en(HohmKind.AlbumNodeArtist2);
      }

      set
      {
        this.metadata.CB(HohmKind.AlbumNodeArtist2, value);
      }
    }

    /// <summary>
    /// Gets or sets 专辑中播放歌曲的要点在另外的 32 个字节车道集
    /// </summary>
    /// <returns>
    /// String data.
    /// </returns>
    public string FeedUrl
    {
      get
      {
        return this.metadata.en(HohmKind.AlbumFeedURL);
      }

      set
      {
        this.metadata.CB(HohmKind.AlbumFeedURL, value);
      }
    }

    /// <summary>
    /// Gets 获取节点对象
    /// </summary>
    /// <returns>Node object.</returns>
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
  }
}
