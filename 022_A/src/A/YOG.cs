/*
 * Reconciles the aspect ratios of two rectangles: mode ZOG.Z crops the source in place to the
 * target's height-to-width ratio, mode ZOG.I replaces the target with the largest centred box
 * inside it that keeps the source's ratio, and any other mode leaves both unchanged.
 */
namespace A
{
    using System.Data.SQLite;
    using System.Drawing;

    using MediaTagLib;
    using WUL.Multimedia;
    using WUL.Utilities;
    using ZALRELIN.Device;
    internal static class YOG
    {
        public static void I(ref Rectangle source, ref Rectangle target, ZOG mode)
        {
            if (mode == ZOG.Z)
            {
                Rectangle cropped;
                double targetRatio = (double)target.Height / (double)target.Width;
                int height, width;
                // Example: a 400x300 source and a 100x100 target give a target ratio of 1.0;
                // 300/400 = 0.75 is not greater, so width = 300 and the crop becomes (50,
                // source.Y, 300, 300), centred horizontally.
                if ((double)source.Height / (double)source.Width > targetRatio)
                {
                    height = (int)(source.Width * targetRatio);
                    cropped = new Rectangle(source.X, (source.Height - height) / 2, source.Width, height);
                }
                else
                {
                    width = (int)(source.Height / targetRatio);
                    cropped = new Rectangle((source.Width - width) / 2, source.Y, width, source.Height);
                }
                source = cropped;
            }
            else if (mode == ZOG.I)
            {
                Rectangle fitted;
                double scale = (double)source.Height / (double)source.Width;
                // Example: a 400x300 source fitted into a 100x100 target at (0,0): 0.75 is not
                // above 1.0, so scale = 0.25, the height is 75 and the target becomes (0, 12, 100,
                // 75), centred vertically with integer division.
                if (scale > (double)target.Height / (double)target.Width)
                {
                    scale = (double)target.Height / (double)source.Height;
                    int fittedWidth = (int)(source.Width * scale);
                    fitted = new Rectangle(target.X + (target.Width - fittedWidth) / 2, target.Y, fittedWidth, target.Height);
                }
                else 
                {
                    scale = (double)target.Width / (double)source.Width;
                    int fittedHeight = (int)(source.Height * scale);
                    fitted = new Rectangle(target.X, target.Y + (target.Height - fittedHeight) / 2, target.Width, fittedHeight);
                }
                target = fitted;
            }
        }
    }
}
