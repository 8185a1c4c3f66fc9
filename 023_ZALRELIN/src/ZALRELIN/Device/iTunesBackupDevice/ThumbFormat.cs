/*
 * Describes one thumbnail layout: the image size, the inset and border around it, the pixel
 * format, and extra bytes per slot. The computed properties turn these into byte lengths for the
 * image and for its slot. CropRect gives where the image sits inside the slot, and
 * GetPixelFormatBitCount supplies the bits per pixel for the byte lengths.
 */
using System.Drawing;
using System.Drawing.Imaging;
using dalnoMex;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    public class ThumbFormat
    {
        public int id;
        public int width;
        public int height;
        public Padding inset;
        public Padding border;
        public Color borderColor;
        public ThumbSizeMode sizeMode;
        public PixelFormat pixelFormat;
        public bool separateFile;
        /// <summary>
        /// Extra bytes appended after each slot's pixels; BlockLength adds them on.
        /// </summary>
        public int stuffLength;

        /// <summary>
        /// 缩略图插槽宽度
        /// </summary>
        /// <remarks>一个图像占用的 block 的数量,插槽=1*图像宽度</remarks>
        public int BlockWidth
        {
            get { return width + inset.Horizontal + border.Horizontal; }
        }

        /// <summary>
        /// 缩略图插槽高度
        /// </summary>
        /// <remarks>一个图像占用的 block 的数量,插槽=1*图像高度</remarks>
        public int BlockHeight
        {
            get { return height + inset.Vertical + border.Vertical; }
        }

        /// <summary>
        /// 缩略图插槽大小
        /// </summary>
        /// <remarks>插槽=1*图像大小</remarks>
        public int BlockImageLength
        {
            // Bits are multiplied before dividing by 8, so a 130x130 slot at 16 bits gives
            // 130*130*16/8 = 33800 bytes. Integer division drops any fraction at 1 or 4 bits.
            get { return (BlockWidth * BlockHeight * GetPixelFormatBitCount(pixelFormat) / 8); }
        }

        /// <summary>
        /// 缩略图大小
        /// </summary>
        public int ImageLength
        {
            // Same as the slot length but without inset and border; for example, 120x120 at 32
            // bits gives 57600 bytes.
            get { return (height * width * GetPixelFormatBitCount(pixelFormat) / 8); }
        }

        public int BlockLength
        {
            get { return BlockImageLength + stuffLength; }
        }
        
        /// <summary>
        /// 原始图像的裁剪区域
        /// </summary>
        /// <remarks>原始图像经过缩略图处理后，填充到缩略图插槽内，ThumbFormat.CropRect就是原始图像在缩略图插槽内的区域</remarks>
        public Rectangle CropRect
        {
            // The image's top-left corner is offset by the left and top of both inset and border,
            // so it lands inside the slot's padding.
            get { return new Rectangle(inset.Left + border.Left, inset.Top + border.Top, width, height); }
        }

        /// <summary>
        /// Formats with no fixed bit depth, including flag values and unlisted ones, return 0. That
        /// makes every length built from them zero, apart from stuffLength.
        /// </summary>
        int GetPixelFormatBitCount(PixelFormat pixelFormat)
        {
            switch (pixelFormat)
            {
                case PixelFormat.Max:
                case PixelFormat.Indexed:
                case PixelFormat.Gdi:
                case PixelFormat.Undefined:
                case PixelFormat.PAlpha:
                case PixelFormat.Extended:
                    return 0;
                case PixelFormat.Format1bppIndexed:
                    return 1;
                case PixelFormat.Format4bppIndexed:
                    return 4;
                case PixelFormat.Format16bppArgb1555:
                case PixelFormat.Format16bppGrayScale:
                case PixelFormat.Format16bppRgb555:
                case PixelFormat.Format16bppRgb565:
                    return 16;
                case PixelFormat.Format24bppRgb:
                    return 24;
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppArgb:
                    return 32;
                case PixelFormat.Alpha:
                case PixelFormat.Canonical:
                    return 32;
                case PixelFormat.Format48bppRgb:
                    return 48;
                case PixelFormat.Format64bppPArgb:
                case PixelFormat.Format64bppArgb:
                    return 64;
                case PixelFormat.Format8bppIndexed:
                    return 8;
                default:
                    return 0;
            }
        } 
     }
}
