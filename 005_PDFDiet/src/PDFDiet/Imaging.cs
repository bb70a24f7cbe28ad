/*
 * Stateless helpers for bitmap work on the GDI+ and WPF side. They map bit depths and GDI+ codec
 * descriptions to WPF pixel formats and encoder types, look up installed encoders, extensions and
 * MIME types, and zero-pad page numbers. They also copy rectangles out of bitmaps, load bitmaps
 * without holding on to the stream, and map angles to rotations. The conversion methods re-encode
 * image files through FreeImage and return false on any exception. The codec lookups all scan
 * ImageCodecInfo.GetImageEncoders, so they only see formats that have an installed encoder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using FreeImageAPI;
using OpenCvSharp;
using OpenCvSharp.CPlusPlus;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace PDFDiet
{
    /// <summary>
    /// 图像处理类
    /// </summary>
    public static class Imaging
    {
        /// <summary>
        /// 获取WPF的色深信息
        /// </summary>
        /// <param name="bitdepth"></param>
        /// <returns></returns>
        public static System.Windows.Media.PixelFormat GetPixelFormat(int bitdepth)
        {
            // Only depths 1, 4, 8 and 16 get their own format; every other value, including 24 and
            // 32, falls through to Rgb24.
            if (bitdepth == 1)
                return System.Windows.Media.PixelFormats.BlackWhite;
            if (bitdepth == 4)
                return System.Windows.Media.PixelFormats.Indexed4;
            if (bitdepth == 8)
                return System.Windows.Media.PixelFormats.Indexed8;
            if (bitdepth == 16)
                return System.Windows.Media.PixelFormats.Gray16;

            return System.Windows.Media.PixelFormats.Rgb24;
        }

        /// <summary>
        /// 获取encoder类型
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static Type GetEncoderType(System.Drawing.Imaging.ImageCodecInfo info)
        {
            // The comparison is exact and case-sensitive, so any other description, "JPEG"
            // included, gets the JPEG encoder type.
            if ("BMP".Equals(info.FormatDescription))
                return typeof(System.Windows.Media.Imaging.BmpBitmapEncoder);
            if ("GIF".Equals(info.FormatDescription))
                return typeof(System.Windows.Media.Imaging.GifBitmapEncoder);
            if ("PNG".Equals(info.FormatDescription))
                return typeof(System.Windows.Media.Imaging.PngBitmapEncoder);
            if ("TIFF".Equals(info.FormatDescription))
                return typeof(System.Windows.Media.Imaging.TiffBitmapEncoder);

            return typeof(System.Windows.Media.Imaging.JpegBitmapEncoder);
        }


        /// <summary>
        /// 获取图像编码器，即各种格式图像的Encoder
        /// </summary>
        /// <param name="imageType"></param>
        /// <returns></returns>
        public static ImageCodecInfo GetImageEncoder(string imageType)
        {
            // Built-in GDI+ encoders use upper-case descriptions such as "PNG" or "JPEG", so "png"
            // matches. "jpg" finds nothing and returns null, because the description is "JPEG".
            imageType = imageType.ToUpperInvariant();
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                if (codec.FormatDescription == imageType)
                {
                    return codec;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取图像编解码信息
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
		public static ImageCodecInfo GetImageCodecInfo(Guid guid)
		{
			// Only encoders are searched, so a format that can only be decoded returns null.
			foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
			{
				if (codec.FormatID == guid)
				{
					return codec;
				}
			}

			return null;
		}

        /// <summary>
        /// 获取图像格式
        /// </summary>
        /// <param name="codec"></param>
        /// <returns></returns>
		public static ImageFormat GetImageFormat(ImageCodecInfo codec)
		{
			return new ImageFormat(codec.FormatID);
		}


        
        /// <summary>
        /// 获取图像编码器的扩展名
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
		public static string GetImageEncoderFilenameExtention(ImageCodecInfo info)
		{
			// GDI+ lists extensions such as "*.PNG"; only the first entry is kept, with the "*."
			// removed and lower-cased, giving "png".
			string[] extensions = info.FilenameExtension.Split(';');
			string ext = extensions[0].Replace("*.", "");

			return ext.ToLower();
		}

        /// <summary>
        /// 获取有效的扩展名
        /// </summary>
        /// <returns></returns>
        public static string[] GetSupportedExtentions()
        {

            List<string> list = new List<string>();
            foreach (ImageCodecInfo info in ImageCodecInfo.GetImageEncoders())
            {
                string[] ext = info.FilenameExtension.Split(';');
                foreach (string tmp in ext)
                {
                    // Only the asterisk is removed, so entries keep their dot and original case,
                    // for example ".PNG".
                    list.Add(tmp.Replace("*", ""));
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// 获取Mimetype类型
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string GetMimetypeFromFilename(string filename)
        {
            // Path.GetExtension keeps the leading dot, hence EndsWith. A name with no extension,
            // or any other extension, yields an empty string.
            string ext = Path.GetExtension(filename).ToLower();

            if (ext.EndsWith("jpg") || ext.EndsWith("jpeg"))
                return "image/jpeg";

            if (ext.EndsWith("png"))
                return "image/png";

            return "";
        }

        /// <summary>
        /// 获取格式化页码，避免如007这种数字变成了7
        /// </summary>
        /// <param name="maxpage"></param>
        /// <param name="pageNumber"></param>
        /// <returns>返回的格式化数字</returns>
        public static string GetFormattedPageNumber(int maxpage, int pageNumber)
        {

            // Every digit of maxpage becomes "0" to build a custom numeric format: maxpage 250
            // gives "000", so page 7 prints as "007". Numbers longer than the mask are printed in
            // full.
            string maxstr = Regex.Replace(maxpage.ToString(), @"\d", "0");
            return string.Format("{0:" + maxstr + "}", pageNumber);
        }

        /// <summary>
        /// 从Bitmap中获取图像的镜像,将剪切的图像剪限制在原图像中
        /// 这个算法是因为抠出来的图像和实际的图像相差了几个像素的问题
        /// </summary>
        /// <param name="srcImage">原始图像</param>
        /// <param name="rect">镜像位置</param>
        /// <returns></returns>
        public static Bitmap GetCopyImage(Bitmap srcImage, Rectangle rect)
        {

            //1、先锁定图形，并且通过Scan0将图形信息刻入到字节码中
            System.Drawing.Imaging.BitmapData srcData = srcImage.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            // LockBits asks for 24bpp RGB, so GDI+ hands back converted pixels whatever the source
            // format; rect must lie inside srcImage.
            IntPtr srcDataStart = srcData.Scan0;
            int rowSize = rect.Width * 3;
            int size = rowSize * rect.Height;
            byte[] byteArray = new byte[size];
            for (int y = 0; y < rect.Height; y++)
                Marshal.Copy(srcDataStart + y * srcData.Stride, byteArray, y * rowSize, rowSize);
            srcImage.UnlockBits(srcData);


            //2、再重新写一次截屏后的位图
            Bitmap dstBitMap = new Bitmap(rect.Width, rect.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Rectangle dstLockRect = new Rectangle(0, 0, rect.Width, rect.Height);
            System.Drawing.Imaging.BitmapData dstData = dstBitMap.LockBits(dstLockRect, System.Drawing.Imaging.ImageLockMode.WriteOnly, dstBitMap.PixelFormat);
            IntPtr dstDataStart = dstData.Scan0;
            for (int y = 0; y < rect.Height; y++)
                Marshal.Copy(byteArray, y * rowSize, dstDataStart + y * dstData.Stride, rowSize);
            dstBitMap.UnlockBits(dstData);

            return dstBitMap; //只取原图的镜像
        }

        /// <summary>
        /// 获取一块镜像图像
        /// </summary>
        /// <param name="srcImage"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static Bitmap GetRectImage(Bitmap srcImage, Rectangle rect)
        {
            Bitmap dstImage = new Bitmap(rect.Width, rect.Height, PixelFormat.Format24bppRgb);
            // The source resolution is copied only when both values are positive.
            if (srcImage.HorizontalResolution > 0 && srcImage.VerticalResolution > 0)
                dstImage.SetResolution(srcImage.HorizontalResolution, srcImage.VerticalResolution);
            Rectangle dstRect = new Rectangle(0, 0, dstImage.Width, dstImage.Height);
            using (Graphics g = Graphics.FromImage(dstImage))
            {
                // The destination and source rectangles are the same size, so the pixels are
                // copied one to one, without scaling, into a 24bpp bitmap.
                g.DrawImage(srcImage, dstRect, rect, System.Drawing.GraphicsUnit.Pixel);
            }

            return dstImage;
        }

        /// <summary>
        /// 不带信息流读取文件，避免在调试模式过久的情况下
        /// 导致的异常为：Src 位图格式不是受支持的位图格式
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static Bitmap GetBitmapData(string filename)
        {
            Bitmap dstBitmap = null;

            // The Bitmap copy constructor gives an image that no longer needs the stream, so the
            // file can be closed when the using block ends. The copy loses the resolution, which
            // is why it is set again.
            using (FileStream fs = new FileStream(filename, FileMode.Open))
            {
                using (Bitmap bitmap = (Bitmap)System.Drawing.Image.FromStream(fs))
                {
                    dstBitmap = new Bitmap(bitmap);
                    if (bitmap.HorizontalResolution > 0 && bitmap.VerticalResolution > 0)
                        dstBitmap.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                }
            }

            return dstBitmap;
        }

        /// <summary>
        /// 获取旋转的类型
        /// </summary>
        /// <param name="degree">角度</param>
        public static RotateFlipType GetRoatateFlipType(double degree)
        {
            // Accepts a window of ±5 degrees around 90, 180 and 270: 92 gives Rotate90FlipNone.
            // Anything else, such as 0, 45 or 360, means no rotation.
            if (degree >= 85 && degree <= 95)
                return RotateFlipType.Rotate90FlipNone;
            else if (degree >= 175 && degree <= 185)
                return RotateFlipType.Rotate180FlipNone;
            else if (degree >= 265 && degree <= 275)
                return RotateFlipType.Rotate270FlipNone;
            else
                return RotateFlipType.RotateNoneFlipNone;
        }

        /// <summary>
        /// 将image文件转换为tif文件
        /// </summary>
        /// <param name="srcfilename"></param>
        /// <param name="dstfilename"></param>
        /// <returns></returns>
        public static bool ImageToTIF(string srcfilename, string dstfilename)
        {
            try
            {
                using (Bitmap srcImg = new Bitmap(srcfilename))
                {
                    FREE_IMAGE_FORMAT format = FREE_IMAGE_FORMAT.FIF_TIFF;

                    // CreateFromBitmap copies the pixels into a FreeImage bitmap, so srcImg is not
                    // needed after this.
                    FIBITMAP dib = FreeImageAPI.FreeImage.CreateFromBitmap(srcImg);
                    FIBITMAP srcDib = dib;
                    // ConvertTo4Bits returns a new bitmap reduced to 16 colours; the original
                    // handle is unloaded right after to free it.
                    dib = FreeImageAPI.FreeImage.ConvertTo4Bits(dib);
                    FreeImageAPI.FreeImage.Unload(srcDib);
                    /// 可选PACKBITS、DEFLATE、LZW、NONE

                    bool saved = FreeImageAPI.FreeImage.Save(format, dib, dstfilename, FREE_IMAGE_SAVE_FLAGS.TIFF_DEFLATE);//注意此种压缩格式导致mac读不了

                    FreeImageAPI.FreeImage.Unload(dib);
                    // Clears the handle after unloading.
                    dib.SetNull();

                    return saved;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing source or an unwritable target, is reported
                // only as false.
                return false;
            }
        }

        /// <summary>
        /// 将文件转化为png格式文件
        /// </summary>
        /// <param name="srcfilename"></param>
        /// <param name="dstfilename"></param>
        /// <returns></returns>
        public static bool ImageToPNG(string srcfilename, string dstfilename)
        {
            try
            {
                using (Bitmap srcImg = new Bitmap(srcfilename))
                {
                    FREE_IMAGE_FORMAT format = FREE_IMAGE_FORMAT.FIF_PNG;

                    FIBITMAP dib = FreeImageAPI.FreeImage.CreateFromBitmap(srcImg);
                    FIBITMAP srcDib = dib;
                    dib = FreeImageAPI.FreeImage.ConvertTo4Bits(dib);
                    FreeImageAPI.FreeImage.Unload(srcDib);
                    // Same 4-bit reduction as the TIFF path, saved with the highest zlib
                    // compression level.
                    bool saved = FreeImageAPI.FreeImage.Save(format, dib, dstfilename, FREE_IMAGE_SAVE_FLAGS.PNG_Z_BEST_COMPRESSION);

                    FreeImageAPI.FreeImage.Unload(dib);
                    dib.SetNull();

                    return saved;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 将文件转化为JP2格式文件
        /// </summary>
        /// <param name="srcfilename"></param>
        /// <param name="dstfilename"></param>
        /// <returns></returns>
        public static bool ImageToJP2(string srcfilename, string dstfilename)
        {
            try
            {
                using (Bitmap srcImg = new Bitmap(srcfilename))
                {
                    FREE_IMAGE_FORMAT format = FREE_IMAGE_FORMAT.FIF_JP2;

                    FIBITMAP dib = FreeImageAPI.FreeImage.CreateFromBitmap(srcImg);
                    FIBITMAP srcDib = dib;
                    // The JP2 path reduces to 8 bits instead of 4 before saving.
                    dib = FreeImageAPI.FreeImage.ConvertTo8Bits(dib);
                    FreeImageAPI.FreeImage.Unload(srcDib);
                    bool saved = FreeImageAPI.FreeImage.Save(format, dib, dstfilename, (FREE_IMAGE_SAVE_FLAGS)7);

                    FreeImageAPI.FreeImage.Unload(dib);
                    dib.SetNull();

                    return saved;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }




    }//end of Imaging
}
