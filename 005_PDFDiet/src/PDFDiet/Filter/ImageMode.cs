/*
 * Holds per-page analysis results. PageInfo carries a page's index, source size, detected lines,
 * key points, rectangles and a tree of RectImage regions rooted at RootRect, plus a PageTOCInfo
 * with nombre measurements. Its derived members (the blank-page test, the area and the top and
 * bottom regions) are all read from RootRect. RootRect is created lazily, so reading it never
 * gives null, even after it has been set to null.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.XPath;
using OpenCvSharp;

namespace PDFDiet.Filter
{
    public class PageTOCInfo
    {
        public double Start; //ノンブルの開始
        public double End;//ノンブルの終了
        public double Size;//ノンブルのサイズ
        public double Y;//ノンブルの高さ位置
        public double X;//ノンブルの左右位置
        public bool IsNombreChange;//ノンブルが変化したか
        public double TopNombreWidth; // 上部のノンブルの幅
        public double BottomNombreWidth; // 下部のノンブルの幅

        public double LineSpace;

        public double LineSpaceingAve;

        public double LineSpaceingAvePer;

        public double TOCPoints;

    }

    public class PageInfo
    {
        public int PageIndex;

        public Size SourceImageSize;

        /// <summary>
        /// Created together with the page, so callers can write into PageTOCInfo without a null
        /// check unless they replace it.
        /// </summary>
        public PageTOCInfo PageTOCInfo = new PageTOCInfo();

        public PageLineDirection PageLineDirection;

        public RectImage[] Lines;

        public bool IsTOC;

        public float CenterXPer;

        public float CenterYPer;

        public float XPer;

        public float YPer;

        public OpenCvSharp.CPlusPlus.KeyPoint[] KeyPoint;

        public Rectangle[] Rects;

        public bool IsValidPage;

        /// <summary>
        /// あきページか
        /// </summary>
        public bool IsBlankPage
        {
            get
            {
                // A page counts as blank when analysis found no child regions, or when the first
                // child's Bounds equals the page's SourceImageSize.
                if (RootRect.Child.Count < 1) return true;

                if (RootRect.Child.First().Bounds.Equals(SourceImageSize)) return true;

                return false;
            }
        }

        private RectImage _RootRect;
        public RectImage RootRect
        {
            get
            {
                if (_RootRect == null) _RootRect = new RectImage();
                return _RootRect;
            }

            set { _RootRect = value; }
        }

        public int Area { get { if (RootRect == null) return 0; return RootRect.Bounds.Width * RootRect.Bounds.Height; } }

        /// <summary>
        /// TopRect and BottomRect are views on the first and last child of RootRect and are kept
        /// out of serialization. With no children they return a fresh RectImage that is not stored,
        /// so anything written to it is lost.
        /// </summary>
        [IgnoreDataMember]
        public RectImage TopRect { get { if (RootRect == null || RootRect.Child == null || RootRect.Child.Count == 0) return new RectImage(); return RootRect.Child[0]; } }

        [IgnoreDataMember]
        public RectImage BottomRect { get { if (RootRect == null || RootRect.Child == null || RootRect.Child.Count == 0) return new RectImage(); return RootRect.Child[RootRect.Child.Count - 1]; } }


        public override string ToString()
        {
            // The page number is shown 1-based, so PageIndex 0 prints as "1 : ...".
            return string.Format("{0} : {1} {2},{3}", PageIndex + 1, IsValidPage, TopRect.xPer, TopRect.widthPer);
        }
    }

}
