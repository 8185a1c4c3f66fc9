namespace A
{
  using System;
  using Syromex.iTunes;
  #region Using Directives

  #endregion
  /// <summary>
  /// Represents a album, album node header.
  /// </summary>
  public class AlbumItem : EHH
  {
    /// <summary>
    /// Data buffer.
    /// </summary>
    private GIH buffer;

    /// <summary>
    /// Child subnode.
    /// </summary>
    private HHH metadata;

    /// <summary>
    /// Type endian.
    /// </summary>
    private BHH endian;

    /// <summary>
    /// Initializes a new instance of the AlbumItem class.
    /// </summary>
    public AlbumItem(BIH node, BHH endian, int index)
    {
      // endian is assigned first because the metadata and every field accessor below use it.
      this.endian = endian;
      this.buffer = VIH.I(node, NJH.I(1733));
      this.metadata = new HHH(this.buffer, endian);
    }

    /// <summary>
    /// Initializes a new instance of the AlbumItem class.
    /// </summary>
    internal AlbumItem(int albumId, ulong persistentId, string artistName, BHH endian, int length)
    {
      this.endian = endian;
      // length must reach Kind at offset 16, so the buffer needs at least 17 bytes.
      byte[] buf = OJH.I(length);
      this.buffer = new GIH(NJH.I(1733), buf);
      this.metadata = new HHH(this.buffer, endian);

      // These setters write into the buffer, so they must follow its creation.
      this.AlbumId = albumId; // 专辑ID
      this.PersistentId = persistentId; // 专辑PID
      this.ArtistName = artistName; // 专辑作者
      // Kind at offset 16 directly follows the 8-byte PersistentId, which occupies offsets 8 to
      // 15.
      this.Kind = (byte)0x02;
    }

    #region Properties

    /// <summary>
    /// Gets a unknown value during 13~14, actual int value is 7, 音源类型定义为07？ 系统保留为专辑类型？
    /// It may be item type identifier of this album.
    /// </summary>
    /// <returns>Two bytes value.</returns>
    public int ItemType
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
    /// Gets the 16 ~ 23 higher bytes, 这是第一首歌的 PID, 这个结构表示相同专辑中的第一个轨迹的位置
    /// What's this ? the PID of first track in current group?
    /// </summary>
    /// <returns>
    /// Type identifier.
    /// </returns>
    public int AlbumId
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
    /// Gets PID of first track in current group
    /// </summary>
    /// <returns>Index.</returns>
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
    /// Gets the PID of first track in current group in as string
    /// （现在pid已经比long长了，用字符串表示）
    /// </summary>
    /// <returns>Index.</returns>
    public string PersistentIdString
    {
      get
      {
        return this.PersistentId.ToString(NJH.I(1830));
      }
    }

    /// <summary>
    /// Gets a unknown value, 通常为 02. 值是 02，当在 item-group处理完专辑
    /// SortEntryType ?
    /// </summary>
    /// <returns>Unknown.</returns>
    public byte Kind
    {
      get
      {
        return this.buffer.FB[16];
      }

      private set
      {
        this.buffer.FB[16] = value;
      }
    }

    /// <summary>
    /// Gets or sets the album artist.
    /// </summary>
    /// <returns>
    /// Album artist.
    /// </returns>
    public string ArtistName
    {
      get
      {
        // TrackItem.AlbumId copies this value into the track's Artist.
        return this.metadata.en(HohmKind.ArtisName);
      }

      set
      {
        this.metadata.CB(HohmKind.ArtisName, value);
      }
    }

    #endregion

    #region Accessor

    /// <summary>
    /// Gets data buffer.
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
    /// Gets 获取子节点列表
    /// </summary>
    /// <returns>
    /// Child subnode.
    /// </returns>
    public HHH Metadata
    {
      get
      {
        return this.metadata;
      }
    }

    #endregion
  }
}
