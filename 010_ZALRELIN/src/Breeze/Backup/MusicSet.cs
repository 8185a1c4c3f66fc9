/*
 * Keeps the music items of a backup device's music collection and builds each new MusicItem with a
 * local path and an id from a running counter. MusicList works out where a new item's file lives,
 * hands out the ids and sums the sizes of its items. MusicItem wraps a MusicData record held by
 * its base media record type, and most of its interface members forward to base members. Both
 * types reach device data and connection options through the MusicCollection they are given, so
 * that collection's device and connection must exist before items are created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using ZALRELIN.Device;

namespace Breeze.Backup {
  /// <summary>
  /// List of MusicItem entries exposed as IMusicItem; the explicit IMusicList members forward to
  /// the base list.
  /// </summary>
  class MusicList : MediaItemList<MusicItem, IMusicItem>, IMusicList, IDataList, IEnumerable, ICollection {
    const string MusicFolder = "Music";
    MusicCollection music;
    /// <summary>
    /// Last id handed out by Add; only Add in this class changes it, so the first item added gets
    /// 1, the next 2, and so on.
    /// </summary>
    long count;

    internal MusicList(MusicCollection music) {
      this.music = music;
    }

    public IMusicItem Add(string path) {
      return this.Add(path, MediaCategoryType.Music);
    }

    public IMusicItem Add(string path, MediaCategoryType category) {
      string localPath;
      // A bare name with no directory part is placed in the connection's cache folder, under
      // Music, with its name passed through TextUtility.ToSafeName; a path that has a directory is
      // kept as given, with surrounding spaces trimmed.
      if (string.IsNullOrEmpty(PathUtility.GetDirectory(path))) {
        localPath = PathUtility.Combine(music.Device.Connection.Options.CachePath, PathUtility.Combine(MusicFolder, TextUtility.ToSafeName(path)));
      } else {
        localPath = TextUtility.Trim(path, ' ');
      }
      // The pre-increment makes ids start at 1, and the item is created with the Music category.
      MusicItem item = new MusicItem(music, ++count, localPath, MediaCategoryType.Music);
      Add(item);
      return item;
    }

    public long Size {
      get {
        long size = 0;
        // The cast selects the typed enumerator, and the cast to IMediaInformation reaches the
        // explicitly implemented Size; an empty list gives 0.
        foreach (IMusicItem item in (IEnumerable<IMusicItem>)this) {
          size += ((IMediaInformation)item).Size;
        }
        return size;
      }
    }

    IMusicItem IMusicList.Get(string path) {
      return Get(path);
    }

    IMusicItem IMusicList.Get(object id) {
      // Casting to the base class calls the class's own Get by id rather than this explicit
      // interface member, which would otherwise call back into itself.
      return ((KeyedItemList<MusicItem, IMusicItem>)this).Get(id);
    }

    bool IMusicList.Contains(IMusicItem item) {
      return base.Contains(item);
    }

    void IMusicList.Clear() {
      base.Clear();
    }

    bool IMusicList.Remove(IMusicItem item) {
      return base.Remove(item);
    }

    void IMusicList.RemoveAt(int index) {
      base.RemoveAt(index);
    }

    IMusicItem IMusicList.this[int index] {
      get {
        return base[index];
      }
    }
  }

  class MusicItem : MediaRecordItem<MusicData>, IMusicItem, IPlayableMedia, ICategorizedMedia, IMediaCache, IMediaInformation, IEditableTitle, IRecordTitle, IRecordTimes, IDeviceItem, ISyncItem, IThumbnailSource, IMusicTags, IRecordKey {
    MusicCollection music;

    /// <summary>
    /// Builds an item from an existing record; Record is assigned before LocalPath is read for the
    /// cache lookup.
    /// </summary>
    public MusicItem(MusicCollection music, MusicData data) {
      this.music = music;
      this.Record = data;
      this.Cache = DeviceUtility.GetMediaCache(music.Device.Connection, LocalPath);
    }

    /// <summary>
    /// Builds a new item for a local path, with the given id and the Audio media type.
    /// </summary>
    public MusicItem(MusicCollection music, long id, string localPath, MediaCategoryType category) : base(localPath, category) {
      this.music = music;
      this.Id = id;
      this.MediaType = MediaType.Audio;
      this.Cache = DeviceUtility.GetMediaCache(music.Device.Connection, LocalPath);
    }

    /// <summary>
    /// Device data is resolved through the music collection's device each time it is read.
    /// </summary>
    public override DeviceData Data {
      get {
        return music.Device.Data;
      }
    }

    double IPlayableMedia.Duration {
      get {
        return this.Duration;
      }
    }

    MediaCategoryType ICategorizedMedia.Category {
      get {
        return this.MediaCategory;
      }
    }

    string IMediaCache.UrlPath {
      get {
        return this.UrlPath;
      }
    }

    string IMediaCache.LocalPath {
      get {
        return this.LocalPath;
      }
    }

    string IMediaCache.FileName {
      get {
        return this.FileName;
      }
    }

    string IMediaCache.CachePath {
      get {
        return this.CachePath;
      }
    }

    MediaCache IMediaCache.Cache {
      get {
        return this.Cache;
      }
    }

    MediaThumbnail IMediaCache.Thumbnail {
      get {
        return this.Thumbnail;
      }
    }

    Stream IMediaCache.Open(MediaAccess access, FileOptions options) {
      return this.Open(access, options);
    }

    AsyncState IMediaCache.CopyTo(CopyTarget target, SyncCompletedHandler handler, object state) {
      return this.CopyTo(target, handler, state);
    }

    AsyncState IMediaCache.Convert(ConvertOptions options, SyncCompletedHandler handler, object state) {
      return this.Convert(options, handler, state);
    }

    MediaType IMediaInformation.MediaType {
      get {
        return this.MediaType;
      }
    }

    long IMediaInformation.Size {
      get {
        return this.Size;
      }
    }

    /// <summary>
    /// The editable title maps onto the base Name.
    /// </summary>
    string IEditableTitle.Title {
      get {
        return this.Name;
      }
      set {
        this.Name = value;
      }
    }

    string IRecordTitle.Title {
      get {
        return this.Name;
      }
    }

    DateTime IRecordTimes.CreatedTime {
      get {
        return this.CreatedTime;
      }
    }

    DateTime IRecordTimes.ModifiedTime {
      get {
        return this.ModifiedTime;
      }
    }

    AsyncState ISyncItem.CopyTo(SyncItemCompletedHandler handler, object state) {
      return this.CopyTo(handler, state);
    }

    AsyncState IThumbnailSource.CopyThumbnail(CopyTarget target, Size size, SyncCompletedHandler handler, object state) {
      return this.CopyThumbnail(target, size, handler, state);
    }

    AsyncState IThumbnailSource.ConvertThumbnail(ConvertOptions options, SyncCompletedHandler handler, object state) {
      return this.ConvertThumbnail(options, handler, state);
    }

    string IMusicTags.Artist {
      get {
        return this.Artist;
      }
      set {
        this.Artist = value;
      }
    }

    string IMusicTags.Album {
      get {
        return this.Album;
      }
      set {
        this.Album = value;
      }
    }

    string IMusicTags.Genre {
      get {
        return this.Genre;
      }
      set {
        this.Genre = value;
      }
    }

    int IMusicTags.Track {
      get {
        return this.Track;
      }
      set {
        this.Track = value;
      }
    }

    /// <summary>
    /// Returns the id boxed as an object for IRecordKey.
    /// </summary>
    object IRecordKey.Id {
      get {
        return this.Id;
      }
    }
  }
}
