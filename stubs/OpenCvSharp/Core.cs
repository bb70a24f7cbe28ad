// Stand-in for OpenCvSharp 2.x: managed replacement of the members this suite calls.
// Images are 8-bit pixel buffers (1, 3 or 4 interleaved channels, BGR(A) order, no row padding).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp
{
    public enum BitDepth { U8 = 8 }
    public enum MatrixType { U8C1 = 0, F32C1 = 5, U8C3 = 16, U8C4 = 24 }
    public enum ColorConversion { BgrToGray = 6, RgbToGray = 7, BgraToGray = 10 }
    public enum SmoothType { Median = 3 }
    [Flags] public enum ThresholdType { Binary = 0, BinaryInv = 1, Otsu = 8 }
    public enum AdaptiveThresholdType { MeanC = 0, GaussianC = 1 }
    public enum LoadMode { Unchanged = -1 }
    public enum ImageEncodingParam { PngCompression = 16 }

    public struct CvSize
    {
        public int Width, Height;
        public CvSize(int width, int height) { Width = width; Height = height; }
    }

    /// <summary>Structuring element; null means the 3x3 rectangle.</summary>
    public class IplConvKernel { }

    public class IplImage : IDisposable
    {
        public readonly int Width, Height, NChannels;
        public byte[] Data;

        /// <summary>
        /// The depth argument is ignored: every image here holds one byte per channel, whereas a
        /// real IplImage allocates by the depth given.
        /// </summary>
        public IplImage(CvSize size, BitDepth depth, int channels)
        {
            Width = size.Width; Height = size.Height; NChannels = channels;
            Data = new byte[Width * Height * channels];
        }

        public CvSize Size { get { return new CvSize(Width, Height); } }
        /// <summary>
        /// Rows here carry no padding, so the step is exactly Width * NChannels; a real IplImage
        /// pads each row to a multiple of 4 bytes, so code that treats the step as the packed row
        /// width only holds in this stub.
        /// </summary>
        public int WidthStep { get { return Width * NChannels; } }
        public MatrixType ElemType { get { return NChannels == 1 ? MatrixType.U8C1 : NChannels == 3 ? MatrixType.U8C3 : MatrixType.U8C4; } }

        public static IplImage FromBitmap(Bitmap bitmap) { return BitmapConverter.ToIplImage(bitmap); }
        public Bitmap ToBitmap() { return BitmapConverter.ToBitmap(this); }
        public void Dispose() { Data = null; }
    }

    public class CvMat
    {
        public readonly int Rows, Cols;
        public readonly float[] Values;
        public CvMat(int rows, int cols, MatrixType type, float[] elements) { Rows = rows; Cols = cols; Values = elements; }
    }

    public static class BitmapConverter
    {
        /// <summary>Indexed bitmaps become 1 channel (gray of the palette), 24 bpp 3 channels (BGR), 32 bpp 4 (BGRA), others 3.</summary>
        public static IplImage ToIplImage(Bitmap src)
        {
            int w = src.Width, h = src.Height;
            PixelFormat pf = src.PixelFormat;
            if ((pf & PixelFormat.Indexed) != 0)
            {
                int bpp = Image.GetPixelFormatSize(pf), mask = (1 << bpp) - 1;
                Color[] pal = src.Palette.Entries;
                var lut = new byte[256];
                for (int i = 0; i < pal.Length && i < 256; i++) lut[i] = Gray(pal[i].B, pal[i].G, pal[i].R);
                var img = new IplImage(new CvSize(w, h), BitDepth.U8, 1);
                BitmapData bd = src.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, pf);
                var row = new byte[Math.Abs(bd.Stride)];
                for (int y = 0; y < h; y++)
                {
                    Marshal.Copy(bd.Scan0 + y * bd.Stride, row, 0, row.Length);
                    for (int x = 0; x < w; x++)
                    {
                        int bit = x * bpp;
                        img.Data[y * w + x] = lut[(row[bit >> 3] >> (8 - bpp - (bit & 7))) & mask];
                    }
                }
                src.UnlockBits(bd);
                return img;
            }
            if (pf == PixelFormat.Format24bppRgb) return Copy(src, 3, pf);
            if (pf == PixelFormat.Format32bppArgb || pf == PixelFormat.Format32bppRgb || pf == PixelFormat.Format32bppPArgb)
                return Copy(src, 4, pf);
            using (var tmp = new Bitmap(w, h, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(tmp)) g.DrawImage(src, 0, 0, w, h);
                return Copy(tmp, 3, PixelFormat.Format24bppRgb);
            }
        }

        private static IplImage Copy(Bitmap src, int ch, PixelFormat pf)
        {
            var img = new IplImage(new CvSize(src.Width, src.Height), BitDepth.U8, ch);
            BitmapData bd = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, pf);
            for (int y = 0; y < img.Height; y++)
                Marshal.Copy(bd.Scan0 + y * bd.Stride, img.Data, y * img.WidthStep, img.WidthStep);
            src.UnlockBits(bd);
            return img;
        }

        /// <summary>1 channel gives an 8 bpp gray-palette bitmap, 3 channels 24 bpp, 4 channels 32 bpp ARGB.</summary>
        public static Bitmap ToBitmap(IplImage img)
        {
            PixelFormat pf = img.NChannels == 1 ? PixelFormat.Format8bppIndexed
                : img.NChannels == 3 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            var bmp = new Bitmap(img.Width, img.Height, pf);
            if (img.NChannels == 1)
            {
                ColorPalette pal = bmp.Palette;
                for (int i = 0; i < 256; i++) pal.Entries[i] = Color.FromArgb(i, i, i);
                bmp.Palette = pal;
            }
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, img.Width, img.Height), ImageLockMode.WriteOnly, pf);
            for (int y = 0; y < img.Height; y++)
                Marshal.Copy(img.Data, y * img.WidthStep, bd.Scan0 + y * bd.Stride, img.WidthStep);
            bmp.UnlockBits(bd);
            return bmp;
        }

        internal static byte Gray(int b, int g, int r) { return (byte)((b * 1868 + g * 9617 + r * 4899 + 8192) >> 14); }
    }
}
