/*
 * Works out where a thumbnail is drawn, or which part of the source is used, by changing at most
 * one of the two rectangles by reference, depending on the size mode.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    static class PhotoDBHelper
    {
        public static void CalcClipRect(ref Rectangle sourceRect, ref Rectangle targetRect, ThumbSizeMode sizeMode)
        {
            switch (sizeMode)
            {
                // Fit keeps the whole source and shrinks the target to the source's aspect ratio,
                // centred. For example, source 400x300 into target 100x100: the ratio 0.75 is not
                // above 1, so the scale 0.25 gives height 75, and the target becomes (X, Y+12,
                // 100, 75).
                case ThumbSizeMode.Fit:
                    double sourceRate = (double)sourceRect.Height / (double)sourceRect.Width;
                    if (sourceRate > ((double)targetRect.Height / (double)targetRect.Width))
                    {
                        sourceRate = (double)targetRect.Height / (double)sourceRect.Height;

                        int destWidth = (int)(sourceRect.Width * sourceRate);
                        targetRect = new Rectangle(targetRect.X + (targetRect.Width - destWidth) / 2, targetRect.Y, destWidth, targetRect.Height);
                    }
                    else
                    {
                        sourceRate = (double)targetRect.Width / (double)sourceRect.Width;

                        int destHeight = (int)(sourceRect.Height * sourceRate);
                        targetRect = new Rectangle(targetRect.X, targetRect.Y + (targetRect.Height - destHeight) / 2, targetRect.Width, destHeight);
                    }
                    break;
                // Adjust keeps the target and crops the source to the target's aspect ratio. For
                // example, source 400x300 with target 100x100: destRate is 1 and the source ratio
                // is 0.75, so height is 300 and the source becomes (50, Y, 300, 300).
                case ThumbSizeMode.Adjust:
                    double destRate = (double)targetRect.Height / (double)targetRect.Width;
                    if ((double)sourceRect.Height / (double)sourceRect.Width > destRate)
                    {
                        int width = (int)(sourceRect.Width * destRate);
                        sourceRect = new Rectangle(sourceRect.X, (sourceRect.Height - width) / 2, sourceRect.Width, width);
                    }
                    else
                    {
                        int height = (int)(sourceRect.Height / destRate);
                        sourceRect = new Rectangle((sourceRect.Width - height) / 2, sourceRect.Y, height, sourceRect.Height);
                    }
                    break;
                // Any other mode leaves both rectangles unchanged.
                default:
                    break;
            }
        }
    }
}
