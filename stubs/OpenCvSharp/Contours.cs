// Stand-in for OpenCvSharp 2.x (part of the OpenCvSharp stand-in): contour extraction (Suzuki-Abe border
// following), Douglas-Peucker polygon approximation and least-squares ellipse fitting, managed, as
// FitEllipseCompress calls them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace OpenCvSharp
{
    public enum ContourRetrieval { List = 1 }
    public enum ContourChain { ApproxNone = 1 }
    public enum ApproxPolyMethod { DP = 0 }

    public struct CvPoint
    {
        public int X, Y;
        public CvPoint(int x, int y) { X = x; Y = y; }
    }

    public struct CvPoint2D32f
    {
        public float X, Y;
        public CvPoint2D32f(float x, float y) { X = x; Y = y; }
    }

    public struct CvSize2D32f
    {
        public float Width, Height;
        public CvSize2D32f(float width, float height) { Width = width; Height = height; }
    }

    /// <summary>Rotated box: centre, full side lengths (Width along Angle), angle in degrees from the x axis towards +y.</summary>
    public struct CvBox2D
    {
        public CvPoint2D32f Center;
        public CvSize2D32f Size;
        public float Angle;
        public CvBox2D(CvPoint2D32f center, CvSize2D32f size, float angle) { Center = center; Size = size; Angle = angle; }
    }

    /// <summary>Owner of sequences in OpenCV; here the sequences are ordinary managed lists.</summary>
    public class CvMemStorage : IDisposable
    {
        public CvMemStorage(int blockSize) { }
        public void Dispose() { }
    }

    public static class CvContour
    {
        public static readonly int SizeOf = 88;
    }

    /// <summary>A sequence of elements; contours of one list are chained through HNext.</summary>
    public class CvSeq<T> : IEnumerable<T> where T : struct
    {
        internal readonly List<T> Items;
        public CvSeq<T> HNext;

        internal CvSeq(List<T> items) { Items = items; }

        public int Total { get { return Items.Count; } }
        public T? this[int index] { get { if (index < 0) index += Items.Count; return index >= 0 && index < Items.Count ? Items[index] : (T?)null; } }
        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static partial class Cv
    {
        // Neighbour offsets, direction 0 = east, counting counter-clockwise on screen (1 = north-east, 2 = north, ...).
        private static readonly int[] DirX = { 1, 1, 0, -1, -1, -1, 0, 1 };
        private static readonly int[] DirY = { 0, -1, -1, -1, 0, 1, 1, 1 };

        /// <summary>
        /// All borders (outer and hole) of the non-zero regions of a 1-channel 8-bit image, 8-connected, every border
        /// pixel kept (List / ApproxNone). The 1-pixel image frame counts as zero, as in OpenCV. The list is chained
        /// through HNext, the last found first (so the first border of the raster scan ends the list).
        /// Returns the number of contours.
        /// </summary>
        public static int FindContours(IplImage image, CvMemStorage storage, out CvSeq<CvPoint> firstContour, int headerSize,
            ContourRetrieval mode, ContourChain method, CvPoint offset)
        {
            int w = image.Width, h = image.Height, n = image.NChannels;
            var f = new int[w * h];
            for (int y = 1; y < h - 1; y++)
                for (int x = 1; x < w - 1; x++)
                    if (image.Data[(y * w + x) * n] != 0) f[y * w + x] = 1;
            firstContour = null;
            int nbd = 1, count = 0;
            for (int y = 1; y < h - 1; y++)
                for (int x = 1; x < w - 1; x++)
                {
                    int p = y * w + x, start;
                    if (f[p] == 0) continue;
                    if (f[p] == 1 && f[p - 1] == 0) start = 4;          // outer border, came from the west
                    else if (f[p] >= 1 && f[p + 1] == 0) start = 0;     // hole border, came from the east
                    else continue;
                    nbd++;
                    var seq = new CvSeq<CvPoint>(Follow(f, w, x, y, start, nbd, offset));
                    seq.HNext = firstContour;
                    firstContour = seq;
                    count++;
                }
            return count;
        }

        private static List<CvPoint> Follow(int[] f, int w, int x0, int y0, int start, int nbd, CvPoint offset)
        {
            var pts = new List<CvPoint>();
            int p0 = y0 * w + x0, d1 = -1;
            for (int k = 1; k < 8 && d1 < 0; k++)   // clockwise from the starting zero neighbour
            {
                int d = (start - k + 8) & 7;
                if (f[p0 + DirY[d] * w + DirX[d]] != 0) d1 = d;
            }
            if (d1 < 0) { f[p0] = -nbd; pts.Add(new CvPoint(x0 + offset.X, y0 + offset.Y)); return pts; }
            int p1 = p0 + DirY[d1] * w + DirX[d1];
            int x3 = x0, y3 = y0, back = d1;     // back: direction from the current pixel to the previous one
            while (true)
            {
                int p3 = y3 * w + x3, d4 = -1;
                bool eastZero = false;
                for (int k = 1; k <= 8; k++)       // counter-clockwise, starting after the previous pixel
                {
                    int d = (back + k) & 7;
                    if (f[p3 + DirY[d] * w + DirX[d]] != 0) { d4 = d; break; }
                    if (d == 0) eastZero = true;
                }
                if (eastZero) f[p3] = -nbd;
                else if (f[p3] == 1) f[p3] = nbd;
                pts.Add(new CvPoint(x3 + offset.X, y3 + offset.Y));
                int x4 = x3 + DirX[d4], y4 = y3 + DirY[d4];
                if (y4 * w + x4 == p0 && p3 == p1) break;
                back = (d4 + 4) & 7;
                x3 = x4; y3 = y4;
            }
            return pts;
        }

        /// <summary>Douglas-Peucker approximation of a closed contour: vertices farther than parameter from the chord are kept.</summary>
        public static CvSeq<CvPoint> ApproxPoly(CvSeq<CvPoint> srcSeq, int headerSize, CvMemStorage storage, ApproxPolyMethod method, double parameter)
        {
            List<CvPoint> s = srcSeq.Items;
            int n = s.Count;
            if (n <= 2) return new CvSeq<CvPoint>(new List<CvPoint>(s));
            int far = 0;
            double best = -1;
            for (int i = 1; i < n; i++)
            {
                double dx = s[i].X - s[0].X, dy = s[i].Y - s[0].Y;
                if (dx * dx + dy * dy > best) { best = dx * dx + dy * dy; far = i; }
            }
            var keep = new bool[n + 1];       // index n stands for point 0 closing the ring
            keep[0] = keep[far] = keep[n] = true;
            var stack = new Stack<int[]>();
            stack.Push(new[] { 0, far });
            stack.Push(new[] { far, n });
            while (stack.Count > 0)
            {
                int[] seg = stack.Pop();
                int a = seg[0], b = seg[1], idx = -1;
                if (b - a < 2) continue;
                CvPoint pa = s[a], pb = s[b % n];
                double lx = pb.X - pa.X, ly = pb.Y - pa.Y, len = Math.Sqrt(lx * lx + ly * ly), dmax = parameter;
                for (int i = a + 1; i < b; i++)
                {
                    double px = s[i].X - pa.X, py = s[i].Y - pa.Y;
                    double d = len > 0 ? Math.Abs(px * ly - py * lx) / len : Math.Sqrt(px * px + py * py);
                    if (d > dmax) { dmax = d; idx = i; }
                }
                if (idx < 0) continue;
                keep[idx] = true;
                stack.Push(new[] { a, idx });
                stack.Push(new[] { idx, b });
            }
            var res = new List<CvPoint>();
            for (int i = 0; i < n; i++) if (keep[i]) res.Add(s[i]);
            return new CvSeq<CvPoint>(res);
        }

        /// <summary>
        /// Least-squares ellipse through the points (direct conic fit constrained to an ellipse, Fitzgibbon / Halir-Flusser),
        /// on points centred and scaled for conditioning.
        /// </summary>
        public static CvBox2D FitEllipse2(CvSeq<CvPoint> points)
        {
            List<CvPoint> s = points.Items;
            int n = s.Count;
            double mx = 0, my = 0, sc = 0;
            foreach (CvPoint p in s) { mx += p.X; my += p.Y; }
            mx /= n; my /= n;
            foreach (CvPoint p in s) sc += (p.X - mx) * (p.X - mx) + (p.Y - my) * (p.Y - my);
            sc = Math.Sqrt(sc / n);
            if (sc == 0) sc = 1;
            var S1 = new double[3, 3]; var S2 = new double[3, 3]; var S3 = new double[3, 3];
            foreach (CvPoint p in s)
            {
                double x = (p.X - mx) / sc, y = (p.Y - my) / sc;
                double[] d1 = { x * x, x * y, y * y }, d2 = { x, y, 1 };
                for (int i = 0; i < 3; i++)
                    for (int j = 0; j < 3; j++) { S1[i, j] += d1[i] * d1[j]; S2[i, j] += d1[i] * d2[j]; S3[i, j] += d2[i] * d2[j]; }
            }
            double[,] S3inv = Inverse3(S3);
            var T = new double[3, 3];     // T = -S3^-1 S2^T
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    for (int k = 0; k < 3; k++) T[i, j] -= S3inv[i, k] * S2[j, k];
            var M = new double[3, 3];     // M = S1 + S2 T, then C1^-1 M
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    M[i, j] = S1[i, j];
                    for (int k = 0; k < 3; k++) M[i, j] += S2[i, k] * T[k, j];
                }
            var E = new double[3, 3];
            for (int j = 0; j < 3; j++) { E[0, j] = M[2, j] / 2; E[1, j] = -M[1, j]; E[2, j] = M[0, j] / 2; }
            double[] a1 = null;
            double bestCond = 0;
            foreach (double lambda in CubicRoots(E))
            {
                double[] v = NullVector(E, lambda);
                double cond = 4 * v[0] * v[2] - v[1] * v[1];
                double norm = v[0] * v[0] + v[1] * v[1] + v[2] * v[2];
                if (norm > 0 && cond / norm > bestCond) { bestCond = cond / norm; a1 = v; }
            }
            if (a1 == null) return new CvBox2D(new CvPoint2D32f((float)mx, (float)my), new CvSize2D32f(0, 0), 0);
            double A = a1[0], B = a1[1], C = a1[2];
            double D = T[0, 0] * A + T[0, 1] * B + T[0, 2] * C, F2 = T[1, 0] * A + T[1, 1] * B + T[1, 2] * C, F = T[2, 0] * A + T[2, 1] * B + T[2, 2] * C;
            double den = B * B - 4 * A * C;
            double x0 = (2 * C * D - B * F2) / den, y0 = (2 * A * F2 - B * D) / den;
            double f0 = A * x0 * x0 + B * x0 * y0 + C * y0 * y0 + D * x0 + F2 * y0 + F;
            double th = 0.5 * Math.Atan2(B, A - C), c = Math.Cos(th), sn = Math.Sin(th);
            double ap = A * c * c + B * c * sn + C * sn * sn, cp = A * sn * sn - B * c * sn + C * c * c;
            double ra = Math.Sqrt(Math.Abs(f0 / ap)), rb = Math.Sqrt(Math.Abs(f0 / cp));
            double deg = th * 180 / Math.PI;
            if (deg < 0) deg += 180;
            return new CvBox2D(new CvPoint2D32f((float)(x0 * sc + mx), (float)(y0 * sc + my)),
                new CvSize2D32f((float)(2 * ra * sc), (float)(2 * rb * sc)), (float)deg);
        }

        private static double[,] Inverse3(double[,] m)
        {
            var r = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    r[j, i] = m[(i + 1) % 3, (j + 1) % 3] * m[(i + 2) % 3, (j + 2) % 3] - m[(i + 1) % 3, (j + 2) % 3] * m[(i + 2) % 3, (j + 1) % 3];
            double det = m[0, 0] * r[0, 0] + m[0, 1] * r[1, 0] + m[0, 2] * r[2, 0];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++) r[i, j] /= det;
            return r;
        }

        /// <summary>Real roots of the characteristic polynomial of a 3x3 matrix.</summary>
        private static List<double> CubicRoots(double[,] m)
        {
            double tr = m[0, 0] + m[1, 1] + m[2, 2];
            double c1 = m[0, 0] * m[1, 1] - m[0, 1] * m[1, 0] + m[0, 0] * m[2, 2] - m[0, 2] * m[2, 0] + m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1];
            double det = m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1]) - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
                + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
            // l^3 - tr l^2 + c1 l - det = 0; substitute l = t + tr/3: t^3 + p t + q = 0
            double p = c1 - tr * tr / 3, q = -2 * tr * tr * tr / 27 + tr * c1 / 3 - det, sh = tr / 3;
            var roots = new List<double>();
            double disc = q * q / 4 + p * p * p / 27;
            if (disc > 0)
            {
                double sq = Math.Sqrt(disc);
                roots.Add(Cbrt(-q / 2 + sq) + Cbrt(-q / 2 - sq) + sh);
            }
            else
            {
                double r = Math.Sqrt(Math.Max(0, -p / 3)), phi = r > 0 ? Math.Acos(Math.Max(-1, Math.Min(1, -q / (2 * r * r * r)))) : 0;
                for (int k = 0; k < 3; k++) roots.Add(2 * r * Math.Cos((phi - 2 * Math.PI * k) / 3) + sh);
            }
            return roots;
        }

        private static double Cbrt(double v) { return v < 0 ? -Math.Pow(-v, 1.0 / 3) : Math.Pow(v, 1.0 / 3); }

        /// <summary>Eigenvector of m for eigenvalue l: the largest cross product of two rows of m - l I.</summary>
        private static double[] NullVector(double[,] m, double l)
        {
            var r = new double[3][];
            for (int i = 0; i < 3; i++) r[i] = new[] { m[i, 0] - (i == 0 ? l : 0), m[i, 1] - (i == 1 ? l : 0), m[i, 2] - (i == 2 ? l : 0) };
            double[] best = { 0, 0, 0 };
            double bn = -1;
            for (int i = 0; i < 3; i++)
            {
                double[] a = r[i], b = r[(i + 1) % 3];
                double[] v = { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
                double nv = v[0] * v[0] + v[1] * v[1] + v[2] * v[2];
                if (nv > bn) { bn = nv; best = v; }
            }
            return best;
        }
    }
}

namespace OpenCvSharp.Blob
{
    /// <summary>Keeps the namespace that FitEllipseCompress imports; nothing in it is called.</summary>
    internal static class BlobNamespace { }
}
