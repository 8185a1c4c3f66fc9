/*
 * Keeps a backup device's photo library: photo categories, each with its own list of photos, and a
 * separate PhotoSet list. PhotosData builds on MediaDataSet, whose load and save reach
 * OnLoadRecords and OnSaveRecords. Loading rebuilds the categories and their photos from a
 * CategoryInfo stored as "Photos.list" and then hands the PhotoSet's own load to the running task
 * with the same path as its state. Saving writes the categories with their photo records back to
 * that path. PhotoCategories gives new categories ids from a counter raised to the highest
 * existing id and creates a temporary category on demand in the connection's cache folder.
 */
using System;
using System.Drawing;

using System.Collections;
using System.Collections.Generic;

using ZALRELIN;
using ZALRELIN.Device;

namespace Breeze.Backup {
  partial class PhotosData : MediaDataSet, IPhotosData, IRecordDataSet, IDataSet, IDeviceDataSet, ILoadable, ISyncable, ISavable, IDeviceObject, IMediaLibrary, IPhotoLibrary {
    /// <summary>
    /// Category names, filled once by the static constructor and shared by every instance.
    /// </summary>
    static string[] categories;
    const string path = "Photos.list";
    BackupDevice device;
    PhotoCategories folders;
    PhotoSet set;
    internal long count;
    /// <summary>
    /// Status whose State CopyTo sets to Loading before it starts a load.
    /// </summary>
    SyncStatus status = new SyncStatus();

    public PhotosData(BackupDevice device) {
      this.device = device;
      this.folders = new PhotoCategories(this);
      this.set = new PhotoSet(this);
    }

    /// <summary>
    /// Fills the five category names once, before the type is first used.
    /// </summary>
    static PhotosData() {
      string[] names = new string[5];
      names[0] = "Category0";
      names[1] = "Category1";
      names[2] = "Category2";
      names[3] = "Category3";
      names[4] = "Category4";
      categories = names;
    }

    public AsyncState CopyTo(SyncCompletedHandler handler, object state) {
      // When already loaded, OnSyncCompleted is raised directly with Success and a completed state
      // returned, so no load runs.
      if (base.SyncState == SyncStateType.Loaded) {
        OnSyncCompleted(this, new SyncCompletedEventArgs(null, SyncResultType.Success, 0, string.Empty));
        return new CompletedAsyncState(true, handler, state);
      }
      status.State = SyncStateType.Loading;
      // Delegate.Combine makes both the caller's handler and OnSyncCompleted run when the load
      // finishes; a null caller handler leaves only OnSyncCompleted.
      return base.Load((SyncCompletedHandler)Delegate.Combine(handler, new SyncCompletedHandler(OnSyncCompleted)), state);
    }

    protected override bool OnLoadRecords(ITask task, object state) {
      // Both lists are cleared first so a reload does not keep or duplicate old items.
      folders.ListClear();
      ((DataItemList<PhotoSetItem, IPhotoSetItem>)set).ListClear();
      CategoryInfo info = device.Data.Load<CategoryInfo>(path);
      if (info != null) {
        foreach (PhotoFolderData folder in info.Folders) {
          PhotoCategory category = new PhotoCategory(this, folder);
          folders.ListAdd(category);
          // Each category is committed before its photos are added, and each photo once it is
          // added.
          category.Commit();
          foreach (PhotoData record in folder.Items) {
            Photo photo = new Photo(category, record);
            category.Set.ListAdd(photo);
            photo.Commit();
          }
        }
      }
      // The PhotoSet is loaded through ExecuteNext on the same task, with the list path as its
      // state; this method reports success either way.
      bool result = task.ExecuteNext(((RecordDataList<PhotoSetItem, IPhotoSetItem>)set).Load((SyncCompletedHandler)null, path));
      return true;
    }

    protected override bool OnSaveRecords(ITask task, object state) {
      CategoryInfo info = new CategoryInfo();
      info.Folders = folders.GetRecords<PhotoFolderData>();
      foreach (object item in (IEnumerable)Folders) {
        PhotoCategory category = (PhotoCategory)item;
        PhotoFolderData folder = category.Record;
        // Each photo list accepts its changes before the write, so if the write fails only the
        // category list keeps pending changes.
        category.Set.AcceptChanges();
        folder.Items = category.Set.GetRecords<PhotoData>();
      }
      bool result = device.Data.Save(path, info);
      if (result == true) {
        folders.AcceptChanges();
      }
      return result;
    }

    public BackupDevice Device {
      get {
        return device;
      }
    }

    public IPhotoCategories Folders {
      get {
        return folders;
      }
    }

    /// <summary>
    /// Counts photos across all categories; with no categories it is 0.
    /// </summary>
    public int Length {
      get {
        int result = 0;
        foreach (IPhotoCategory item in (IEnumerable<IPhotoCategory>)folders) {
          result += ((ICollection)item.Set).Count;
        }
        return result;
      }
    }

    public IPhotoSet SetList {
      get {
        return this.set;
      }
    }

    public string[] Categories {
      get {
        return categories;
      }
    }

    public PictureFileType SupportPictureType {
      get {
        // The supported picture type depends on the device's screen size.
        return DeviceAlbumUtility.GetSupportPicture(device.Capability.ScreenSize, MediaType.Picture, DeviceFormatTypes.AllPhoto);
      }
    }

    public VideoFileType SupportVideoType {
      get {
        return VideoFileType.Mp4 | VideoFileType.ThreeGp | VideoFileType.Wmv | VideoFileType.Avi | VideoFileType.Mov;
      }
    }

    public ISyncStatus Status {
      get {
        return status;
      }
    }

    /// <summary>
    /// Explicit IRecordDataSet members forward to the MediaDataSet base.
    /// </summary>
    AsyncState IRecordDataSet.Reset(SyncCompletedHandler handler, object state) {
      return base.Reset(handler, state);
    }

    AsyncState IRecordDataSet.Load(RefreshOptionsType options, SyncCompletedHandler handler, object state) {
      return base.Load(options, handler, state);
    }

    AsyncState IRecordDataSet.Save(RefreshOptionsType options, SyncCompletedHandler handler, object state) {
      return base.Save(options, handler, state);
    }
  }

  /// <summary>
  /// List of photo categories that hands out category ids and finds categories by path or kind.
  /// </summary>
  class PhotoCategories : DataItemList<PhotoCategory, IPhotoCategory>, IPhotoCategories, ICollection, IEnumerable, IDataList {
    const string TemporaryFolder = "Temporary";
    PhotosData photos;
    long count;

    public PhotoCategories(PhotosData photos) {
      this.photos = photos;
    }

    /// <summary>
    /// Ids come from a counter that is first raised to the highest id already in the list.
    /// </summary>
    public IPhotoCategory Add(string path, EnumCategory category) {
      // The path is normalized before the category is built; with ids 2 and 4 present the new
      // category gets 5.
      path = PathUtility.Normalize(path);
      foreach (IPhotoCategory existing in (IEnumerable<IPhotoCategory>)this) {
        count = Math.Max(count, ((PhotoCategory)existing).Record.Id);
      }
      PhotoCategory item = new PhotoCategory(photos, ++count, path, category);
      Add(item);
      return item;
    }

    /// <summary>
    /// Matches the category's local path, not its title, ignoring case under the current culture;
    /// null when none matches.
    /// </summary>
    public IPhotoCategory Get(string name) {
      foreach (IPhotoCategory item in (IEnumerable<IPhotoCategory>)this) {
        if (string.Equals(((IMediaFolder)item).LocalPath, name, StringComparison.CurrentCultureIgnoreCase)) {
          return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the first category of the Temporary kind; if there is none, creates one in the
    /// Temporary folder under the connection's cache path, then adds and commits it so later reads
    /// find it.
    /// </summary>
    public PhotoCategory Temporary {
      get {
        foreach (IPhotoCategory item in (IEnumerable<IPhotoCategory>)this) {
          PhotoCategory res = (PhotoCategory)item;
          if (res.MediaCategory == EnumCategory.Temporary) {
            return res;
          }
        }
        PhotoCategory tempItem = new PhotoCategory(photos, ++count, PathUtility.Combine(photos.Device.Connection.Options.CachePath, TemporaryFolder), 
                                        EnumCategory.Temporary);
        base.ListAdd(tempItem);
        tempItem.Commit();
        return tempItem;
      }
    }

    IPhotoCategory IPhotoCategories.Temporary {
      get {
        return Temporary;
      }
    }

    public PhotoCategory Get(EnumCategory category) {
      foreach (IPhotoCategory item in (IEnumerable<IPhotoCategory>)this) {
        PhotoCategory res = (PhotoCategory)item;
        if (res.MediaCategory == category) {
          return res;
        }
      }
      return null;
    }

    public int Length {
      get {
        int length = 0;
        foreach (IPhotoCategory item in (IEnumerable<IPhotoCategory>)this) {
          length += ((ICollection)item.Set).Count;
        }
        return length;
      }
    }

    /// <summary>
    /// Sums the sizes of all photos in all categories; each item must be a Photo for the cast to
    /// succeed.
    /// </summary>
    public long Size {
      get {
        long size = 0;

        foreach (IPhotoCategory child in (IEnumerable<IPhotoCategory>)this) {
          foreach (object item in (IEnumerable)child.Set) {
            Photo record = (Photo)item;
            size += record.Size;
          }
        }
        return size;
      }
    }

    void IPhotoCategories.Clear() {
      base.Clear();
    }

    bool IPhotoCategories.Remove(IPhotoCategory item) {
      return base.Remove(item);
    }

    void IPhotoCategories.RemoveAt(int index) {
      base.RemoveAt(index);
    }

    IPhotoCategory IPhotoCategories.this[int index] {
      get {
        return base[index];
      }
    }
  }

  /// <summary>
  /// Photo folder backed by a PhotoFolderData record, owning a photo list and a media cache for its
  /// local path.
  /// </summary>
  class PhotoCategory : MediaFolderItem<PhotoFolderData>, IPhotoCategory, IMediaFolder, IMediaCategory, IEditableTitle, IRecordTitle, IRecordKey, IDeviceItem, ISyncItem, IPhotoFolder, IThumbnailSource {
    PhotosData photos;
    PhotoList photoList;
    MediaCache cache;

    /// <summary>
    /// New category with an explicit id; the cache is looked up after the base has set the local
    /// path.
    /// </summary>
    public PhotoCategory(PhotosData photos, long id, string localPath, EnumCategory category) : base(localPath, category) {
      this.photos = photos;
      this.photoList = new PhotoList(this);
      this.Record.Id = id;
      this.cache = DeviceUtility.GetMediaCache(photos.Device.Connection, LocalPath);
    }

    public PhotoCategory(PhotosData photos, PhotoFolderData data) : base(data) {
      this.photos = photos;
      this.photoList = new PhotoList(this);
      this.cache = DeviceUtility.GetMediaCache(photos.Device.Connection, LocalPath);
    }

    /// <summary>
    /// Committing a category also accepts its photo list's changes.
    /// </summary>
    public override void Commit() {
      base.Commit();
      photoList.AcceptChanges();
    }

    public PhotosData Parent {
      get {
        return photos;
      }
    }

    protected override DeviceData Data {
      get {
        return photos.Device.Data;
      }
    }

    IPhotoList IPhotoCategory.Set {
      get {
        return photoList;
      }
    }

    public PhotoList Set {
      get {
        return photoList;
      }
    }

    /// <summary>
    /// The record id is returned boxed as an object.
    /// </summary>
    public object Id {
      get {
        return Record.Id;
      }
    }

    /// <summary>
    /// Thumbnail copy and conversion both report failure at once without doing any work.
    /// </summary>
    public AsyncState CopyThumbnail(CopyTarget target, Size size, SyncCompletedHandler handler, object state) {
      return new CompletedAsyncState(false, handler, state);
    }

    public AsyncState ConvertThumbnail(ConvertOptions options, SyncCompletedHandler handler, object state) {
      return new CompletedAsyncState(false, handler, state);
    }

    internal MediaCache Cache {
      get {
        return cache;
      }
    }

    string IMediaFolder.LocalPath {
      get {
        return this.LocalPath;
      }
    }

    EnumCategory IMediaCategory.Category {
      get {
        return this.MediaCategory;
      }
    }

    MediaThumbnail IMediaCategory.Thumbnail {
      get {
        return this.Thumbnail;
      }
    }

    FolderKind IMediaCategory.Kind {
      get {
        return this.Kind;
      }
    }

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

    AsyncState ISyncItem.CopyTo(SyncItemCompletedHandler handler, object state) {
      return this.CopyTo(handler, state);
    }
  }
}
