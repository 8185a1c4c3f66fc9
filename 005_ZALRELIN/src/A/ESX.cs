namespace A
{
  using System;

  /// <summary>
  /// Exception that carries only a message, with no inner exception or error code.
  /// </summary>
  public class ESX : Exception
  {

    /// <summary>
    /// Contructor
    /// </summary>
    /// <param name="msg"></param>
    public ESX(string msg)
      : base(msg)
    {
    }

  }	// End class ESX : Exception
}	// End namespace A
