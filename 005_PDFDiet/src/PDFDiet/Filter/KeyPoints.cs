/*
 * Works on arrays of keypoints treated as boxes running from Pt to Pt plus Size on each axis: it
 * measures their overall bounding rectangle, drops points cut off from a neighbour by a gap, and
 * orders points by integer X. RemoveLonelyPoint drives the filtering. It passes the input order to
 * yRemove and an X-ordered copy from BucketSortX to xRemove. Both passes append to one shared
 * removed list and leave their own lists unchanged. Those entries are then deleted from a fresh
 * copy of the input.
 */
namespace PDFDiet.Filter
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using OpenCvSharp.CPlusPlus;

    /// <summary>
    /// キーポイントの集合関連の操作
    /// </summary>
    public class KeyPoints
    {
        /// <summary>
        /// Pairs a keypoint with its position in the input array so BucketSortX can report where
        /// each point moved.
        /// </summary>
        private class BucketSortContainer
        {
            public int Index;
            public KeyPoint Point;
        }

        /// <summary>
        /// キーポイントを囲う矩形の座標を求める。
        /// </summary>
        /// <param name="keypoints"></param>
        public static Rectangle GetCornerArea(KeyPoint[] keypoints)
        {
            // Null or empty input yields a zero-sized rectangle at the origin instead of an
            // exception.
            if (keypoints == null || keypoints.Length < 1)
            {
                return new Rectangle();
            }

            float pointMinX = float.MaxValue, pointMinY = float.MaxValue, pointMaxX = 0, pointMaxY = 0;
            foreach (var p in keypoints)
            {
                pointMinX = pointMinX > p.Pt.X ? p.Pt.X : pointMinX;
                pointMinY = pointMinY > p.Pt.Y ? p.Pt.Y : pointMinY;
                // The maximum edges add Size, so the box covers each point's extent to the right
                // and downward; e.g. Pt (10,20) with Size 4 reaches (14,24).
                pointMaxX = p.Pt.X + p.Size > pointMaxX ? p.Pt.X + p.Size : pointMaxX;
                pointMaxY = p.Pt.Y + p.Size > pointMaxY ? p.Pt.Y + p.Size : pointMaxY;
            }
            // The int casts truncate the float bounds, so fractional parts of the edges and sizes
            // are cut off.
            var retval = new Rectangle((int)pointMinX, (int)pointMinY, (int)(pointMaxX - pointMinX), (int)(pointMaxY - pointMinY));
            return retval;
        }

        /// <summary>
        /// キーポイント配列(時系列ソート済み)の中に孤立点があるものを除外した配列。
        /// </summary>
        /// <param name="isY">Y軸ソートか？</param>
        /// <param name="keypoints">キーポイント配列</param>
        /// <returns>キーポイント配列</returns>
        public static KeyPoint[] RemoveLonelyPoint(bool isY, KeyPoint[] keypoints)
        {
            var list = new List<KeyPoint>(keypoints);
            List<int> indexList;
            // The X-sorted copy lets xRemove compare horizontal neighbours, while yRemove uses the
            // input order as given.
            var bucketList = new List<KeyPoint>(BucketSortX(keypoints, out indexList));            //バケットソート
            var removed = new List<KeyPoint>();

            if (isY)
            {
                yRemove(list, ref removed);
                xRemove(bucketList, ref removed);
            }
            else
            {
                xRemove(bucketList, ref removed);
                yRemove(list, ref removed);
            }

            // List.Remove deletes only the first element equal to each entry, so a point flagged
            // by both passes appears twice in removed and accounts for two deletions.
            var retval = new List<KeyPoint>(keypoints);
            foreach (var point in removed)
            {
                retval.Remove(point);
            }
            return retval.ToArray();
        }

        public static void yRemove(List<KeyPoint> list, ref List<KeyPoint> removed)
        {
            for (int i = 0; i < list.Count - 1; i++)
            {
                var p1 = list[i];
                var p2 = list[i + 1];

                // A point is flagged when its bottom edge Y+Size lies above the next point's Y;
                // e.g. Y 10 with Size 5 against a next Y of 30 gives 15 < 30. The test only finds
                // vertical gaps if the list is ordered by Y.
                if ((p1.Pt.Y + p1.Size) < (p2.Pt.Y))
                {
                    removed.Add(p1);
                }
            }

            // 番兵
            if (list.Count > 2)
            {
                // With more than two points the last pair is checked again, so a trailing point
                // after a gap is flagged too; with exactly two, only the first point can be
                // flagged.
                var p1 = list[list.Count - 2];
                var p2 = list[list.Count - 1];

                if ((p1.Pt.Y + p1.Size) < (p2.Pt.Y))
                {
                    removed.Add(p2);
                }
            }
        }

        public static void xRemove(List<KeyPoint> list, ref List<KeyPoint> removed)
        {
            for (int i = 0; i < list.Count - 1; i++)
            {
                var p1 = list[i];
                var p2 = list[i + 1];

                // Same rule as yRemove on the X axis, applied to the X-sorted copy built in
                // RemoveLonelyPoint.
                if ((p1.Pt.X + p1.Size) < (p2.Pt.X))
                {
                    removed.Add(p1);
                }
            }

            // 番兵
            if (list.Count > 2)
            {
                var p1 = list[list.Count - 2];
                var p2 = list[list.Count - 1];

                if ((p1.Pt.X + p1.Size) < (p2.Pt.X))
                {
                    removed.Add(p2);
                }
            }
        }


        public static KeyPoint[] BucketSortX(KeyPoint[] keypoints)
        {
            // Convenience overload that discards the index mapping.
            List<int> indexList;
            return BucketSortX(keypoints, out indexList);
        }

        /// <summary>
        /// X座標を使ってバケットソートを行う。
        /// </summary>
        /// <param name="keypoints">キーポイント配列</param>
        /// <param name="indexList">ソートした結果、それぞれ何Index変わったか。</param>
        /// <returns>ソート済みキーポイント配列</returns>
        public static KeyPoint[] BucketSortX(KeyPoint[] keypoints, out List<int> indexList)
        {
            // Buckets are keyed by X truncated to int and enumerated in ascending key order;
            // points sharing a bucket keep their input order, not their fractional X order.
            var dict = new SortedDictionary<int, List<BucketSortContainer>>();
            var updateIndex = new List<int>();

            int index = 0;
            foreach (var key in keypoints)
            {
                int i = (int)key.Pt.X;
                if (!dict.ContainsKey(i))
                {
                    dict.Add(i, new List<BucketSortContainer>());
                }
                dict[i].Add(new BucketSortContainer() { Index = index, Point = key });
                index++;
            }

            var list = new List<KeyPoint>();

            // xキーでソートされた辞書
            foreach (var items in dict)
            {
                var containers = items.Value;
                foreach (var c in containers)
                {
                    list.Add(c.Point);
                    updateIndex.Add(c.Index);
                }
            }

            //updateIndexはソートされた結果、キーポイントの行番号が何行上がったか下がったかを調べるためのもの
            indexList = new List<int>();
            // Pre-filled with zeros so slots can be assigned by index; each slot is overwritten
            // because updateIndex holds every input index exactly once.
            for (int i = 0; i < keypoints.Length; i++)
            {
                indexList.Add(0);
            }

            for (int i = 0; i < updateIndex.Count; i++)
            {
                int originIndex = updateIndex[i];
                // indexList maps each input index to its sorted position: X values 5.7, 2.1, 5.2
                // give buckets 5, 2, 5, sorted order p1, p0, p2, updateIndex [1,0,2] and indexList
                // [1,0,2].
                indexList[originIndex] = i;
            }

            return list.ToArray();
        }
    }
}
