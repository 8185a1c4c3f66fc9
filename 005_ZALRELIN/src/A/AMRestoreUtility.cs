/*
 * Declares exception types: FSX carries a caller message, CSX a fixed one, and DXX prefixes its
 * message.
 */
namespace A
{
  using System;

  public class FSX : Exception
  {
    public FSX(string msg) : base(msg) { }
  }

  public class CSX : Exception
  {
    public CSX() : base(MXX.I(42081)) { }
  }

  public class DXX : FSX
  {
    public DXX(string msg) : base(string.Concat(MXX.I(42197), msg)) { }
  }
}	// End namespace A
