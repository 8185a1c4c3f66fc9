/*
 * Record types for backed-up storage summaries, videos, ringtones, voice memos, voicemails and app
 * sandboxes with their documents; each root class holds one array of entries.
 */
using System;
using System.Drawing;
 
namespace A
{
    #region Storages
 
    internal class UFB
    {
        public UFB() { }
 
        public VFB[] I;
    }
 
    internal class VFB
    {
        public VFB(TEI storage) {
            Name = storage.DB;
            Type = storage.EB;
            Count = storage.Z;
            Size = storage.I;
        }
 
        public string Name;
        public GFI Type;
        public int Count;
        public long Size;
    }
    #endregion
 
    #region Videos
 
    internal class WFB
    {
        public WFB() { }
 
        public XFB[] Folders;
    }
 
    internal class XFB : XEB
    {
        public XFB() { }
 
        public YFB[] Items;
    }
 
    internal class YFB : VEB
    {
        public YFB() { }
 
        public Size Resolution;
    }
    #endregion
 
    #region Ringtones
 
    internal class ZFB
    {
        public ZFB() { }
 
        public AGB[] Ringtones;
    }
 
    internal class AGB : VEB
    {
        public AGB() { }
 
        public ZCI Type;
    }
    #endregion
 
    #region VoiceMemos
 
    internal class BGB
    {
        public BGB() { }
 
        public CGB[] Recordings;
    }
 
    internal class CGB : VEB
    {
        public CGB() { }
    }
    #endregion
 
    #region Voicemails
 
    internal class DGB
    {
        public DGB() { }
 
        public EGB[] Voicemails;
    }
 
    internal class EGB : VEB
    {
        public EGB() { }
 
        public string Name;
        public string Number;
        public FFI State;
    }
    #endregion
 
    #region Sandbox
 
    internal class FGB
    {
        public FGB() { }
 
        public GGB[] Apps;
    }
 
    /// <summary>
    /// App sandbox record; Documents holds HGB entries, which add nothing to TEB.
    /// </summary>
    internal class GGB : REB
    {
        public GGB() { }
 
        public int Id;
        public string AppId;
        public string AppName;
        public string SandBoxName;
        public string RootPath;
        public HGB[] Documents;
    }
 
    internal class HGB : TEB
    {
        public HGB() { }
    }
    #endregion
}
