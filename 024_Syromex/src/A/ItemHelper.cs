namespace A
{
  using System;
  using System.Xml;

  #region Using Directives

  #endregion
  /// <summary>
  /// Defines DateTime class.
  /// </summary>
  public static class ItemHelper
  {
    /// <summary>
    /// Read local time.
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <param name="index">The index.</param>
    /// <param name="endian">Byte ordering.</param>
    public static DateTime ReadLocalTime(byte[] buffer, int index, BHH endian)
    {
      // The time is stored as a 32-bit unsigned value and returned with Kind Local.
      return JJH.I((long)CHH.ej(buffer, index, endian), DateTimeKind.Local);
    }

    /// <summary>
    /// Write local time.
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <param name="index">The index.</param>
    /// <param name="value">The value to write.</param>
    /// <param name="endian">>Byte ordering.</param>
    public static void WriteLocalTime(byte[] buffer, int index, DateTime value, BHH endian)
    {
      // A value that BMH.I matches to DateTime.MinValue is stored as 0. ToLocalTime leaves a Local
      // value unchanged but treats an Unspecified one as UTC. DateTime.Now is therefore stored as
      // is, while an Unspecified value shifts by the machine's UTC offset.
      DHH.I(buffer, index, BMH.I(value, System.DateTime.MinValue) ? (uint)0 : (uint)JJH.Z(value.ToLocalTime()), endian);
    }

    /// <summary>
    /// Read UTC time.
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <param name="index">The index.</param>
    /// <param name="endian">Byte ordering.</param>
    public static DateTime ReadUtcTime(byte[] buffer, int index, BHH endian)
    {
      return JJH.I((long)CHH.ej(buffer, index, endian), DateTimeKind.Utc);
    }

    /// <summary>
    /// Write UTC time.
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <param name="index">The index.</param>
    /// <param name="value">The value to write.</param>
    /// <param name="endian">Byte ordering.</param>
    public static void WriteUtcTime(byte[] buffer, int index, DateTime value, BHH endian)
    {
      // The same rule applies for UTC: ToUniversalTime treats an Unspecified value as local before
      // it is stored.
      DHH.I(buffer, index, BMH.I(value, System.DateTime.MinValue) ? (uint)0 : (uint)JJH.Z(value.ToUniversalTime()), endian);
    }

    /// <summary>
    /// 从PC备份媒体库：引导路径
    /// </summary>
    public static void MapBackupPaths(VIH library)
    {
    }

    /// <summary>
    /// Dump hex of the node object.
    /// </summary>
    /// <param name="parent">The root of object.</param>
    /// <param name="index">The start index.</param>
    /// <param name="length">The byte count to read.</param>
    /// <param name="name">The element name.</param>
    /// <param name="value">The object.</param>
    public static void DumpValue(XmlElement parent, int index, int length, string name, object value)
    {
      XmlElement root = parent.OwnerDocument.CreateElement(name);
      XmlNode node = parent.AppendChild(root);
      // Offsets are reported 12 higher than the buffer index, so SongId at 116 is reported as 128.
      // A null value throws at the ToString call below.
      root.SetAttribute(NJH.I(2770), (index + 12).ToString(NJH.I(2783)));
      root.SetAttribute(NJH.I(2788), length.ToString(NJH.I(2783)));
      root.InnerText = value.ToString();
    }

    /// <summary>
    /// Dump hex of the node object.
    /// </summary>
    /// <param name="parent">The root of object.</param>
    /// <param name="index">The start index.</param>
    /// <param name="length">The byte count to read.</param>
    /// <param name="buffer">The buffer.</param>
    public static void DumpBytes(XmlElement parent, int index, int length, byte[] buffer)
    {
      XmlElement root = parent.OwnerDocument.CreateElement(NJH.I(2801));
      parent.AppendChild(root);
      // This uses the same 12-byte shift as DumpValue.
      root.SetAttribute(NJH.I(2770), (index + 12).ToString(NJH.I(2783)));
      root.SetAttribute(NJH.I(2788), length.ToString(NJH.I(2783)));
      root.InnerText = JJH.I(buffer, index, length);
    }
  }
}
