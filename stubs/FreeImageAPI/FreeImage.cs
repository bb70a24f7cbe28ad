// Stand-in for FreeImage.NET (FreeImageAPI): the members this suite calls, handed on through
// P/Invoke to the native FreeImage library (Debian's libfreeimage.so.3).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace FreeImageAPI
{
    /// <summary>Handle of a native FreeImage bitmap.</summary>
    public struct FIBITMAP
    {
        private IntPtr data;
        internal FIBITMAP(IntPtr p) { data = p; }
        internal IntPtr Ptr { get { return data; } }
        public bool IsNull { get { return data == IntPtr.Zero; } }
        public void SetNull() { data = IntPtr.Zero; }
    }

    /// <summary>
    /// Only a few formats are declared here, with FreeImage's own numbers; FreeImage.NET declares
    /// many more.
    /// </summary>
    public enum FREE_IMAGE_FORMAT
    {
        FIF_UNKNOWN = -1, FIF_BMP = 0, FIF_JPEG = 2, FIF_PNG = 13, FIF_TIFF = 18, FIF_J2K = 30, FIF_JP2 = 31
    }

    [Flags]
    public enum FREE_IMAGE_SAVE_FLAGS
    {
        DEFAULT = 0, PNG_Z_BEST_COMPRESSION = 0x0009, TIFF_DEFLATE = 0x0200
    }

    public enum FREE_IMAGE_COLOR_TYPE
    {
        FIC_MINISWHITE = 0, FIC_MINISBLACK = 1, FIC_RGB = 2, FIC_PALETTE = 3, FIC_RGBALPHA = 4, FIC_CMYK = 5
    }

    public static class FreeImage
    {
        private const string Lib = "libfreeimage.so.3";

        [DllImport(Lib, EntryPoint = "FreeImage_Load")] private static extern IntPtr NLoad(FREE_IMAGE_FORMAT fif, string filename, int flags);
        [DllImport(Lib, EntryPoint = "FreeImage_GetFileType")] private static extern FREE_IMAGE_FORMAT NGetFileType(string filename, int size);
        [DllImport(Lib, EntryPoint = "FreeImage_Save")] private static extern int NSave(FREE_IMAGE_FORMAT fif, IntPtr dib, string filename, int flags);
        [DllImport(Lib, EntryPoint = "FreeImage_Unload")] private static extern void NUnload(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_ConvertTo4Bits")] private static extern IntPtr NConvertTo4Bits(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_ConvertTo8Bits")] private static extern IntPtr NConvertTo8Bits(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_ConvertTo24Bits")] private static extern IntPtr NConvertTo24Bits(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetWidth")] private static extern uint NGetWidth(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetHeight")] private static extern uint NGetHeight(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetBPP")] private static extern uint NGetBPP(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetColorType")] private static extern FREE_IMAGE_COLOR_TYPE NGetColorType(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetScanLine")] private static extern IntPtr NGetScanLine(IntPtr dib, int scanline);
        [DllImport(Lib, EntryPoint = "FreeImage_OpenMemory")] private static extern IntPtr NOpenMemory(IntPtr data, uint size);
        [DllImport(Lib, EntryPoint = "FreeImage_CloseMemory")] private static extern void NCloseMemory(IntPtr stream);
        [DllImport(Lib, EntryPoint = "FreeImage_LoadFromMemory")] private static extern IntPtr NLoadFromMemory(FREE_IMAGE_FORMAT fif, IntPtr stream, int flags);

        /// <summary>Copies a GDI+ bitmap into a new FreeImage bitmap (through an in-memory BMP).</summary>
        public static FIBITMAP CreateFromBitmap(Bitmap bitmap)
        {
            byte[] bytes;
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Bmp);
                bytes = ms.ToArray();
            }
            GCHandle h = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                IntPtr mem = NOpenMemory(h.AddrOfPinnedObject(), (uint)bytes.Length);
                IntPtr dib = NLoadFromMemory(FREE_IMAGE_FORMAT.FIF_BMP, mem, 0);
                NCloseMemory(mem);
                return new FIBITMAP(dib);
            }
            finally
            {
                h.Free();
            }
        }

        /// <summary>Loads an image file, its format found from its content.</summary>
        public static FIBITMAP LoadEx(string filename)
        {
            FREE_IMAGE_FORMAT fif = NGetFileType(filename, 0);
            // A missing file yields FIF_UNKNOWN here, so the result is a null handle.
            // FreeImage.NET's LoadEx throws FileNotFoundException instead.
            return new FIBITMAP(fif == FREE_IMAGE_FORMAT.FIF_UNKNOWN ? IntPtr.Zero : NLoad(fif, filename, 0));
        }

        public static bool Save(FREE_IMAGE_FORMAT fif, FIBITMAP dib, string filename, FREE_IMAGE_SAVE_FLAGS flags)
        {
            return NSave(fif, dib.Ptr, filename, (int)flags) != 0;
        }

        public static void Unload(FIBITMAP dib) { if (!dib.IsNull) NUnload(dib.Ptr); }
        public static FIBITMAP ConvertTo4Bits(FIBITMAP dib) { return new FIBITMAP(NConvertTo4Bits(dib.Ptr)); }
        public static FIBITMAP ConvertTo8Bits(FIBITMAP dib) { return new FIBITMAP(NConvertTo8Bits(dib.Ptr)); }
        public static FIBITMAP ConvertTo24Bits(FIBITMAP dib) { return new FIBITMAP(NConvertTo24Bits(dib.Ptr)); }
        public static uint GetWidth(FIBITMAP dib) { return NGetWidth(dib.Ptr); }
        public static uint GetHeight(FIBITMAP dib) { return NGetHeight(dib.Ptr); }
        public static uint GetBPP(FIBITMAP dib) { return NGetBPP(dib.Ptr); }
        public static FREE_IMAGE_COLOR_TYPE GetColorType(FIBITMAP dib) { return NGetColorType(dib.Ptr); }

        /// <summary>Row of pixels; row 0 is the bottom row of the image.</summary>
        public static IntPtr GetScanLine(FIBITMAP dib, int scanline) { return NGetScanLine(dib.Ptr, scanline); }
    }
}
