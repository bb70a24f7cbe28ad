// Stand-in for OpenCvSharp 2.x: managed replacement of the Cv functions this suite calls,
// working on 8-bit IplImage pixel buffers.
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using FreeImageAPI;

namespace OpenCvSharp
{
    public static partial class Cv
    {
        /// <summary>Colour to 1-channel gray (weights 0.299 R, 0.587 G, 0.114 B).</summary>
        public static void CvtColor(IplImage src, IplImage dst, ColorConversion code)
        {
            int n = src.NChannels, rIdx = code == ColorConversion.RgbToGray ? 0 : 2;
            byte[] s = src.Data, d = dst.Data;
            int count = src.Width * src.Height;
            if (n == 1) { Array.Copy(s, d, count); return; }
            for (int i = 0, p = 0; i < count; i++, p += n)
                d[i] = BitmapConverter.Gray(s[p + 2 - rIdx], s[p + 1], s[p + rIdx]);
        }

        /// <summary>Median filter (3x3 unless size says otherwise), border pixels replicated.</summary>
        public static void Smooth(IplImage src, IplImage dst, SmoothType type, int size = 3)
        {
            int w = src.Width, h = src.Height, n = src.NChannels, r = size / 2;
            byte[] s = src.Data, o = new byte[s.Length];
            var win = new byte[size * size];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    for (int c = 0; c < n; c++)
                    {
                        int k = 0;
                        for (int dy = -r; dy <= r; dy++)
                        {
                            int yy = Math.Min(h - 1, Math.Max(0, y + dy));
                            for (int dx = -r; dx <= r; dx++)
                                win[k++] = s[(yy * w + Math.Min(w - 1, Math.Max(0, x + dx))) * n + c];
                        }
                        for (int i = 1; i < k; i++)
                            for (int j = i; j > 0 && win[j - 1] > win[j]; j--) { byte t = win[j]; win[j] = win[j - 1]; win[j - 1] = t; }
                        o[(y * w + x) * n + c] = win[k / 2];
                    }
            Buffer.BlockCopy(o, 0, dst.Data, 0, o.Length);
        }

        /// <summary>Fixed-level threshold of a 1-channel image; with Otsu the level is chosen from the histogram. Returns the level.</summary>
        public static double Threshold(IplImage src, IplImage dst, double threshold, double maxValue, ThresholdType type)
        {
            byte[] s = src.Data, d = dst.Data;
            if ((type & ThresholdType.Otsu) != 0) threshold = Otsu(s);
            bool inv = (type & ThresholdType.BinaryInv) != 0;
            byte hi = (byte)Math.Min(255, Math.Round(maxValue));
            for (int i = 0; i < s.Length; i++)
                d[i] = (s[i] > threshold) != inv ? hi : (byte)0;
            return threshold;
        }

        private static int Otsu(byte[] s)
        {
            var hist = new long[256];
            foreach (byte v in s) hist[v]++;
            double total = s.Length, sum = 0;
            for (int i = 0; i < 256; i++) sum += i * (double)hist[i];
            double w0 = 0, sum0 = 0, best = -1;
            int level = 0;
            for (int t = 0; t < 256; t++)
            {
                w0 += hist[t]; sum0 += t * (double)hist[t];
                double w1 = total - w0;
                if (w0 == 0 || w1 == 0) continue;
                double m0 = sum0 / w0, m1 = (sum - sum0) / w1;
                double between = w0 * w1 * (m0 - m1) * (m0 - m1);
                if (between > best) { best = between; level = t; }
            }
            return level;
        }

        /// <summary>Per-pixel threshold: the (Gaussian-weighted or plain) mean of the blockSize neighbourhood minus param1.</summary>
        public static void AdaptiveThreshold(IplImage src, IplImage dst, double maxValue, AdaptiveThresholdType adaptiveMethod,
            ThresholdType thresholdType, int blockSize = 3, double param1 = 5)
        {
            int w = src.Width, h = src.Height, r = blockSize / 2;
            var k = new double[blockSize];
            double sigma = 0.3 * ((blockSize - 1) * 0.5 - 1) + 0.8, ksum = 0;
            for (int i = 0; i < blockSize; i++)
            {
                k[i] = adaptiveMethod == AdaptiveThresholdType.GaussianC ? Math.Exp(-(i - r) * (i - r) / (2 * sigma * sigma)) : 1;
                ksum += k[i];
            }
            for (int i = 0; i < blockSize; i++) k[i] /= ksum;
            byte[] s = src.Data;
            var tmp = new double[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    double a = 0;
                    for (int i = 0; i < blockSize; i++) a += k[i] * s[y * w + Math.Min(w - 1, Math.Max(0, x + i - r))];
                    tmp[y * w + x] = a;
                }
            bool inv = (thresholdType & ThresholdType.BinaryInv) != 0;
            byte hi = (byte)Math.Min(255, Math.Round(maxValue));
            var o = new byte[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    double a = 0;
                    for (int i = 0; i < blockSize; i++) a += k[i] * tmp[Math.Min(h - 1, Math.Max(0, y + i - r)) * w + x];
                    o[y * w + x] = (s[y * w + x] > Math.Round(a) - param1) != inv ? hi : (byte)0;
                }
            Buffer.BlockCopy(o, 0, dst.Data, 0, o.Length);
        }

        /// <summary>Correlates each channel with the kernel (anchor at its centre, border reflected as in OpenCV's default), saturating to 0..255.</summary>
        public static void Filter2D(IplImage src, IplImage dst, CvMat kernel)
        {
            int w = src.Width, h = src.Height, n = src.NChannels, kr = kernel.Rows, kc = kernel.Cols, ay = kr / 2, ax = kc / 2;
            byte[] s = src.Data, o = new byte[s.Length];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    for (int c = 0; c < n; c++)
                    {
                        double a = 0;
                        for (int i = 0; i < kr; i++)
                        {
                            int yy = Reflect101(y + i - ay, h);
                            for (int j = 0; j < kc; j++)
                            {
                                float kv = kernel.Values[i * kc + j];
                                if (kv != 0) a += kv * s[(yy * w + Reflect101(x + j - ax, w)) * n + c];
                            }
                        }
                        o[(y * w + x) * n + c] = (byte)Math.Max(0, Math.Min(255, Math.Round(a)));
                    }
            Buffer.BlockCopy(o, 0, dst.Data, 0, o.Length);
        }

        private static int Reflect101(int p, int len)
        {
            if (len == 1) return 0;
            while (p < 0 || p >= len) p = p < 0 ? -p : 2 * len - 2 - p;
            return p;
        }

        /// <summary>Erosion: each pixel becomes the minimum of its 3x3 neighbourhood (inside the image), repeated.</summary>
        public static void Erode(IplImage src, IplImage dst, IplConvKernel element, int iterations)
        {
            // The element argument is ignored: erosion here always uses the 3x3 rectangle, whereas
            // OpenCV erodes with the given kernel's shape and size when it is not null.
            int w = src.Width, h = src.Height, n = src.NChannels;
            byte[] cur = (byte[])src.Data.Clone();
            for (int it = 0; it < iterations; it++)
            {
                var o = new byte[cur.Length];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        for (int c = 0; c < n; c++)
                        {
                            byte m = 255;
                            for (int yy = Math.Max(0, y - 1); yy <= Math.Min(h - 1, y + 1); yy++)
                                for (int xx = Math.Max(0, x - 1); xx <= Math.Min(w - 1, x + 1); xx++)
                                    m = Math.Min(m, cur[(yy * w + xx) * n + c]);
                            o[(y * w + x) * n + c] = m;
                        }
                cur = o;
            }
            Buffer.BlockCopy(cur, 0, dst.Data, 0, cur.Length);
        }

        /// <summary>Loads any format the native FreeImage reads (JPEG 2000 included): gray stays 1 channel, the rest becomes BGR.</summary>
        public static IplImage LoadImage(string filename, LoadMode flags)
        {
            // The flags argument is ignored; unlike OpenCV's Unchanged mode, which keeps an alpha
            // channel and the source depth, any image that is not 8-bit gray becomes 24-bit BGR
            // here, so alpha is dropped.
            FIBITMAP dib = FreeImage.LoadEx(filename);
            if (dib.IsNull) return null;
            bool gray = FreeImage.GetBPP(dib) == 8 && FreeImage.GetColorType(dib) == FREE_IMAGE_COLOR_TYPE.FIC_MINISBLACK;
            if (!gray && FreeImage.GetBPP(dib) != 24) { FIBITMAP c24 = FreeImage.ConvertTo24Bits(dib); FreeImage.Unload(dib); dib = c24; }
            var img = new IplImage(new CvSize((int)FreeImage.GetWidth(dib), (int)FreeImage.GetHeight(dib)), BitDepth.U8, gray ? 1 : 3);
            for (int y = 0; y < img.Height; y++)
                Marshal.Copy(FreeImage.GetScanLine(dib, img.Height - 1 - y), img.Data, y * img.WidthStep, img.WidthStep);
            FreeImage.Unload(dib);
            return img;
        }

        /// <summary>Saves through System.Drawing, the format from the file extension (PNG unless .jpg/.bmp/.tif).</summary>
        public static int SaveImage(string filename, IplImage image, int[] prms)
        {
            // Parameters in prms, such as PngCompression, are ignored, and an extension that
            // OpenCV would reject for want of a writer is saved as PNG here instead.
            string ext = Path.GetExtension(filename).ToLowerInvariant();
            ImageFormat f = ext == ".jpg" || ext == ".jpeg" ? ImageFormat.Jpeg : ext == ".bmp" ? ImageFormat.Bmp
                : ext == ".tif" || ext == ".tiff" ? ImageFormat.Tiff : ImageFormat.Png;
            using (var bmp = image.ToBitmap()) bmp.Save(filename, f);
            // The result is always 1 in this stub, whatever happened; a failed save shows up only
            // as an exception from Bitmap.Save.
            return 1;
        }
    }
}
