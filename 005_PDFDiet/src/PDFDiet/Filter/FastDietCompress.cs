/*
 * Finds the layout of a page image by detecting FAST corner keypoints and splitting the page into
 * rectangular regions wherever a run of empty strips separates clusters of points. GetPoints
 * produces the keypoints, thinned by a grid density filter and returned sorted by Y. CompressY and
 * CompressX then sweep strips along one axis and group consecutive strips that touch a keypoint
 * into child RectImage nodes of a given root. Compress chooses the sweep order from
 * AreaCheckFilterParam.Direction, and RecognizeLayout runs a fixed-parameter split. The X sweep
 * needs points sorted by X, so callers pass them through BucketSort(true, ...) first, while the Y
 * sweep relies on the Y order that GetPoints returns.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Imaging;

using SybeVo.Data;

using OpenCvSharp.CPlusPlus;
using OpenCvSharp;

using System.Diagnostics;

namespace PDFDiet.Filter
{
    public class FastDietCompress
    {
        #region static paramentor
        public static bool Verbose = true;
        #endregion

        /// <summary>
        /// Points from GetPoints are already Y-sorted, which Compress relies on for its Y sweeps;
        /// they are stored on the result only when enableKeyPoint is set.
        /// </summary>
        public static PageInfo CompressRectImage(bool enableKeyPoint, Bitmap srcImage, AreaCheckFilterParam param)
        {
            KeyPoint[] points = GetPoints(srcImage, param.threshold, param.nonmax);

            PageInfo info = Compress(srcImage, points, param);
            if (enableKeyPoint)
            {
                info.KeyPoint = points;
            }

            return info;
        }
        public static KeyPoint[] GetPoints(Bitmap srcImage, int threshold, bool nonmax)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                KeyPoint[] points;
                // A median filter smooths the grayscale copy in place to suppress isolated noise
                // pixels before FAST looks for corners; the using blocks release the native image
                // and matrix.
                using (var ipl = OpenCVImaging.GetGrayScaleImage(srcImage))
                {
                    // ノイズ除去
                    Cv.Smooth(ipl, ipl, SmoothType.Median);
                    using (var mat = new Mat(ipl))
                    {
                        // threshold is the intensity difference the surrounding pixel ring must
                        // exceed for a corner; nonmax turns on non-maximum suppression so adjacent
                        // detections collapse to the strongest one.
                        CvCpp.FAST(mat, out points, threshold, nonmax);
                    }
                }
                // RemovePoint drops sparse points and returns the rest sorted by Y.
                points = RemovePoint(srcImage.Size, points);
                return points;
            }
            finally
            {
                sw.Stop();
            }

        }
        public static PageInfo RecognizeLayout(int pageindex, bool enableKeyPoint, Bitmap srcImage, AreaCheckFilterParam param)
        {
            var sw = new Stopwatch();
            sw.Start();

            // 角を求める
            var points = GetPoints(srcImage, param.threshold, param.nonmax);

            // xに関して並び替える
            var pointsx = BucketSort(true, points);

            // 下ごしらえ
            var rootY = new RectImage
            {
                SourceImageSize = srcImage.Size,
                ActualBounds = new Rectangle(new Point(0, 0), srcImage.Size)
            };
            var rootX = new RectImage
            {
                SourceImageSize = srcImage.Size,
                ActualBounds = new Rectangle(new Point(0, 0), srcImage.Size)
            };

            // Both sweeps start from the whole page with a gap of 20 empty one-pixel strips. Width
            // and Height are passed as end coordinates, which equal Right and Bottom here because
            // the root rectangle starts at the origin.
            CompressX(rootX, pointsx, rootX.ActualBounds.Left, rootX.ActualBounds.Width, rootX.ActualBounds.Top, rootX.ActualBounds.Bottom, 20, 1);
            CompressY(rootY, points, rootY.ActualBounds.Top, rootY.ActualBounds.Height, rootY.ActualBounds.Left, rootY.ActualBounds.Width, 20, 1);

            var nextroot = (rootX.Child.Count > rootY.Child.Count) ? rootX : rootY;

            // This assignment replaces the result of the child-count comparison above, so the
            // returned tree is always the Y split.
            nextroot = rootY;

            sw.Stop();

            return new PageInfo
            {
                RootRect = nextroot,
                KeyPoint = enableKeyPoint ? points : null
            };

        }
        /// <summary>
        /// Alternates the sweep axis level by level with a gap of 5 one-pixel strips: a node made
        /// by a Y sweep (IsVertical) is split along X, and the other kind along Y. Recursion
        /// continues only when a split produced more than one child, so a region that no longer
        /// divides ends the descent. Both sorted arrays are passed down so each axis gets points in
        /// the order its sweep needs.
        /// </summary>
        private static void CompressRecursive(RectImage root, KeyPoint[] pointsy, KeyPoint[] pointsx)
        {
            if (root.IsVertical)
            {
                CompressX(root, pointsx, root.ActualBounds.Left, root.ActualBounds.Right, root.ActualBounds.Top, root.ActualBounds.Bottom, 5, 1);
                if (root.Child.Count > 1)
                {
                    foreach (var tt in root.Child)
                    {
                        CompressRecursive( tt, pointsy, pointsx);
                    }
                }
            }
            else
            {
                CompressY(root, pointsy, root.ActualBounds.Top, root.ActualBounds.Bottom, root.ActualBounds.Left, root.ActualBounds.Right, 5, 1);
                if (root.Child.Count > 1)
                {
                    foreach (var tt in root.Child)
                    {
                        CompressRecursive( tt, pointsy, pointsx);
                    }
                }
            }
        }
        /// <summary>
        /// Keeps only the keypoints whose FAST response is at least 40.
        /// </summary>
        private static KeyPoint[] RemoveWeakResponse(KeyPoint[] keypoints)
        {
            float avg = 0;
            float max = 0;
            float min = float.MaxValue;
            var newpoints = new List<KeyPoint>();
            foreach (var p in keypoints)
            {
                max = Math.Max(max, p.Response);
                min = Math.Min(min, p.Response);

                avg += p.Response;

                if (p.Response >= 40)
                {
                    newpoints.Add(p);
                }
            }
            avg = avg / keypoints.Length;

            return newpoints.ToArray();
        }
        /// <summary>
        /// Density filter: points are binned into 50-pixel square cells, and every cell holding
        /// fewer than 3 points is discarded, so isolated specks vanish while text and lines, which
        /// give dense corners, survive. Null or empty input is returned as is.
        /// </summary>
        private static KeyPoint[] RemovePoint(Size imageSize, KeyPoint[] keypoints)
        {
            var sw = new Stopwatch();
            sw.Start();
            if (keypoints == null || keypoints.Length < 1)
            {
                return keypoints;
            }

            try
            {

// 領域でくくる
// 点の数が少ない領域は除く
                int reso = 50;
                // The cell count per axis is rounded up so a partial cell at the right or bottom
                // edge still gets a bin; a 120x80 image gives x = 3 and y = 2, six cells.
                int x = (int)Math.Ceiling((float)imageSize.Width / reso);
                int y = (int)Math.Ceiling((float)imageSize.Height / reso);
                var areaIndexer = new List<List<KeyPoint>>();
                for (int i = 0; i < x * y; i++)
                {
                    areaIndexer.Add(new List<KeyPoint>());
                }
                foreach (var pt in keypoints)
                {
                    // The cell index is floor(coordinate / 50): in the 120x80 example a point at
                    // (75, 60) lands in column 1 and row 1, so ci = 1 + 1 * 3 = 4.
                    var cx = (pt.Pt.X < reso) ? 0 : (int)Math.Floor(pt.Pt.X / reso);
                    var cy = (pt.Pt.Y < reso) ? 0 : (int)Math.Floor(pt.Pt.Y / reso);

                    // Only the row is pulled back into range when a coordinate sits exactly on the
                    // bottom edge; an index outside the list throws, and the empty catch below
                    // skips that point.
                    cy = (cy == y) ? cy - 1 : cy;

                    var ci = cx + cy * x;

                    try
                    {
                        areaIndexer[ci].Add(pt);
                    }
                    catch (Exception ex)
                    {

                    }
                }
                // The loop walks backwards so RemoveAt does not shift cells that are still to be
                // checked.
                for (int i = areaIndexer.Count - 1; i >= 0; i--)
                {
                    if (areaIndexer[i].Count < 3)
                    {
                        areaIndexer.RemoveAt(i);
                    }
                }

                // バケットソートを使っています
                var newpt = new List<KeyPoint>();
                foreach (var t in areaIndexer)
                {
                    newpt.AddRange(t);
                }
                List<int> indexList;
                // Concatenating the cells orders points by cell, not by Y, so the result is sorted
                // by Y again here for the sweeps that follow.
                keypoints = BucketSort(false, newpt.ToArray(), out indexList);

                return keypoints;
            }
            finally
            {
                sw.Stop();
            }
        }
        /// <summary>
        /// Marks points separated from their neighbour by more than their own size, once in the
        /// list's given order using Y gaps and once in X order using X gaps, then deletes every
        /// marked point from a copy of the input. isY changes only which pass runs first, since
        /// both passes add to the same removed list.
        /// </summary>
        private static KeyPoint[] RemoveLonelyPoint(bool isY, KeyPoint[] keypoints)
        {
            var list = new List<KeyPoint>(keypoints);
            List<int> indexList = new List<int>();
            var ptList = new List<KeyPoint>(BucketSort(true, keypoints, out indexList));

            var removed = new List<KeyPoint>();
            if (isY)
            {
                yRemove(list, ref removed);
                xRemove(ptList, ref removed);
            }
            else
            {
                xRemove(ptList, ref removed);
                yRemove(list, ref removed);
            }

            var remaining = new List<KeyPoint>(keypoints);
                foreach (var p in removed)
                {
                    remaining.Remove(p);
                }
                return remaining.ToArray();
        }

        private static void yRemove(List<KeyPoint> list, ref List<KeyPoint> removed)
        {
            // Each point is compared with the next one in list order, and the earlier point is
            // marked when its bottom (Y + Size) lies above the next point's Y; for example, Y 10
            // with Size 5 against Y 20 gives 15 < 20. The gap is a vertical gap only when the list
            // is in Y order.
            for (int i = 0; i < list.Count - 1; i++)
            {
                var p = list[i];
                var p2 = list[i + 1];

                if (p.Pt.Y + p.Size < p2.Pt.Y)
                {
                    removed.Add(p);
                }
            }
            // The loop never marks the last point, so it is checked here against the one before
            // it; with two or fewer points this step is skipped.
            if (list.Count > 2)
            {
                var pLast2 = list[list.Count - 2];
                var pLast1 = list[list.Count - 1];

                if (pLast2.Pt.Y + pLast2.Size < pLast1.Pt.Y)
                {
                    removed.Add(pLast1);
                }
            }
        }
        /// <summary>
        /// Works the same way as yRemove along X, for a list sorted by X.
        /// </summary>
        private static void xRemove(List<KeyPoint> list, ref List<KeyPoint> removed)
        {
            for (int i = 0; i < list.Count - 1; i++)
            {
                var p = list[i];
                var p2 = list[i + 1];

                if (p.Pt.X + p.Size < p2.Pt.X)
                {
                    removed.Add(p);
                }
            }
            if (list.Count > 2)
            {
                var pLast2 = list[list.Count - 2];
                var pLast1 = list[list.Count - 1];

                if (pLast2.Pt.X + pLast2.Size < pLast1.Pt.X)
                {
                    removed.Add(pLast1);
                }
            }
        }

        /// <summary>
        /// Pairs a point with its position in the input so BucketSort can report where each
        /// original point ended up.
        /// </summary>
        private class BucketSortContainer
        {
            public int Index;
            public KeyPoint Point;
        }

        private static KeyPoint[] BucketSort(bool isX, KeyPoint[] keypoints)
        {
            List<int> indexList;
            return BucketSort(isX, keypoints, out indexList);
        }
        /// <summary>
        /// A stable sort by the truncated X or Y coordinate: a SortedDictionary keys the buckets,
        /// and points with equal keys keep their input order. indexList maps each original index to
        /// its new position. For Y values 30, 10, 30 the output order is points 1, 0, 2, and
        /// indexList is [1, 0, 2].
        /// </summary>
        private static KeyPoint[] BucketSort(bool isX, KeyPoint[] keypoints, out List<int> indexList)
        {
            var dic = new SortedDictionary<int, List<BucketSortContainer>>();

            var indexHolder = new List<int>();

            var index = 0;
            foreach (var pt in keypoints)
            {
                var i = isX ? (int)pt.Pt.X : (int)pt.Pt.Y;
                if (!dic.ContainsKey(i))
                {
                    dic.Add(i, new List<BucketSortContainer>());
                }
                dic[i].Add(new BucketSortContainer
                {
                    Index = index,
                    Point = pt
                });
                index++;
            }
            var newKeypoint = new List<KeyPoint>();
            foreach (var p in dic)
            {
                var pt = p.Value;

                foreach (var t in pt)
                {
                    newKeypoint.Add(t.Point);
                    indexHolder.Add(t.Index);
                }
            }
            indexList = new List<int>();
            for (int i = 0; i < keypoints.Length; i++)
            {
                indexList.Add(0);
            }
            for (int i = 0; i < indexHolder.Count; i++)
            {
                var originIndex = indexHolder[i];
                indexList[originIndex] = i;
            }

            return newKeypoint.ToArray();
        }
        /// <summary>
        /// Builds a one- or two-level tree under a new root according to param.Direction. XY first
        /// cuts columns over the whole page and then splits each column into rows within its actual
        /// bounds, and YX does the reverse. An unrecognised direction returns a root with no
        /// children.
        /// </summary>
        private static PageInfo Compress(Bitmap srcImage, KeyPoint[] keypoints, AreaCheckFilterParam param)
        {
            var sw = new Stopwatch();
            sw.Start();

            try
            {
                var ret = new PageInfo();
                var root = new RectImage();
                ret.RootRect = root;
                ret.SourceImageSize = srcImage.Size;
                root.SourceImageSize = srcImage.Size;

                switch (param.Direction)
                {
                    case CompressDirection.OnlyCompressY:
                        root.ChildrenIsVertical = true;
                        // The keypoints arrive Y-sorted from GetPoints, so no re-sort is needed
                        // for a Y sweep.
                        CompressY(root, keypoints, param.CompressYCountMax, param.CompressYStep);
                        break;
                    case CompressDirection.OnlyCompressX:
                        root.ChildrenIsVertical = false;
                        CompressX(root, BucketSort(true, keypoints), param.CompressXCountMax, param.CompressXStep);
                        break;
                    case CompressDirection.CompressXY:
                        root.ChildrenIsVertical = false;
                        CompressX(root, BucketSort(true, keypoints), param.CompressXCountMax, param.CompressXStep);
                        foreach (RectImage child in root.Child)
                        {
                            child.ChildrenIsVertical = true;
                            CompressY(child, keypoints, child.ActualBounds.Top, child.ActualBounds.Bottom, child.ActualBounds.Left, child.ActualBounds.Right, param.CompressYCountMax, param.CompressYStep);
                        }
                        break;
                    case CompressDirection.CompressYX:
                        root.ChildrenIsVertical = true;
                        CompressY(root, keypoints, param.CompressYCountMax, param.CompressYStep);
                        // The X-sorted array is built once and reused for every row, because the X
                        // sweep needs points in X order.
                        var pointsx = BucketSort(true, keypoints);
                        foreach (RectImage child in root.Child)
                        {
                            child.ChildrenIsVertical = false;
                            CompressX(child, pointsx, child.ActualBounds.Left, child.ActualBounds.Right, child.ActualBounds.Top, child.ActualBounds.Bottom, param.CompressXCountMax, param.CompressXStep);
                        }
                        break;
                    default:
                        break;
                }

                return ret;
            }
            finally
            {
                sw.Stop();
            }
        }
        private static bool CompressY(RectImage root, KeyPoint[] keypoints, int compressYCountMax, int compressYStep)
        {
            return CompressY(root, keypoints, 0, root.SourceImageSize.Height, 0, root.SourceImageSize.Width, compressYCountMax, compressYStep);
        }
        /// <summary>
        /// Sweeps horizontal strips yStep tall from starttop to endbottom. Within each strip it
        /// scans keypoints, expected in Y order, from the index of the previous hit and stops at
        /// the first miss after a hit. A run of strips with hits becomes one child once
        /// compressYCountMax consecutive strips come up empty, and its actual bounds span the
        /// horizontal extent of the hits, clamped to searchleft and searchright. Returns true when
        /// nothing survived RemoveSmallArea and a whole-page child was inserted instead.
        /// </summary>
        private static bool CompressY(RectImage root, KeyPoint[] keypoints, int starttop, int endbottom, int searchleft, int searchright, int compressYCountMax, int compressYStep)
        {
            bool isHit = false;
            int start = -1;
            int end = 0;
            int compressCount = 0;
            int compressYCount = compressYCountMax;
            int yStep = compressYStep;

            int boundMin = int.MaxValue;
            int boundMax = 0;

            int predXNum = 0;
            for (int y = starttop; y < endbottom; y += yStep)
            {
                var rect = new Rectangle(searchleft, y, searchright - searchleft, yStep);
                for (int i = predXNum; i < keypoints.Length; i++)
                {
                    var p = keypoints[i];
                    // Each keypoint is treated as a Size x Size square anchored at its position.
                    if (rect.IntersectsWith(new Rectangle((int)p.Pt.X, (int)p.Pt.Y, (int)p.Size, (int)p.Size)))
                    {
                        isHit = true;
                        predXNum = i;
                        // Tracks the horizontal extent of the current region, widened by each
                        // point's Size on both sides and kept inside the search range.
                        boundMin = (int)(Math.Max(Math.Min((float)boundMin, p.Pt.X - p.Size), (float)searchleft));
                        boundMax = (int)(Math.Min(Math.Max((float)boundMax, p.Pt.X + p.Size), (float)searchright));
                    }
                    else if (isHit)
                    {
                        break;
                    }
                }
                if (isHit)
                {
                    end = y;
                    if (start == -1)
                    {
                        start = y;
                    }
                    isHit = false;
                    compressCount = 0;
                }
                else
                {
                    compressCount++;
                    // Example with yStep 1 and a limit of 20: hits from y = 100 to 130 followed by
                    // empty rows 131 to 150 emit a child at y = 100 with height 130 - 100 + 1 = 31
                    // when y reaches 150.
                    if (compressCount >= compressYCount)
                    {
                        compressCount = 0;

                        if (start != -1)
                        {
                            var r = new RectImage();
                            r.SourceImageSize = root.SourceImageSize;
                            r.IsVertical = true;
                            r.Bounds = new Rectangle(searchleft, start, searchright, (end - start + yStep));
                            r.ActualBounds = new Rectangle(boundMin, start, boundMax - boundMin, (end - start + yStep));

                            root.Child.Add(r);
                            // Resetting start and the bounds lets the next run of hits begin a
                            // fresh region.
                            start = -1;

                            boundMin = int.MaxValue;
                            boundMax = 0;
                        }
                    }
                }
            }
            RectImage adds = null;
            // A region still open when the sweep reaches the end is emitted here, and its height
            // is end - start, without the extra step added above.
            if (start != -1)
            {
                adds = new RectImage();
                adds.SourceImageSize = root.SourceImageSize;
                adds.IsVertical = true;
                adds.Bounds = new Rectangle(searchleft, start, searchright, (end - start));
                adds.ActualBounds = new Rectangle(boundMin, start, boundMax - boundMin, (end - start));

                root.Child.Add(adds);
            }

            bool white = false;

            // Regions judged too small are dropped before the empty check, so a page with only
            // tiny regions is also treated as blank.
            root.RemoveSmallArea();

            if (root.Child.Count == 0)
            {
                white = true;
                root.Child.Add(new RectImage
                {
                    SourceImageSize = root.SourceImageSize,
                    IsVertical = true,
                    ActualBounds = new Rectangle(new Point(0, 0), root.SourceImageSize),
                    Bounds = new Rectangle(new Point(0, 0), root.SourceImageSize)
                });
            }

            root.UpdateBounds(false);

            return white;

        }
        private static bool CompressX(RectImage root, KeyPoint[] keypoints, int compressXCountMax, int compressXStep)
        {
            return CompressX(root, keypoints, 0, root.SourceImageSize.Width, 0, root.SourceImageSize.Height, compressXCountMax, compressXStep);
        }
        /// <summary>
        /// Mirrors CompressY with the axes swapped: it sweeps vertical strips xStep wide from
        /// startleft to endright, expects keypoints in X order, and clamps the vertical extent of
        /// hits to searchtop and searchbottom. Children are created with IsVertical false, while
        /// the whole-page fallback child is created with IsVertical true.
        /// </summary>
        private static bool CompressX(RectImage root, KeyPoint[] keypoints, int startleft, int endright, int searchtop, int searchbottom, int compressXCountMax, int compressXStep)
        {
            bool isHit = false;
            int start = -1;
            int end = 0;
            int compressCount = 0;
            int compressXCount = compressXCountMax;
            int xStep = compressXStep;


            int boundMin = int.MaxValue;
            int boundMax = 0;

            int predXNum = 0;
            for (int x = startleft; x < endright; x += xStep)
            {
                var rect = new Rectangle(x, searchtop, xStep, searchbottom - searchtop);
                for (int i = predXNum; i < keypoints.Length; i++)
                {
                    var p = keypoints[i];
                    if (rect.IntersectsWith(new Rectangle((int)p.Pt.X, (int)p.Pt.Y, (int)p.Size, (int)p.Size)))
                    {
                        isHit = true;
                        predXNum = i;
                        boundMin = (int)(Math.Max(Math.Min((float)boundMin, p.Pt.Y - p.Size), (float)searchtop));
                        boundMax = (int)(Math.Min(Math.Max((float)boundMax, p.Pt.Y + p.Size), (float)searchbottom));
                    }
                    else if (isHit)
                    {
                        break;
                    }
                }
                if (isHit)
                {
                    end = x;
                    if (start == -1)
                    {
                        start = x;
                    }
                    isHit = false;
                    compressCount = 0;
                }
                else
                {
                    compressCount++;
                    if (compressCount >= compressXCount)
                    {
                        compressCount = 0;

                        if (start != -1)
                        {
                            var r = new RectImage();
                            r.SourceImageSize = root.SourceImageSize;
                            r.IsVertical = false;
                            r.Bounds = new Rectangle(start, searchtop, (end - start + xStep), searchbottom);
                            r.ActualBounds = new Rectangle(start, boundMin, (end - start + xStep), boundMax - boundMin);

                            root.Child.Add(r);
                            start = -1;

                            boundMin = int.MaxValue;
                            boundMax = 0;
                        }
                    }
                }
            }
            RectImage adds = null;
            if (start != -1)
            {
                adds = new RectImage();
                adds.SourceImageSize = root.SourceImageSize;
                adds.IsVertical = false;
                adds.Bounds = new Rectangle(start, searchtop, (end - start + xStep), searchbottom);
                // The final region's actual width is end - start, while its Bounds width above
                // includes the extra step.
                adds.ActualBounds = new Rectangle(start, boundMin, (end - start), boundMax - boundMin);

                root.Child.Add(adds);
            }

            bool white = false;

            root.RemoveSmallArea();

            if (root.Child.Count == 0)
            {
                white = true;
                root.Child.Add(new RectImage
                {
                    SourceImageSize = root.SourceImageSize,
                    IsVertical = true,
                    ActualBounds = new Rectangle(new Point(0, 0), root.SourceImageSize),
                    Bounds = new Rectangle(new Point(0, 0), root.SourceImageSize)
                });
            }

            root.UpdateBounds(true);

            return white;
        }
    }
}
