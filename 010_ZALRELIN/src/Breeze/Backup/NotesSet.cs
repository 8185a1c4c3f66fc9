/*
 * Holds the notes of a backup device as a tree of folders, each folder's notes and each note's
 * attachments. NotesData hands loading and saving to NotesFolders, which reads and writes the
 * whole tree as one NotesInfo stored under "Notes.list" in the device data. Saving fills each
 * folder record with its note records and each note record with its attachment records, and
 * accepts changes at every level only when the write succeeds. Loading clears the folders and
 * rebuilds them from the stored tree, committing each note once it is added and each folder after
 * its notes. Note ids come from one counter on NotesData that is shared by all folders and raised
 * to the highest id loaded, while folders and attachments each keep their own counters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

using ZALRELIN.Device;

namespace Breeze.Backup {
  /// <summary>
  /// Notes data set of a backup device; its sync state and sync version are those of the folder
  /// set.
  /// </summary>
  class NotesData : INotesData, IRecordDataSet, IDataSet, IDeviceDataSet, ISyncable, ISavable, IDeviceObject {
    BackupDevice device;
    NotesFolders folders;
    SyncStatus status;
    /// <summary>
    /// Highest note id across all folders; Note constructors read and raise it, so note ids stay
    /// unique over the whole set, not just within one folder.
    /// </summary>
    internal int count;

    public NotesData(BackupDevice device) {
      this.device = device;
      folders = new NotesFolders(this);
    }

    /// <summary>
    /// SyncState is set to Loading before the task starts, so callers see the set as loading while
    /// the task runs; the task itself is returned as the AsyncState.
    /// </summary>
    public AsyncState Load(SyncCompletedHandler handler, object state) {
      ((RecordDataList<NotesFolder, INotesFolder>)folders).SyncState = SyncStateType.Loading;
      ITask task = ((RecordDataList<NotesFolder, INotesFolder>)folders).Load(handler, state);
      bool started = task.Start();
      return task;
    }

    public SyncStateType SyncState {
      get {
        return ((RecordDataList<NotesFolder, INotesFolder>)folders).SyncState;
      }
    }

    public int SyncVersion {
      get {
        return ((SyncDataList)folders).SyncVersion;
      }
    }

    public DataCategoryType DataType {
      get {
        return DataCategoryType.Notes;
      }
    }

    /// <summary>
    /// Clears the folders in memory, marks them Loaded and invalidates the sync version without
    /// reading the store, then reports success at once.
    /// </summary>
    public AsyncState Reset(SyncCompletedHandler handler, object state) {
      ((DataItemList<NotesFolder, INotesFolder>)folders).ListClear();
      ((RecordDataList<NotesFolder, INotesFolder>)folders).SyncState = SyncStateType.Loaded;
      ((SyncDataList)folders).Invalidate();
      return new CompletedAsyncState(true, handler, state);
    }

    /// <summary>
    /// None completes at once without work, IfNotLoaded loads only when the folders are not already
    /// Loaded, Reset clears them, and any other value throws ArgumentOutOfRangeException.
    /// </summary>
    public AsyncState Load(RefreshOptionsType options, SyncCompletedHandler handler, object state) {
      switch (options) {
        case RefreshOptionsType.None:
          return new CompletedAsyncState(true, handler, state);
        case RefreshOptionsType.IfNotLoaded:
          if (SyncState == SyncStateType.Loaded) {
            return new CompletedAsyncState(true, handler, state);
          }
          return this.Load(handler, state);
        case RefreshOptionsType.Reset:
          return Reset(handler, state);
        default:
          throw new ArgumentOutOfRangeException("options");
      }
    }

    public AsyncState Save(RefreshOptionsType options, SyncCompletedHandler handler, object state) {
      return null;
    }

    public BackupDevice Device {
      get {
        return device;
      }
    }

    INotesFolders INotesData.Folders {
      get {
        return folders;
      }
    }

    public NotesFolders Folders {
      get {
        return folders;
      }
    }

    public DataAccessType Access {
      get {
        return DataAccessType.ReadWrite;
      }
    }

    /// <summary>
    /// Hands saving to the folder set, whose OnSaveRecords writes the whole tree.
    /// </summary>
    public AsyncState Save(SyncCompletedHandler handler, object state) {
      AsyncState async = folders.Save(handler, state);
      return async;
    }

    public ISyncStatus Status {
      get {
        return status;
      }
    }

    public AsyncState CopyTo(SyncCompletedHandler handler, object state) {
      return null;
    }
  }

  /// <summary>
  /// Folder of notes backed by a FolderData record; each folder owns one Notes list.
  /// </summary>
  class NotesFolder : RecordItem<FolderData>, INotesFolder, ISyncRecord, IMediaCategory, IEditableTitle, IRecordTitle, IRecordId, IDeviceItem, ISyncItem {
    NotesData parent;
    MediaThumbnail thumbnail;
    Notes notes;

    /// <summary>
    /// A new folder gets only its title here; NotesFolders.Add assigns its id.
    /// </summary>
    public NotesFolder(NotesData parent, string title) {
      this.parent = parent;
      this.notes = new Notes(this);
      this.Record.Title = title;
    }

    public NotesFolder(NotesData parent, FolderData data) : base(data) {
      this.parent = parent;
      this.notes = new Notes(this);
    }

    /// <summary>
    /// Copies title, category and kind from any INotesFolder; other objects are ignored, and
    /// neither notes nor the id are copied.
    /// </summary>
    public void CopyFrom(object source) {
      INotesFolder folder = source as INotesFolder;
      if (folder != null) {
        Title = ((IEditableTitle)folder).Title;
        Category = ((IMediaCategory)folder).Category;
        Kind = ((IMediaCategory)folder).Kind;
      }
    }

    /// <summary>
    /// Reports success at once without copying anything.
    /// </summary>
    public AsyncState CopyTo(SyncItemCompletedHandler handler, object state) {
      return new CompletedAsyncState(true, handler, state);
    }

    public NotesData Parent {
      get {
        return parent;
      }
    }

    public Notes Set {
      get {
        return notes;
      }
    }

    INotes INotesFolder.Set {
      get {
        return notes;
      }
    }

    public string Title {
      get {
        return Record.Title;
      }
      set {
        Record.Title = value;
      }
    }

    public EnumCategory Category {
      get {
        return Record.Category;
      }
      set {
        Record.Category = value;
      }
    }

    public FolderKind Kind {
      get {
        return Record.Kind;
      }
      set {
        Record.Kind = value;
      }
    }

    public MediaThumbnail Thumbnail {
      get {
        return thumbnail;
      }
    }

    public int Id {
      get {
        return Record.Id;
      }
      set {
        Record.Id = value;
      }
    }

    public int ParentId {
      get {
        return Record.ParentId;
      }
      set {
        Record.ParentId = value;
      }
    }
  }

  /// <summary>
  /// Set of note folders that loads and saves the whole notes tree under one path.
  /// </summary>
  class NotesFolders : RecordDataSet<NotesFolder, INotesFolder>, INotesFolders, ICollection, IEnumerable, IDataList, ILoadable, ISyncable, ISavable, IDeviceObject, IEnumerable<INotesFolder> {
    const string path = "Notes.list";
    NotesData notes;
    /// <summary>
    /// Highest folder id seen by OnAddItem; Add takes the next one from it.
    /// </summary>
    int count;

    public NotesFolders(NotesData notes) {
      this.notes = notes;
    }

    protected override void OnAddItem(NotesFolder item) {
      base.OnAddItem(item);
      // Raising rather than assigning keeps the counter at the largest id, whatever order items
      // arrive in.
      if (item.Id > count) {
        count = item.Id;
      }
    }

    public INotesFolder Add(string title) {
      NotesFolder folder = new NotesFolder(notes, title);
      this.Add(folder);
      // The id is assigned after the folder is added, from the next counter value; with count at 3
      // the new folder gets 4.
      folder.Id = ++count;
      return folder;
    }

    /// <summary>
    /// Linear search by id; returns null when no folder matches.
    /// </summary>
    public INotesFolder GetById(int id) {
      foreach (INotesFolder item in (IEnumerable<INotesFolder>)this) {
        NotesFolder folder = (NotesFolder)item;
        if (folder.Id == id) {
          return folder;
        }
      }
      return null;
    }

    /// <summary>
    /// Builds the stored tree: the folder records, then each folder record's Items from its notes,
    /// then each note record's Attachments from its attachment list.
    /// </summary>
    protected override bool OnSaveRecords(ITask task, object state) {
      NotesInfo info = new NotesInfo();
      info.Folders = base.GetRecords<FolderData>();
      foreach (INotesFolder item in (IEnumerable<INotesFolder>)this) {
        NotesFolder set = (NotesFolder)item;
        FolderData folder = set.Record;
        folder.Items = set.Set.GetRecords<NoteData>();
        foreach (INote entry in (IEnumerable<INote>)set.Set) {
          Note note = (Note)entry;
          NoteData record = note.Record;
          record.Attachments = ((DataItemList<Attachment, IAttachment>)note.Attachments).GetRecords<AttachmentData>();
        }
      }
      bool result = notes.Device.Data.Save(path, info);
      // Changes are accepted at every level only after a successful write, so a failed save leaves
      // them pending for the next try.
      if (result == true) {
        base.AcceptChanges();
        foreach (INotesFolder item in (IEnumerable<INotesFolder>)this) {
          NotesFolder set = (NotesFolder)item;
          set.Set.AcceptChanges();
          foreach (INote entry in (IEnumerable<INote>)set.Set) {
            Note note = (Note)entry;
            ((DataItemList<Attachment, IAttachment>)note.Attachments).AcceptChanges();
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Starts from an empty list; a missing file or a null folder array yields an empty set and
    /// still reports success.
    /// </summary>
    protected override bool OnLoadRecords(ITask task, object state) {
      base.ListClear();
      NotesInfo info = notes.Device.Data.Load<NotesInfo>(path);
      if (info != null && info.Folders != null) {
        foreach (FolderData folder in info.Folders) {
          NotesFolder set = new NotesFolder(notes, folder);
          base.ListAdd(set);
          // A folder with a null Items array is loaded without notes.
          if (folder.Items != null)
          foreach (NoteData record in folder.Items) {
            // The Note constructor raises the shared note counter to this record's id.
            Note note = new Note(set, record);
            set.Set.ListAdd(note);
            note.Commit();
          }
          // The folder is committed only after all its notes are added.
          set.Commit();
        }
      }
      // Loading reports success whether or not anything was read.
      return true;
    }

    void INotesFolders.RemoveAt(int index) {
      base.RemoveAt(index);
    }

    INotesFolder INotesFolders.this[int index] {
      get {
        return base[index];
      }
    }
  }

  /// <summary>
  /// Note backed by a NoteData record, with its own attachment list.
  /// </summary>
  class Note : RecordItem<NoteData>, INote, ISyncRecord, IEditableTitle, IRecordTitle, IRecordTimes, IDeviceItem, IRecordId, ISyncItem {
    NotesFolder folder;
    Attachments attachments;

    public Note(NotesFolder folder, string title, string content) {
      this.folder = folder;
      NoteData record = this.Record;
      NotesData notes = folder.Parent;
      // Takes the next id from the counter shared by every folder; if the highest note id in any
      // folder is 7, this note gets 8.
      record.Id = ++notes.count;
      this.attachments = new Attachments(this);
      this.Record.Title = title;
      this.Record.Content = content;
      // Added and modified times both start at the current local time.
      this.Record.AddedTime = this.Record.ModifiedTime = DateTime.Now;
    }

    /// <summary>
    /// Rebuilds a stored note, raising the shared counter to its id and recreating and committing
    /// each attachment from the record.
    /// </summary>
    public Note(NotesFolder folder, NoteData note) : base(note) {
      this.folder = folder;
      if (note.Id > folder.Parent.count) {
        folder.Parent.count = note.Id;
      }
      this.attachments = new Attachments(this);
      if (note.Attachments != null) {
        foreach (AttachmentData data in note.Attachments) {
          Attachment attachment = new Attachment(this, data);
          ((DataItemList<Attachment, IAttachment>)attachments).ListAdd(attachment);
          attachment.Commit();
        }
      }
    }

    public AsyncState CopyTo(SyncItemCompletedHandler handler, object state) {
      // Reports failure at once without copying anything.
      return new CompletedAsyncState(false, handler, state);
    }

    /// <summary>
    /// Copies the text fields and both times from any INote; the id, the encryption flag and
    /// attachments are not copied, and other objects are ignored.
    /// </summary>
    public void CopyFrom(object source) {
      INote note = source as INote;
      if (note != null) {
        Title = ((IEditableTitle)note).Title;
        Author = note.Author;
        Content = note.Content;
        CreatedTime = ((IRecordTimes)note).CreatedTime;
        ModifiedTime = ((IRecordTimes)note).ModifiedTime;
        Description = note.Description;
      }
    }

    public NotesFolder Parent {
      get {
        return folder;
      }
    }

    /// <summary>
    /// CreatedTime is stored in the record's AddedTime field.
    /// </summary>
    public DateTime CreatedTime {
      get {
        return Record.AddedTime;
      }
      set {
        Record.AddedTime = value;
      }
    }

    public DateTime ModifiedTime {
      get {
        return Record.ModifiedTime;
      }
      set {
        Record.ModifiedTime = value;
      }
    }

    public string Author {
      get {
        return this.Record.Author;
      }
      set {
        this.Record.Author = value;
      }
    }

    /// <summary>
    /// Description is stored in the record's Summary field.
    /// </summary>
    public string Description {
      get {
        return this.Record.Summary;
      }
      set {
        this.Record.Summary = value;
      }
    }

    public string Title {
      get {
        return Record.Title;
      }
      set {
        Record.Title = value;
      }
    }

    public string Content {
      get {
        return Record.Content;
      }
      set {
        Record.Content = value;
      }
    }

    public bool Encryption {
      get {
        return Record.Encryption;
      }
      set {
        Record.Encryption = value;
      }
    }

    IAttachments INote.Attachments {
      get {
        return attachments;
      }
    }

    public Attachments Attachments {
      get {
        return attachments;
      }
    }

    public int Id {
      get {
        return Record.Id;
      }
      set {
        Record.Id = value;
      }
    }
  }

  /// <summary>
  /// Notes of one folder; every note it creates is tied to that folder.
  /// </summary>
  class Notes : DataItemList<Note, INote>, INotes, ICollection, IEnumerable, IDataList, IEnumerable<INote> {
    NotesFolder folder;

    public Notes(NotesFolder folder) {
      this.folder = folder;
    }

    public INote Add(string title, string content) {
      Note note = new Note(folder, title, content);
      this.Add(note);
      return note;
    }

    /// <summary>
    /// Returns the first note with the given id, or null.
    /// </summary>
    public INote GetById(int id) {
      foreach (INote item in (IEnumerable<INote>)this) {
        if (((IRecordId)item).Id == id) {
          return item;
        }
      }
      return null;
    }

    void INotes.RemoveAt(int index) {
      base.RemoveAt(index);
    }

    void INotes.Clear() {
      base.Clear();
    }

    INote INotes.this[int index] {
      get {
        return base[index];
      }
    }
  }

  /// <summary>
  /// Note attachment backed by an AttachmentData record and served through the media file base.
  /// </summary>
  class Attachment : MediaFileItem<AttachmentData>, IAttachment, ISyncRecord, IMediaCache, IMediaInformation, IEditableTitle, IRecordTitle, IRecordTimes, IDeviceItem, ISyncItem, IThumbnailSource, IRecordId {
    static readonly string AttachmentFolder = "Attachments";
    Note note;

    public Attachment(Note note, AttachmentData data) : base(data) {
      this.note = note;
    }

    public Attachment(Note note, string path) : base(path) {
      this.note = note;
      if (!string.IsNullOrEmpty(path)) {
        // A non-empty path gets a stored path of Attachments, then a new GUID in 32-digit form,
        // then the file name, so two attachments with the same file name never share a folder.
        Record.Path = PathUtility.Combine(AttachmentFolder, Guid.NewGuid().ToString("N"), Record.FileName);
      }
    }

    public int Id {
      get {
        return Record.Id;
      }
      set {
        Record.Id = value;
      }
    }

    public override DeviceData Data {
      get {
        // Device data is reached through note, folder and notes data in turn.
        return note.Parent.Parent.Device.Data;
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

    System.IO.Stream IMediaCache.Open(MediaAccess access, System.IO.FileOptions options) {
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

    AsyncState IThumbnailSource.CopyThumbnail(CopyTarget target, System.Drawing.Size size, SyncCompletedHandler handler, object state) {
      return this.CopyThumbnail(target, size, handler, state);
    }

    AsyncState IThumbnailSource.ConvertThumbnail(ConvertOptions options, SyncCompletedHandler handler, object state) {
      return this.ConvertThumbnail(options, handler, state);
    }
  }

  /// <summary>
  /// Attachments of one note; they are loaded and saved inside the note records by NotesFolders.
  /// </summary>
  class Attachments : RecordDataSet<Attachment, IAttachment>, IAttachments, ICollection<IAttachment>, IEnumerable<IAttachment>, IEnumerable, IDataList {
    Note note;
    int count;

    public Attachments(Note note) {
      this.note = note;
    }

    protected override bool OnLoadRecords(ITask task, object state) {
      // Nothing is loaded here, since attachments come from the note record when the note is
      // built.
      return true;
    }

    protected override bool OnSaveRecords(ITask task, object state) {
      // Nothing is written here, since attachments are saved with the notes tree.
      return true;
    }

    /// <summary>
    /// Ids count from 1 for each note on its own, and the counter is first raised to the largest
    /// id already in the list, so a new id does not repeat one that was loaded.
    /// </summary>
    public IAttachment Add(string path) {
      foreach (IAttachment item in (IEnumerable<IAttachment>)this) {
        if (((Attachment)item).Id > count) {
          count = ((Attachment)item).Id;
        }
      }
      Attachment attachment = new Attachment(note, path);
      // The id is set before adding; with ids 2 and 5 already present the counter rises to 5 and
      // the new attachment gets 6.
      attachment.Id = ++count;
      this.Add(attachment);
      return attachment;
    }

    /// <summary>
    /// Linear search by id; returns null when none matches.
    /// </summary>
    public IAttachment GetById(int id) {
      foreach (IAttachment item in (IEnumerable<IAttachment>)this) {
        Attachment attachment = (Attachment)item;
        if (attachment.Id == id) {
          return attachment;
        }
      }
      return null;
    }

    void IAttachments.RemoveAt(int index) {
      base.RemoveAt(index);
    }

    IAttachment IAttachments.this[int index] {
      get {
        return base[index];
      }
    }
  }
}
