/*
 * A serialized bookmark record that takes its thumbnail fields from REB. ParentId, ChildrenCount
 * and Position place it under a parent, and the bookmarks database holds an array of these
 * records.
 */
using System;
using System.Xml.Serialization;

namespace DORLAVIO.BackupDevice
{
    using WUL.Native;
    
    /// <summary>
    /// Bookmark serialization data
    /// </summary>
    internal class RDB : REB
    {
        public int Id;
        public int ParentId;
        public string Title;
        public string Url;
        public BWH Type;
        public CWH SpecialType;
        public DWH Kind;
        public int ChildrenCount;
        public int Position;
        public bool Read;
    }
}
