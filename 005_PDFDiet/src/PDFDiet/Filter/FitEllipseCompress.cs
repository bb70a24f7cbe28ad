/*
 * Finds rectangular areas of content on a page bitmap and groups them into a tree of RectImage
 * nodes held by a PageInfo. GetRects smooths and thresholds the image, traces contours, and turns
 * each simplified contour into its bounding box, sorted by top edge. Compress then calls CompressY
 * and CompressX, which merge rectangles lying closer than a gap limit into child boxes of the
 * root. For the two-step directions, each child is split again along the other axis. GetRects_old,
 * GetEllipses and ConvertRects give another route that fits ellipses to long contours and turns
 * them into boxes.
 */
using System;
using System.Linq;
using System.Diagnostics;

using System.Drawing;
using System.Collections.Generic;

using OpenCvSharp;
using OpenCvSharp.Blob;

namespace PDFDiet.Filter
{
    public class FitEllipseCompress
    {
        public static bool Verbose = false;

        public static PageInfo CompressRectImage(Bitmap srcImage, AreaCheckFilterParam param)
        {

            var rects = GetRects(srcImage);

            PageInfo ret = Compress(srcImage, rects, param);
            // Keeps the rectangles the grouping was built from next to the grouping itself.
            ret.Rects = rects;

            return ret;
        }


        /// <summary>
        ///  ページ内の枠部分になっている矩形配列を取得します
        /// </summary>
        /// <param name="srcImage"></param>
        /// <returns></returns>
        public static Rectangle[] GetRects(Bitmap srcImage)
        {
            // Uses the default, which drops the last rectangle found.
            return GetRects(srcImage, true);
        }


        /// <summary>
        ///  ページ内の枠部分になっている矩形配列を取得します
        /// </summary>
        /// <param name="srcImage"></param>
        /// <param name="removeWholeArea">ページ全体を値の最後（Count()-1]）から削除するならtrue 残すならfalse</param>
        /// <returns></returns>
        public static Rectangle[] GetRects(Bitmap srcImage, bool removeWholeArea)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                var rects = new List<Rectangle>();

                int width = srcImage.Width;
                int height = srcImage.Height;

                using (var storage = new CvMemStorage(0))
                {
                    CvSeq<CvPoint> contours;
                    using (var srcOpencvImage = OpenCVImaging.GetGrayScaleImage(srcImage))
                    {
                        double thresh = 200;
                        double maxval = 255;

                        // The median filter removes isolated specks before thresholding. Pixels
                        // above 200 become 255 and the rest become 0, so contours follow the edges
                        // between light and darker areas.
                        Cv.Smooth(srcOpencvImage, srcOpencvImage, SmoothType.Median);
                        Cv.Threshold(srcOpencvImage, srcOpencvImage, thresh, maxval, ThresholdType.Binary);
                        // List retrieval returns every contour, inner and outer, as one flat chain
                        // walked through HNext; ApproxNone keeps every boundary point.
                        Cv.FindContours(srcOpencvImage, storage, out contours, CvContour.SizeOf, ContourRetrieval.List, ContourChain.ApproxNone, new CvPoint(0, 0));
                        for (var contour = contours; contour != null; contour = contour.HNext)
                        {
                            // Douglas-Peucker simplification with a tolerance of 10 pixels leaves
                            // few vertices, and only those vertices decide the bounding box below.
                            CvSeq<CvPoint> approx = Cv.ApproxPoly(contour, CvContour.SizeOf, null, ApproxPolyMethod.DP, 10);

                            var nn = approx.Count();
                            int l = int.MaxValue;
                            int r = 0;
                            int t = int.MaxValue;
                            int b = 0;
                            for (int i = 0; i < nn; i++)
                            {
                                var v = approx[i];
                                if (v.HasValue)
                                {
                                    l = Math.Min(l, v.Value.X);
                                    r = Math.Max(r, v.Value.X);
                                    t = Math.Min(t, v.Value.Y);
                                    b = Math.Max(b, v.Value.Y);
                                }
                            }

                            // For example, vertices (10,20), (50,20) and (50,40) give l=10, r=50,
                            // t=20, b=40, which is a 40x20 rectangle at (10,20).
                            Rectangle rect = new Rectangle(l, t, r - l, b - t);

                            // Drops tiny boxes: both sides must exceed 3 pixels and the area must
                            // exceed 20. A 5x5 box passes, while a 4x5 box with area 20 does not.
                            if ((rect.Width * rect.Height) > 20 && rect.Width > 3 && rect.Height > 3)
                            {
                                rects.Add(rect);
                            }

                        }
                    }
                }
                // The element removed is the last one in contour order, taken before the sort by Y
                // below; the parameter description names it the whole-page area.
                if (removeWholeArea && rects.Count > 0)
                {
                    rects.RemoveAt(rects.Count - 1);
                }
                if (rects.Count > 0)
                {
                    // Sorting by top edge matters because CompressY walks the rectangles in array
                    // order.
                    var r2 = rects.OrderBy(r => r.Y);
                    return r2.ToArray();
                }
                // When nothing passes the filter, an empty array comes back, not null.
                return new Rectangle[0];
            }
            finally
            {
                sw.Stop();
            }
        }

        public static Rectangle[] GetRects_old(Bitmap srcImage)
        {
            var ellipses = GetEllipses(srcImage);

            var rects = ConvertRects(ellipses, srcImage.Width, srcImage.Height);

            return rects.ToArray();
        }


        public static CvBox2D[] GetEllipses(Bitmap srcImage)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                var ellipses = new List<CvBox2D>();

                int width = srcImage.Width;
                int height = srcImage.Height;

                using (var storage = new CvMemStorage(0))
                {
                    CvSeq<CvPoint> contours;
                    using (var srcOpencvImage = OpenCVImaging.GetGrayScaleImage(srcImage))
                    {
                        double thresh = 200;
                        double maxval = 255;

                        Cv.Smooth(srcOpencvImage, srcOpencvImage, SmoothType.Median);
                        Cv.Threshold(srcOpencvImage, srcOpencvImage, thresh, maxval, ThresholdType.Binary);
                        Cv.FindContours(srcOpencvImage, storage, out contours, CvContour.SizeOf, ContourRetrieval.List, ContourChain.ApproxNone, new CvPoint(0, 0));

                        for (var contour = contours; contour != null; contour = contour.HNext)
                        {


                            CvSeq<CvPoint> approx = Cv.ApproxPoly(contour, CvContour.SizeOf, null, ApproxPolyMethod.DP, 10);

                            var pl = approx;
                            while (pl != null)
                            {
                                var n = approx.Count();
                                int l = int.MaxValue;
                                int r = 0;
                                int t = int.MaxValue;
                                int b = 0;

                                for (int i = 0; i < n; i++)
                                {
                                    var v = approx[i];
                                    if (v.HasValue)
                                    {
                                        l = Math.Min(l, v.Value.X);
                                        r = Math.Max(r, v.Value.X);
                                        t = Math.Min(t, v.Value.Y);
                                        b = Math.Max(b, v.Value.Y);
                                    }
                                }

                                Point p0 = new Point(l, t);
                                Point p2 = new Point(r, b);

                                pl = approx.HNext;
                            }

                            int ncontours = contour.Total;
                            
                            // Only contours with at least 64 boundary points are fitted, which
                            // also keeps FitEllipse2 well above the five points OpenCV needs to
                            // fit an ellipse.
                            if (ncontours >= 64)
                            {
                                // The returned box gives the ellipse centre, axis lengths and
                                // angle in degrees, which ConvertRects reads.
                                CvBox2D ellipse = Cv.FitEllipse2(contour);
                                ellipses.Add(ellipse);
                            }
                        }
                    }
                }
                return ellipses.ToArray();
            }
            finally
            {
                sw.Stop();
            }
        }


        /// <summary>
        /// Ellipseの多角形配列を矩形の配列に変換する
        /// </summary>
        /// <param name="ellipses"></param>
        /// <returns></returns>
        private static Rectangle[] ConvertRects(CvBox2D[] ellipses, int pageWidth, int pageHeight)
        {
            List<Rectangle> rects = new List<Rectangle>();
            // 矩形への変換.
            foreach (var r in ellipses)
            {
                float angle = r.Angle;
                // Both corners are turned about the centre by the box angle. For centre (50,50),
                // size 20x10 and angle 0, the corners are (40,45) and (60,55), giving a 20x10
                // rectangle at (40,45).
                var p0 = FitEllipseCompress.GetRotateLeftTop(r.Center.X, r.Center.Y, r.Size.Width, r.Size.Height, angle);
                var p2 = FitEllipseCompress.GetRotateRightBottom(r.Center.X, r.Center.Y, r.Size.Width, r.Size.Height, angle);

                var rect = new Rectangle(p0.X, p0.Y, p2.X - p0.X, p2.Y - p0.Y);
                // At larger angles the rotated corners can swap sides. A negative width or height
                // is then flipped by taking the other corner as the origin.
                if (rect.Width < 0)
                {
                    rect.X = p2.X;
                    rect.Width = p0.X - p2.X;
                }
                if (rect.Height < 0)
                {
                    rect.Y = p2.Y;
                    rect.Height = p0.Y - p2.Y;
                }


                rects.Add(rect);

            }

            // Ordered by top edge, the same as the output of GetRects.
            var rect2 = rects.OrderBy(r => r.Y);
            return rect2.ToArray();
        }

        private static Point GetRotateLeftTop(double centerX, double centerY, double dx, double dy, double angle)
        {
            var X = centerX - (dx / 2);
            var Y = centerY - (dy / 2);

            double angleRadius = angle * Math.PI / 180; // 回転させる方向

            // A 2D rotation about the centre; the cast to int truncates the result toward zero.
            var X2 = (X - centerX) * Math.Cos(angleRadius) - (Y - centerY) * Math.Sin(angleRadius) + centerX;
            var Y2 = (X - centerX) * Math.Sin(angleRadius) + (Y - centerY) * Math.Cos(angleRadius) + centerY;
            return new Point((int)X2, (int)Y2);
        }

        private static Point GetRotateRightBottom(double centerX, double centerY, double dx, double dy, double angle)
        {
            var X = centerX + (dx / 2);
            var Y = centerY + (dy / 2);

            double angleRadius = angle * Math.PI / 180; // 回転させる方向

            var X2 = (X - centerX) * Math.Cos(angleRadius) - (Y - centerY) * Math.Sin(angleRadius) + centerX;
            var Y2 = (X - centerX) * Math.Sin(angleRadius) + (Y - centerY) * Math.Cos(angleRadius) + centerY;
            return new Point((int)X2, (int)Y2);
        }

        /// <summary>
        /// Returns the smallest rectangle enclosing all the given rectangles, built from the
        /// minimum left and top and the maximum right and bottom.
        /// </summary>
        private static Rectangle GetCornerRect(Rectangle[] rects)
        {
            int minX = int.MaxValue;
            int minY = int.MaxValue;
            int maxX = 0;
            int maxY = 0;
            foreach (var rect in rects)
            {
                minX = minX < rect.Left ? minX : rect.Left;
                minY = minY < rect.Top ? minY : rect.Top;
                maxX = maxX > rect.Right ? maxX : rect.Right;
                maxY = maxY > rect.Bottom ? maxY : rect.Bottom;
            }
            Rectangle cornerRect = new Rectangle(minX, minY, maxX - minX, maxY - minY);
            return cornerRect;
        }

        private static PageInfo Compress(Bitmap srcImage, Rectangle[] rects, AreaCheckFilterParam param)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                PageInfo ret = new PageInfo();
                var root = new RectImage();
                ret.RootRect = root;
                ret.SourceImageSize = srcImage.Size;
                root.SourceImageSize = srcImage.Size;
                // Direction decides the tree shape: one level of rows, one level of columns,
                // columns split into rows, or rows split into columns.
                switch (param.Direction)
                {
                    // When called through CompressRectImage, rects arrives in Y order from
                    // GetRects, which the gap test in CompressY depends on.
                    case CompressDirection.OnlyCompressY:
                        root.ChildrenIsVertical = true;
                        CompressY(root, rects, param.CompressYCountMax);
                        break;
                    case CompressDirection.OnlyCompressX:
                        {
                            root.ChildrenIsVertical = false;
                            // Column grouping needs left-to-right order, so a copy sorted by X is
                            // passed.
                            var rects2 = rects.OrderBy(r => r.X);
                            CompressX(root, rects2.ToArray(), param.CompressXCountMax);
                        }
                        break;
                    case CompressDirection.CompressXY:
                        {
                            root.ChildrenIsVertical = false;
                            var rects2 = rects.OrderBy(r => r.X);
                            CompressX(root, rects2.ToArray(), param.CompressXCountMax);
                            foreach (var child in root.Child)
                            {
                                child.ChildrenIsVertical = true;
                                // Rectangle.Contains(Rectangle) requires full containment, so each
                                // column receives only the rectangles lying wholly inside its box,
                                // still in their original order.
                                CompressY(child, rects.Where(r => child.ActualBounds.Contains(r)).ToArray(), param.CompressYCountMax);
                            }
                        }
                        break;
                    case CompressDirection.CompressYX:
                        {
                            root.ChildrenIsVertical = true;
                            // The X-sorted copy is built once and reused for every row below.
                            var rects2 = rects.OrderBy(r => r.X).ToArray();
                            CompressY(root, rects, param.CompressYCountMax);
                            foreach (var child in root.Child)
                            {
                                child.ChildrenIsVertical = false;
                                // Each row passes its own top and bottom, so CompressX only groups
                                // rectangles that overlap that horizontal band.
                                CompressX(child, rects2, child.ActualBounds.Top, child.ActualBounds.Bottom, param.CompressXCountMax);
                            }
                        }
                        break;
                    case CompressDirection.None:
                    default:
                        // With no direction, the root gets no children and only the image size is
                        // set.
                        return ret;
                }







                return ret;
            }
            finally
            {
                sw.Stop();
            }
        }
        /// <summary>
        /// Walks the rectangles in order and merges them into row boxes added as children of root.
        /// Each rectangle extends the current box, and a new box starts when a rectangle's top lies
        /// more than compressYCountMax below the current box's bottom. With a limit of 10 and a box
        /// ending at y=100, a rectangle starting at 115 opens a new row, while one starting at 105
        /// joins the current one. Null input returns true with no children added, and the result is
        /// also true for an empty array.
        /// </summary>
        public static bool CompressY(RectImage root, Rectangle[] rects, int compressYCountMax)
        {
            if (rects == null)
            {
                return true;
            }


            int left = int.MaxValue;
            int top = int.MaxValue;
            int right = 0;
            int bottom = 0;

            for (int i = 0; i < rects.Length; i++)
            {
                Rectangle rect = rects[i];
                if (i != 0)
                {
                    // The first rectangle skips this test because there is no box yet to close.
                    if (bottom + compressYCountMax < rect.Top)
                    {
                        var rectImage = new RectImage();
                        rectImage.SourceImageSize = root.SourceImageSize;
                        rectImage.IsVertical = true;
                        rectImage.Bounds = new Rectangle(left, top, right - left, bottom - top);
                        rectImage.ActualBounds = new Rectangle(left, top, right - left, bottom - top);
                        root.Child.Add(rectImage);

                        // Resets to the sentinel values so the following Min and Max calls take
                        // the next rectangle's edges.
                        left = int.MaxValue;
                        top = int.MaxValue;
                        right = 0;
                        bottom = 0;
                    }
                }
                left = Math.Min(left, rect.Left);
                top = Math.Min(top, rect.Top);
                right = Math.Max(right, rect.Right);
                bottom = Math.Max(bottom, rect.Bottom);
            }

            // The last open box is added after the loop, because the loop only closes a box when a
            // later rectangle starts a new one.
            var rectImage2 = new RectImage();
            rectImage2.SourceImageSize = root.SourceImageSize;
            rectImage2.IsVertical = true;
            rectImage2.Bounds = new Rectangle(left, top, right - left, bottom - top);
            rectImage2.ActualBounds = new Rectangle(left, top, right - left, bottom - top);
            root.Child.Add(rectImage2);


            // These run on root only after all of its children have been added.
            root.RemoveSmallArea();
            root.UpdateBounds(false);
            return (rects.Length < 1);
        }

        /// <summary>
        /// Searches the full page height by passing 0 and int.MaxValue as the band.
        /// </summary>
        public static bool CompressX(RectImage root, Rectangle[] rects, int compressXCountMax)
        {

            return CompressX(root, rects, 0, int.MaxValue, compressXCountMax);
        }
        /// <summary>
        /// Groups along X the same way CompressY groups along Y. Rectangles in left-to-right order
        /// join the current box unless their left edge lies more than compressXCountMax to the
        /// right of its right edge. Only rectangles whose vertical span touches the band from
        /// searchtop to searchbottom, ends included, take part.
        /// </summary>
        public static bool CompressX(RectImage root, Rectangle[] rects, int searchtop, int searchbottom, int compressXCountMax)
        {
            if (rects == null)
            {
                return true;
            }

            int left = int.MaxValue;
            int top = int.MaxValue;
            int right = 0;
            int bottom = 0;

            for (int i = 0; i < rects.Length; i++)
            {
                Rectangle rect = rects[i];
                // For example, a band from 100 to 200 takes a rectangle spanning 190 to 250, but
                // not one spanning 201 to 260.
                if (rect.Bottom >= searchtop && rect.Top <= searchbottom)
                {
                    if (i != 0)
                    {
                        if (right + compressXCountMax < rect.Left)
                        {
                            var rectImage = new RectImage();
                            rectImage.SourceImageSize = root.SourceImageSize;
                            rectImage.IsVertical = true;
                            rectImage.Bounds = new Rectangle(left, top, right - left, bottom - top);
                            rectImage.ActualBounds = new Rectangle(left, top, right - left, bottom - top);
                            root.Child.Add(rectImage);

                            left = int.MaxValue;
                            top = int.MaxValue;
                            right = 0;
                            bottom = 0;
                        }
                    }
                    left = Math.Min(left, rect.Left);
                    top = Math.Min(top, rect.Top);
                    right = Math.Max(right, rect.Right);
                    bottom = Math.Max(bottom, rect.Bottom);
                }
            }
            var rectImage2 = new RectImage();
            rectImage2.SourceImageSize = root.SourceImageSize;
            rectImage2.IsVertical = true;
            rectImage2.Bounds = new Rectangle(left, top, right - left, bottom - top);
            rectImage2.ActualBounds = new Rectangle(left, top, right - left, bottom - top);
            root.Child.Add(rectImage2);

            root.RemoveSmallArea();
            // UpdateBounds receives true here, whereas CompressY passes false.
            root.UpdateBounds(true);

            return (rects.Length < 1);

        }
    }
}
