/*
 * Stores the fade-in and fade-out lengths for IFadeParams and keeps a reference to its owning XQM.
 */
namespace A {
  public class LRM : IFadeParams {
    private XQM owner;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]private double fadeInLength;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]private double fadeOutLength;

    public LRM(XQM owner) {
      this.owner = owner;
    }

    public double FadeInLength {
      get { return fadeInLength; }
      set { fadeInLength = value; }
    }

    public double FadeOutLength {
      get { return fadeOutLength; }
      set { fadeOutLength = value; }
    }

    /// <summary>
    /// True only when both lengths are exactly zero. For example, 0 and 0.5 give false, and so does
    /// any negative value.
    /// </summary>
    public bool I {
      get { return FadeInLength == 0 && FadeOutLength == 0; }
    }
  }
}
