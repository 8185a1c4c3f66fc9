/*
 * Holds device information for an XZ owner and its WZ entry: identity, OS, hardware and battery
 * fields plus a property bag. Loading reads stored values through owner.b, replaces the property
 * bag, passes the values to ARK with this object, and raises LU with the outcome. Saving writes
 * the object through owner.RC. Creation and write times fall back to the entry's times until they
 * differ from the construction instant.
 */
using ZALRELIN.Device;

namespace A
{
internal class  UBB :YEB, OWH, HHK, ICommittable, PWH, QWH, ISyncVersioned
  {
    private const string DeviceInfoFile="DeviceInfo.list";
    protected  MTB properties=new MTB();
    private  XZ owner;
    private  WZ entry;
    private System.DateTime createdAt;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private  VWH batteryStatus;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private  ZGK syncState;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private  int syncVersion;
    public  void GU(SUD info) {}
    /// <summary>
    /// createdAt and both time properties get the same instant, which RB and SB use to tell whether
    /// the times were ever changed.
    /// </summary>
    public  UBB(XZ owner,WZ entry) { this.owner=owner; this.entry=entry;
      Model=string.Empty;
      Manufacturer=string.Empty;
      System.DateTime now;
      createdAt=
        now=System.DateTime.Now;
      CreationTime=LastWriteTime=now;
    }
    /// <summary>
    /// Copies every field from an OWH source and replaces the property bag with the source's
    /// entries. OSPlatform comes from JU when the source is a UBB, because KU on a UBB always
    /// returns Windows_xp.
    /// </summary>
    public  virtual void ND(object source)
    { OWH V=source as OWH;
      if(V!=null)
      { DisplayName=V.DisplayName;
	CustomName=V.CustomName;
	Manufacturer=V.Manufacturer;
        Brand=V.Brand;
        Model=V.Model;
	Carrier=V.Carrier;
	PhoneNumber=V.PhoneNumber;
	SerialNumber=V.SerialNumber;
        WiFiAddress=V.WiFiAddress;
        IMEI=V.IMEI;
        IMSI=V.IMSI;
	OSPlatform=(source is UBB)?((UBB)source).JU:V.KU;
	OSVersion=V.OSVersion;
	IU=V.IU;
	FirmwareVersion=V.FirmwareVersion;
	ScreenSize=V.ScreenSize;
        Language=V.Language;
        Country=V.Country;
        Baseband=V.Baseband;
        Bootloader=V.Bootloader;
        BatteryLevel=V.BatteryLevel;
        HasRoot=V.HasRoot;
        TimeZone=V.TimeZone;
        properties.Clear();
	foreach(System.Collections.Generic.KeyValuePair<string,object> F in V.HU)
	  properties[F.Key]=F.Value;
      }
    }
    public  RWH HU { get{ return properties; } }
    public  VWH BatteryStatus { get{ return batteryStatus; } private set{ batteryStatus=value; } }
    /// <summary>
    /// The setter keeps only major and minor, so version 4.1.2 is stored as "4.1". The getter
    /// parses OSVersionCode with System.Version.
    /// </summary>
    public  System.Version IU { get{ return new System.Version(OSVersionCode); } set{ OSVersionCode=value.ToString(2); } }
    /// <summary>
    /// Builds the load task and starts it with IB.
    /// </summary>
    public IDeviceTask Z(SyncCompletedHandler handler,object state) { ITK task=NHB(handler,state); task.IB(); return task; }
    /// <summary>
    /// Returns the load task without starting it.
    /// </summary>
    public  ITK NHB(SyncCompletedHandler handler,object state) { ITK task=new ITK(NHB,null,handler,state); return task; }
    /// <summary>
    /// Runs as the load task. When file.Z holds, the stream is parsed, the property bag is replaced
    /// with one built from the parsed values, and ARK.I receives those values, this object and
    /// typeof(UBB). The finally block disposes the stream. SyncState records the outcome, and LU
    /// receives it through the args from VF.
    /// </summary>
    private bool NHB(ITK task,object state)
    {
KZ file=owner.b.KB(KHB.I(960));
if(file.Z)
{
System.IO.Stream stream=file.EB();
try
{
TQK values=TQK.I(stream);
properties=new MTB(values);

ARK reader=new ARK();
reader.I(values,this,typeof(UBB));
}
finally
{ if(stream!=null) { stream.Dispose(); }
}
SyncState=ZGK.Success;
}
else SyncState=ZGK.Failed;

bool success=(SyncState==ZGK.Success);
XQ(((KTK)task).VF(success));
return success;
    }
    private void XQ(SyncCompletedEventArgs args)
    { SyncCompletedHandler handler=LU;
      if(handler!=null)
        handler(this, args);
    }
    private void MAB(System.EventArgs args)
    { System.EventHandler handler=MU;
      if(handler!=null)
	handler(this,args);
    }
    /// <summary>
    /// Builds and starts a save task that runs TU.
    /// </summary>
    public IDeviceTask AB(SyncCompletedHandler handler,object state) { ITK task=new ITK(TU,null,handler,state); task.IB(); return task; }
    private bool TU(ITK task,object state)
    {
      try
      { LastWriteTime=System.DateTime.Now;
        return owner.RC.kl(KHB.I(960),typeof(UBB),this);
      }
      catch(System.Exception E)
      { System.Diagnostics.Trace.WriteLine(string.Format(KHB.I(991),E.Message));
        return false;
      }
    }
    public  ZGK SyncState { get{ return syncState; } private set{ syncState=value; } }
    public  int SyncVersion { get{ return syncVersion; } private set{ syncVersion=value; } }
    public  TUD JU { get{ return OSPlatform; } set{ OSPlatform=value; } }
    /// <summary>
    /// Always returns Windows_xp; assignments are ignored.
    /// </summary>
    public  TUD KU { get{ return TUD.Windows_xp; } set{} }
    public  AHK CB { get{ return AHK.Bits32|AHK.Bits64; } }
    public  event SyncCompletedHandler LU;
    public  event System.EventHandler MU;
    /// <summary>
    /// Subscriptions to NU are discarded.
    /// </summary>
    public  event SWH NU { add{} remove{} }

    public  string LB { get{ return entry.LB; } set{ entry.LB = value; } }
    /// <summary>
    /// While CreationTime still equals createdAt, the entry's RB is returned instead, so a freshly
    /// built object reports the entry's time.
    /// </summary>
    public  System.DateTime RB
    { get
      { System.DateTime time=CreationTime;
        if(time==createdAt) time=entry.RB;
        return time;
      }
    }
    public  System.DateTime SB
    { get
      { System.DateTime time=LastWriteTime;
          if(time==createdAt) time=entry.SB;
        return time;
      }
    }
    public  void GF() { entry.GF(); }
  }
}
