/*
 * Holds the image entries read from a PDF image stream dictionary (filter, size, bits per
 * component, colour space, mask flag) together with a decoded Bitmap and its resolution.
 * GetImageParam fills a new instance from a PdfStream, and any entry the dictionary lacks keeps
 * its initial value. PixelFormat then maps Bpp and ColorSpace to a GDI+ pixel format. Rotate turns
 * the held Bitmap and copies its new size back into Width and Height, so Image must be set before
 * Rotate is called.
 */
using System;
using System.Drawing.Imaging;
using iTextSharp.text.pdf;
using System.Drawing;

namespace PDFDiet.Converter
{
    public class PdfImageParam
    {
        public PdfImageParam()
        {

        }

        /// <summary>
        /// Stream dictionary entries related to XObject Image
        /// </summary>
        public string Filter = "";
        /// <summary>
        /// -1 marks a dimension or depth that was absent from the stream dictionary; GetImageParam
        /// overwrites it only when the key exists.
        /// </summary>
        public int Width = -1;
        public int Height = -1;
        public int Bpp = -1;
        public bool ImageMask = false;
        public string ColorSpace = "";
        
        public PDFSourceImageType Type;
        public Bitmap Image;

        public float HorizontalResolution;
        public float VerticalResolution;

        /// <summary>
        /// pixel format of the image in pdf
        /// </summary>
        public PixelFormat PixelFormat
        {
            get
            {
                // Example: Bpp 8 with "/DeviceRGB" gives Format24bppRgb, and Bpp 8 with
                // "/DeviceGray" gives Format8bppIndexed; any Bpp other than 1 or 8, including the
                // -1 default, falls to Format24bppRgb.
                switch (Bpp)
                {
                    case 1:
                        return PixelFormat.Format1bppIndexed; //1-bit-per-pixel grayscale - black and white;    
                    case 8:
                        // Only these three colour space names count as one channel at 8 bits;
                        // every other name is treated as three 8-bit components.
                        if (ColorSpace != "/DeviceGray" && ColorSpace != "/CalGray" && ColorSpace != "/Indexed") return PixelFormat.Format24bppRgb; //8 bits per colour component
                        return PixelFormat.Format8bppIndexed; //8-bits-per-pixel grayscale - 256 colors
                    default:
                        return PixelFormat.Format24bppRgb;
                }
            }
        }


        /// <summary>
        /// Gets filter, width, height, bpp, color space and image mask for given ImgObj of pdf
        /// </summary>
        /// <param name="pdfstream"></param>
        /// <returns></returns>
        public static PdfImageParam GetImageParam(PdfStream pdfstream)
        {
            var param = new PdfImageParam();

            PdfObject obj;

            obj = pdfstream.Get(PdfName.Filter);
            if (obj != null) { param.Filter = obj.ToString(); }

            obj = pdfstream.Get(PdfName.Width);
            // Int32.Parse throws a FormatException if the entry's text is not a plain integer, and
            // nothing in this method catches it.
            if (obj != null) { param.Width = Int32.Parse(obj.ToString()); }

            obj = pdfstream.Get(PdfName.Height);
            if (obj != null) { param.Height = Int32.Parse(obj.ToString()); }

            obj = pdfstream.Get(PdfName.Bitspercomponent);
            if (obj != null) { param.Bpp = Int32.Parse(obj.ToString()); }

            // GetPdfObject resolves an indirect reference, so a colour space stored as a separate
            // object is still read; for an array such as [/Indexed base hival lookup], only the
            // first element, the family name, is kept.
            obj = PdfReader.GetPdfObject(pdfstream.Get(PdfName.Colorspace));
            if (obj != null) { param.ColorSpace = (obj.IsArray() ? ((PdfArray)obj).ArrayList[0] : obj).ToString(); }

            obj = pdfstream.Get(PdfName.Imagemask);
            if (obj != null) { param.ImageMask = Boolean.Parse(obj.ToString()); }

            return param;
        }

        public void Rotate(double degree)
        {
            var r = Imaging.GetRoatateFlipType(degree);
            // RotateFlip changes the Bitmap in place; when the turn swaps the axes, width and
            // height swap too, which is why both are read back afterwards.
            this.Image.RotateFlip(r);
            this.Width = this.Image.Width;
            this.Height = this.Image.Height;
        }
    }
}
