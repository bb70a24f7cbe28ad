// Stand-in for OpenCvSharp 2.x (OpenCvSharp.CPlusPlus): Mat, KeyPoint and the FAST corner detector,
// managed, as this suite calls them.
using System;
using System.Collections.Generic;

namespace OpenCvSharp.CPlusPlus
{
    public struct Point2f
    {
        public float X, Y;
        public Point2f(float x, float y) { X = x; Y = y; }
    }

    /// <summary>Detected key point; plain public fields so that it round-trips through DataContract XML.</summary>
    public struct KeyPoint
    {
        public Point2f Pt;
        public float Size, Angle, Response;
        public int Octave, ClassId;

        public KeyPoint(Point2f pt, float size, float angle, float response, int octave, int classId)
        {
            Pt = pt; Size = size; Angle = angle; Response = response; Octave = octave; ClassId = classId;
        }
    }

    /// <summary>Matrix header over an IplImage (shares its pixels).</summary>
    public class Mat : IDisposable
    {
        internal readonly IplImage Image;
        public Mat(IplImage img) { Image = img; }
        public void Dispose() { }
    }

    public static class CvCpp
    {
        private static readonly int[] CircleX = { 0, 1, 2, 3, 3, 3, 2, 1, 0, -1, -2, -3, -3, -3, -2, -1 };
        private static readonly int[] CircleY = { 3, 3, 2, 1, 0, -1, -2, -3, -3, -3, -2, -1, 0, 1, 2, 3 };

        /// <summary>
        /// FAST-9/16 corners of a 1-channel image: a pixel is a corner when 9 contiguous pixels of the
        /// radius-3 circle are all brighter than it + threshold or all darker than it - threshold.
        /// Response is the largest threshold at which it still is one; with nonmaxSupression a corner is
        /// kept only when its response beats those of its 8 neighbours.
        /// </summary>
        public static void FAST(Mat image, out KeyPoint[] keypoints, int threshold, bool nonmaxSupression)
        {
            IplImage img = image.Image;
            int w = img.Width, h = img.Height, n = img.NChannels;
            byte[] s = img.Data;
            var offs = new int[16];
            for (int k = 0; k < 16; k++) offs[k] = (CircleY[k] * w + CircleX[k]) * n;
            var score = new int[w * h];
            var d = new int[16];
            for (int y = 3; y < h - 3; y++)
                for (int x = 3; x < w - 3; x++)
                {
                    int p = (y * w + x) * n, v = s[p], bright = 0, dark = 0;
                    for (int k = 0; k < 16; k += 4)
                    {
                        int dv = s[p + offs[k]] - v;
                        if (dv > threshold) bright++; else if (dv < -threshold) dark++;
                    }
                    if (bright < 2 && dark < 2) continue;
                    for (int k = 0; k < 16; k++) d[k] = s[p + offs[k]] - v;
                    int best = int.MinValue;
                    for (int k = 0; k < 16; k++)
                    {
                        int mn = int.MaxValue, mx = int.MinValue;
                        for (int j = 0; j < 9; j++)
                        {
                            int dv = d[(k + j) & 15];
                            if (dv < mn) mn = dv;
                            if (dv > mx) mx = dv;
                        }
                        best = Math.Max(best, Math.Max(mn, -mx));
                    }
                    if (best - 1 >= threshold) score[y * w + x] = Math.Max(1, best - 1);
                }
            var list = new List<KeyPoint>();
            for (int y = 3; y < h - 3; y++)
                for (int x = 3; x < w - 3; x++)
                {
                    int i = y * w + x, sc = score[i];
                    if (sc == 0) continue;
                    if (nonmaxSupression && (sc <= score[i - 1] || sc <= score[i + 1] || sc <= score[i - w - 1] || sc <= score[i - w]
                        || sc <= score[i - w + 1] || sc <= score[i + w - 1] || sc <= score[i + w] || sc <= score[i + w + 1]))
                        continue;
                    list.Add(new KeyPoint(new Point2f(x, y), 7f, -1f, sc, 0, -1));
                }
            keypoints = list.ToArray();
        }

    }
}
