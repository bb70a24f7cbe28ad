// Stand-in for GhostscriptSharp: the members this suite calls (GhostScriptConverter, PDF2Image),
// rendering PDF pages through the Ghostscript API (gsapi) of the gsdll32.dll beside the program.
// On Linux that file is the system's libgs put in place by install-gs.sh.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using GhostscriptSharp.Settings;

namespace GhostscriptSharp
{
    /// <summary>
    /// What to render: device, page range, resolution, page size and the extra search paths (Lib).
    /// </summary>
    public class GhostscriptSettings
    {
        public GhostscriptDevices Device;
        public GhostscriptPages Page;
        public Size Resolution;
        public GhostscriptPageSize Size;

        /// <summary>
        /// Search paths for Ghostscript's resources, separated by ';' (passed as -I).
        /// </summary>
        public string Lib;
    }

    public static class GhostscriptWrapper
    {
        [DllImport("gsdll32.dll")]
        private static extern int gsapi_new_instance(out IntPtr instance, IntPtr callerHandle);

        [DllImport("gsdll32.dll")]
        private static extern int gsapi_init_with_args(IntPtr instance, int argc, string[] argv);

        [DllImport("gsdll32.dll")]
        private static extern int gsapi_exit(IntPtr instance);

        [DllImport("gsdll32.dll")]
        private static extern void gsapi_delete_instance(IntPtr instance);

        // Ghostscript's "quit" code, which a run with -dBATCH may return on success.
        private const int QuitCode = -101;

        // Ghostscript allows one interpreter instance at a time in a process.
        private static readonly object gsLock = new object();

        /// <summary>
        /// Renders one page of a PDF to a JPEG at width x height dpi.
        /// </summary>
        public static void GeneratePageThumb(string inputPath, string outputPath, int page, int width, int height)
        {
            var settings = new GhostscriptSettings();
            settings.Device = GhostscriptDevices.jpeg;
            settings.Page = new GhostscriptPages { Start = page, End = page };
            settings.Resolution = new Size(width, height);
            GenerateOutput(inputPath, outputPath, settings);
        }

        /// <summary>
        /// Renders the settings' pages of a PDF with the settings' device and resolution.
        /// The page keeps its own size (Size is not applied).
        /// </summary>
        public static void GenerateOutput(string inputPath, string outputPath, GhostscriptSettings settings)
        {
            var args = new List<string>();
            args.Add("gs");
            args.Add("-dSAFER");
            args.Add("-dBATCH");
            args.Add("-dNOPAUSE");
            args.Add("-q");
            args.Add("-sDEVICE=" + settings.Device.ToString());
            args.Add(string.Format("-r{0}x{1}", settings.Resolution.Width, settings.Resolution.Height));
            if (settings.Page != null && settings.Page.Start > 0)
            {
                args.Add("-dFirstPage=" + settings.Page.Start);
                args.Add("-dLastPage=" + (settings.Page.End >= settings.Page.Start ? settings.Page.End : settings.Page.Start));
            }
            if (!string.IsNullOrEmpty(settings.Lib))
            {
                foreach (var dir in settings.Lib.Split(';'))
                {
                    if (dir.Length > 0) args.Add("-I" + dir.Replace('\\', Path.DirectorySeparatorChar));
                }
            }
            // '%' in the output name would be read as a page number format.
            args.Add("-sOutputFile=" + outputPath.Replace("%", "%%"));
            args.Add(inputPath);

            lock (gsLock)
            {
                IntPtr instance;
                var code = gsapi_new_instance(out instance, IntPtr.Zero);
                if (code < 0) throw new ApplicationException("Ghostscript: gsapi_new_instance failed (" + code + ")");
                try
                {
                    code = gsapi_init_with_args(instance, args.Count, args.ToArray());
                    var exitCode = gsapi_exit(instance);
                    if (code < 0 && code != QuitCode) throw new ApplicationException("Ghostscript: rendering " + inputPath + " failed (" + code + ")");
                    if (exitCode < 0 && exitCode != QuitCode) throw new ApplicationException("Ghostscript: gsapi_exit failed (" + exitCode + ")");
                }
                finally
                {
                    gsapi_delete_instance(instance);
                }
            }
        }
    }
}
