/*
 * Holds a bitmap together with its file name and horizontal and vertical resolution.
 */
using System.Drawing;

namespace PDFDiet.Source
{
    public class BitmapContainer
    {
        public Bitmap Image;
        public string Filename;
        public float HorizonalResolution;
        public float VerticalResolution;
    }
}
