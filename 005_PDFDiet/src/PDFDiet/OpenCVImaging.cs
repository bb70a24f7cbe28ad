/*
 * Bridges System.Drawing bitmaps and OpenCvSharp IplImage. It saves a bitmap as a grayscale
 * PNG-compressed image and turns bitmaps or IplImages into single-channel 8-bit gray images,
 * choosing the colour conversion from the pixel layout. It also converts images back into a chosen
 * bitmap pixel format and cuts a centred strip out of a bitmap. Every image returned is new and
 * owned by the caller, except where the gray IplImage overload returns its own input.
 */
using OpenCvSharp;
using OpenCvSharp.CPlusPlus;
using System.Drawing;
using System.Drawing.Imaging;

namespace PDFDiet
{
    /// <summary>
    /// OpenCV对图像的一些操作
    /// </summary>
    public static class OpenCVImaging
    {
        /// <summary>
        /// 保存IPL图像
        /// </summary>
        /// <param name="image">Bitmap图像</param>
        /// <param name="filename">文件名</param>
        public static bool SaveIplImage(Bitmap image,string filename)
        {
            //在C#中将Bitmap转化为IplImage，并保存

            //OpenCV中所有图像类型均为IplImage ，Emgu中则为Image<TColor,TDepth> ，在后期对图像进行处理的时候，只要是
            //用到图像都需要转换为IplImage才能继续处理，因此，我认为对C#中图像处理的这三种方式，用第一种比较好！

            //图形分类
            //处理图像──BitMap，图片没法来保存目标，汗下
            OpenCvSharp.IplImage imageIpl = BitmapConverter.ToIplImage(image);
            // The target is one 8-bit channel, the same size as the bitmap.
            OpenCvSharp.IplImage grayImage = new IplImage(new CvSize(image.Width, image.Height), BitDepth.U8, 1);

            // BgraToGray expects the converted image to have four channels; the colour image is
            // released as soon as the gray copy exists.
            Cv.CvtColor(imageIpl, grayImage, ColorConversion.BgraToGray);
            imageIpl.Dispose();

            //质量问题，16值，默认太大了
            int rst = Cv.SaveImage(filename, grayImage, new int[] { (int)ImageEncodingParam.PngCompression, 8, 0 });
            // The parameters are passed as flat key/value ints, giving a PNG compression level of
            // 8.
            grayImage.Dispose();
            // Any result other than 1 is reported as failure.
            if (rst != 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取一张灰度图像
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static IplImage GetGrayScaleImage(Bitmap bitmap)
        {
            //处理图像──BitMap，图片没法来保存目标，汗下
            IplImage pImg = BitmapConverter.ToIplImage(bitmap);

            IplImage rImg;

            // The conversion code follows the bitmap's pixel format: 24bpp uses BGR order and
            // 32bpp ARGB uses BGRA.
            if (bitmap.PixelFormat == PixelFormat.Format24bppRgb)
            {
                rImg = new IplImage(pImg.Size, BitDepth.U8, 1);
                Cv.CvtColor(pImg, rImg, ColorConversion.BgrToGray);
                pImg.Dispose();
                return rImg;
            }

            if (bitmap.PixelFormat == PixelFormat.Format32bppArgb)
            {
                rImg = new IplImage(pImg.Size, BitDepth.U8, 1);
                Cv.CvtColor(pImg, rImg, ColorConversion.BgraToGray);
                pImg.Dispose();
                return rImg;
            }
            // 8bpp and 1bpp indexed bitmaps skip CvtColor and are converted by IplImage.FromBitmap
            // instead.
            if (bitmap.PixelFormat == PixelFormat.Format8bppIndexed || bitmap.PixelFormat == PixelFormat.Format1bppIndexed)
            {
                //Bitmap不能识别FromBitmap中的imagedata参数
                rImg = IplImage.FromBitmap(bitmap);
                return rImg;
            }

            // Any other format falls back to an RGB-to-gray conversion.
            rImg = new IplImage(pImg.Size, BitDepth.U8, 1);
            Cv.CvtColor(pImg, rImg, ColorConversion.RgbToGray);
            pImg.Dispose();
            return rImg;
        }

        /// <summary>
        /// 返回灰度图像，将图像转化为灰度图象。
        /// </summary>
        /// <param name="iplImage"></param>
        /// <returns></returns>
        public static IplImage GetGrayScaleImage(IplImage iplImage)
        {
            IplImage rImage;
            // Chooses the conversion from the element type; four-channel and three-channel images
            // get a new gray image.
            if (iplImage.ElemType == MatrixType.U8C4)//RGBA 32
            {
                rImage = new IplImage(iplImage.Size, BitDepth.U8, 1);
                Cv.CvtColor(iplImage, rImage, ColorConversion.BgraToGray);
                return rImage;
            }
            if (iplImage.ElemType == MatrixType.U8C3)//RGB 24
            {
                rImage = new IplImage(iplImage.Size, BitDepth.U8, 1);
                Cv.CvtColor(iplImage, rImage, ColorConversion.BgrToGray);
                return rImage;
            }
            if (iplImage.ElemType == MatrixType.U8C1)//Gray 8
            {
                // An image that is already 8-bit single-channel comes back as the same instance,
                // not a copy, so disposing the result also disposes the input.
                return iplImage;
            }

            rImage = new IplImage(iplImage.Size, BitDepth.U8, 1);
            Cv.CvtColor(iplImage, rImage, ColorConversion.BgrToGray);
            return rImage;
        }

        /// <summary>
        /// 这里能处理所有Bitmap格式，但是返回的图像一定是Argb5555 五位三位的这种格式，这种损失相关信息暂时没有处理，这里暂时没有调用，而是调用GetGrayScaleImage
        /// </summary>
        /// <param name="srcImage">BMP图像</param>
        /// <returns></returns>
        public static Bitmap GetSameTypeImage(IplImage srcImage)
        {
            Bitmap bmp = BitmapConverter.ToBitmap(srcImage);
            return bmp;
        }

        /// <summary>
        /// 返回相同的图像格式，OpenCV中的图像做处理为Format24RGB格式，该方法还有一亿暂时没有办法处理
        /// </summary>
        /// <param name="srcImage">添加的原始图像，即srcImage</param>
        /// <param name="dstImage">返回srcImage相同BitMap格式，内容为dstImage的图片</param>
        /// <returns></returns>
        public static IplImage GetSameTypeImage(Bitmap srcImage, Bitmap dstImage)
        {
            // With matching formats dstImage is converted directly. Otherwise dstImage is redrawn
            // into a bitmap of srcImage's format first, so the IplImage has the same channel
            // layout as srcImage would.
            if (srcImage.PixelFormat != dstImage.PixelFormat)
            {
                //索引格式无法用Graphics绘制，返回与其ToIplImage相同的单通道灰度图像
                if ((srcImage.PixelFormat & PixelFormat.Indexed) != 0)
                    return GetGrayScaleImage(dstImage);
                // Reached only for non-indexed formats, since Graphics.FromImage cannot draw into
                // indexed bitmaps.
                Bitmap tempImage = new Bitmap(dstImage.Width, dstImage.Height, srcImage.PixelFormat);
                Graphics g = Graphics.FromImage(tempImage);
                g.DrawImage(dstImage, 0, 0);
                g.Dispose();
                IplImage rstImage = BitmapConverter.ToIplImage(tempImage);
                tempImage.Dispose();
                return rstImage;
            }
            else
            {
                return BitmapConverter.ToIplImage(dstImage);
            }
        }

        /// <summary>
        /// 获取带质的中心图像
        /// </summary>
        /// <param name="srcImage"></param>
        /// <param name="horizontal"></param>
        /// <param name="centerPercentage"></param>
        /// <returns></returns>
        public static Bitmap GetCenterImage(Bitmap srcImage, bool horizontal, float centerPercentage)
        {
            Bitmap dstImage = null;
            Graphics g = null;

            int w = 0;              //抠中间图像的宽度
            int h = 0;
            int drawX = 0;          //截取源图像的X轴
            int drawY = 0;          //截取源图像的Y轴

            // horizontal keeps the full height and cuts the width: width 1000 with
            // centerPercentage 0.5 gives w = 500 and drawX = 250. Otherwise the height is cut the
            // same way.
            if (horizontal)//true表示长度方向，false表示高度方向
            {
                w = (int)(srcImage.Width * centerPercentage);
                drawX = (srcImage.Width - w) / 2;//抠掉图像的X坐标
                h = srcImage.Height;
                drawY = 0;
            }
            else
            {
                w = srcImage.Width;
                drawX = 0;
                h = (int)(srcImage.Height * centerPercentage);
                drawY = (srcImage.Height - h) / 2;
            }


            //索引格式无法用Graphics绘制，直接切出
            if ((srcImage.PixelFormat & PixelFormat.Indexed) != 0)
                return srcImage.Clone(new Rectangle(drawX, drawY, w, h), srcImage.PixelFormat);

            //绘制截图图像
            dstImage = new Bitmap(w, h, srcImage.PixelFormat);

            g = Graphics.FromImage(dstImage);
            Rectangle destRect = new Rectangle(drawX, drawY, w, h);
            Rectangle destRectImage = new Rectangle(0, 0, w, h);
            // destRect is the source area in srcImage and destRectImage is the whole new bitmap,
            // so the strip is copied without scaling.
            g.DrawImage(srcImage, destRectImage, destRect, GraphicsUnit.Pixel);
            g.Dispose();

            return dstImage;
        }


        
    }//end of OpenCVImaging
}
