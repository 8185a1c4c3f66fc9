using System.Drawing;

namespace A
{
    /// <summary>
    /// A picture's size in pixels.
    /// </summary>
    public interface IPictureDimensions
    {
        Size QM { get; }
    }
}
