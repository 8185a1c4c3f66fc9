/*
 * Record types for backed-up notes, photos, media folders, playlists and reminders; each root
 * class holds an array of folders or items, and folders hold their own item arrays. Fields are
 * public, constructors take no arguments, and the classes carry no logic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
 
namespace A
{
    #region Notes
 
    internal class EFB
    {
        public EFB() { }
 
        /// <summary>
        /// Notes are grouped by folder; each FFB holds its GFB notes in Items.
        /// </summary>
        public FFB[] Folders;
    }
 
    internal class FFB : WEB
    {
        public FFB() { }
 
        public int Id;
        public int ParentId;
 
        public GFB[] Items;
    }
 
    internal class GFB : HTB
    {
        public GFB() { }
 
        public int Id;
        public string Title;
        public string Content;
        public string Summary;
        public string Author;
        public DateTime AddedTime;
        public DateTime ModifiedTime;
        public bool Encryption;
 
        /// <summary>
        /// Note attachments use HFB, which adds an int Id to TEB.
        /// </summary>
        public HFB[] Attachments;
    }
 
    internal class HFB : TEB
    {
        public HFB() { }
 
        public int Id;
    }
    #endregion
 
    #region Photos
 
    internal class IFB
    {
        public IFB() { }
 
        public JFB[] Folders;
    }
 
    internal class JFB : XEB
    {
        public JFB() { }
 
        public KFB[] Items;
    }
 
    internal class KFB : UEB
    {
        public KFB() { }
 
        public long Id;
 
        /// <summary>
        /// DefaultValue declares the default for code that reads the attribute; it does not
        /// initialize the field, which still starts at its type's own default.
        /// </summary>
        [DefaultValue(ZALRELIN.Device.PhotoOrientation.Normal)]
        public ZALRELIN.Device.PhotoOrientation Orientation;
 
        [DefaultValue(0d)]
        public double Longitude;
 
        [DefaultValue(0d)]
        public double Latitude;
 
        /// <summary>
        /// Size cannot be an attribute argument, so the default is given as a type plus a string;
        /// the DateTime defaults on QFB use the same form.
        /// </summary>
        [DefaultValue(typeof(Size), "")]
        public Size Resolution;
    }
    #endregion
 
    #region Media
 
    internal class LFB
    {
        public LFB() { }
 
        public MFB[] Folders;
    }
 
    internal class MFB : WEB
    {
        public MFB() { }
 
        public long Id;
        public long DefaultFolderId;
        public long CoverMediaId;
        public GCI SubClass;
 
        public NFB[] Items;
    }
 
    /// <summary>
    /// Folder entry that ties media to a folder through FolderId and MediaId.
    /// </summary>
    internal class NFB : HTB
    {
        public NFB() { }
 
        public long Id;
        public long FolderId;
        public long MediaId;
    }
 
    internal class PFB
    {
        public PFB() { }
 
        public QFB[] Playlists;
    }
 
    internal class QFB : WEB
    {
        public QFB() { }
 
        public long Id;
        public long ParentId;
 
        public MCI Type;
 
        /// <summary>
        /// The declared default matches the int field's own zero value.
        /// </summary>
        [DefaultValue(0)]
        public int PlayOrder;
 
        /// <summary>
        /// Smart criteria and info are kept as raw byte arrays with no structure given here.
        /// </summary>
        public byte[] SmartCriteria;
        public byte[] SmartInfo;
 
        [DefaultValue(typeof(DateTime),"")]
        public DateTime AddedTime;
        [DefaultValue(typeof(DateTime), "")]
        public DateTime ModifiedTime;
 
        public RFB[] Items;
    }
 
    internal class RFB : HTB
    {
        public RFB() { }
 
        public long Id;
        public long MediaId;
 
        [DefaultValue(0)]
        public int Order;
    }
    #endregion
 
    #region Reminders
 
    internal class SFB
    {
        public SFB() { }
 
        public TFB[] Reminders;
    }
 
    /// <summary>
    /// Reminder record; repeat settings are spread over Repeat, RepeatInterval, RepeatCount,
    /// RepeatDays, RepeatWeekOfMonth, RepeatWeekDay and EndRepeatTime.
    /// </summary>
    internal class TFB : HTB
    {
        public TFB() { }
 
        public int Id;
        public string Title;
        public string Description;
        public DateTime AddedTime;
        public DateTime ModifiedTime;
        public DateTime DueTime;
        public DateTime CompletionTime;
        public DateTime EndRepeatTime;
        public TCI Repeat;
        public int RepeatInterval;
        public int RepeatCount;
        public int[] RepeatDays;
        public UCI RepeatWeekOfMonth;
        public DayOfWeek RepeatWeekDay;
        public VCI Priority;
        public string List;
        public string locationTitle;
        public string Location;
    }
    #endregion
}
