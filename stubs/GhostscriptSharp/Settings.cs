// Stand-in for GhostscriptSharp: the settings types this suite calls (GhostscriptSharp.Settings).
using System.Drawing;

namespace GhostscriptSharp.Settings
{
    /// <summary>
    /// Ghostscript output devices, named as Ghostscript names them (-sDEVICE=).
    /// </summary>
    public enum GhostscriptDevices
    {
        bmp16m,
        bmp256,
        bmpgray,
        bmpmono,
        jpeg,
        jpeggray,
        pcx24b,
        pcxgray,
        pdfimage8,
        pdfimage24,
        png16m,
        png256,
        pnggray,
        pngmono,
        psdrgb,
        tiff24nc,
        tiffg4,
        tiffgray,
    }

    /// <summary>
    /// First and last page to render (1-based).
    /// </summary>
    public class GhostscriptPages
    {
        public int Start;
        public int End;
    }

    /// <summary>
    /// Page size given by the caller.
    /// </summary>
    public class GhostscriptPageSize
    {
        public Size Manual;
    }
}
