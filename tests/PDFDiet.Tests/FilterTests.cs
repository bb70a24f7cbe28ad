/*
 * Feeds drawn bitmaps through single filters and the full filter chain and checks the pixels that
 * come out. Filters read and rewrite a List<FilterParam> whose entries carry a page index, a
 * bitmap and a shared FilterChainParam; the chain test first runs the area check to fill that
 * param's BookInfo before FilterFactory's chain uses it. Ink and Colors measure results, and
 * PageWithBlocks draws solid or dotted blocks for the area detectors FastDietCompress and
 * FitEllipseCompress, whose key points and rectangle trees are then checked.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using PDFDiet.Filter;
using Xunit;

// libgdiplus draws text through pango, which crashes when tests draw pages on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PDFDiet.Tests
{
    public class FilterTests
    {
        /// <summary>Bounds of the pixels darker than mid-gray.</summary>
        static Rectangle Ink(Bitmap b)
        {
            // The box starts inverted (left at width, right at -1) so the first dark pixel sets
            // all four edges, and a right edge still at -1 at the end means no ink.
            int l = b.Width, t = b.Height, r = -1, btm = -1;
            using (var c = new Bitmap(b.Width, b.Height, PixelFormat.Format32bppArgb))
            {
                // Drawing into a 32bpp ARGB copy gives one int per pixel whatever the source
                // format; at 4 bytes a pixel the stride is Width * 4, so one Copy of Width *
                // Height ints covers every row.
                using (var g = Graphics.FromImage(c)) g.DrawImage(b, 0, 0, b.Width, b.Height);
                var d = c.LockBits(new Rectangle(0, 0, c.Width, c.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                var px = new int[c.Width * c.Height];
                System.Runtime.InteropServices.Marshal.Copy(d.Scan0, px, 0, px.Length);
                c.UnlockBits(d);
                for (int y = 0; y < c.Height; y++)
                    for (int x = 0; x < c.Width; x++)
                        if ((px[y * c.Width + x] & 0xff) < 128) { l = System.Math.Min(l, x); r = System.Math.Max(r, x); t = System.Math.Min(t, y); btm = System.Math.Max(btm, y); }
            }
            // Adding 1 to right and bottom makes the box include the last dark pixel, e.g. ink in
            // columns 0..99 gives width 100.
            return r < 0 ? Rectangle.Empty : Rectangle.FromLTRB(l, t, r + 1, btm + 1);
        }

        static HashSet<Color> Colors(Bitmap b)
        {
            var s = new HashSet<Color>();
            // Samples every second row and column, a quarter of the pixels, collecting each
            // distinct color seen.
            for (int y = 0; y < b.Height; y += 2)
                for (int x = 0; x < b.Width; x += 2) s.Add(b.GetPixel(x, y));
            return s;
        }

        [Fact]
        public void ZoomFillsTheTargetWithAPageOfItsAspect()
        {
            var page = new Bitmap(50, 100);
            using (var g = Graphics.FromImage(page)) g.Clear(Color.Black);
            var chain = new FilterChainParam();
            // One PageInfo is added for the single page at Index 0.
            chain.BookInfo.Pages.Add(new PageInfo());
            var list = new List<FilterParam> { new FilterParam { Index = 0, Image = page, ChainParam = chain } };
            // A 50 x 100 page has the same 1:2 aspect as the 100 x 200 target, so with no margin
            // the black page must cover it edge to edge.
            new ScaleImage { Param = new ScaleImageParam { Size = new Size(100, 200), Margin = 0 } }.GetImage(list);

            Assert.Equal(new Rectangle(0, 0, 100, 200), Ink(list[0].Image));
        }

        [Fact]
        public void UnsharpMaskOfSizeOneKeepsThePage()
        {
            var page = new Bitmap(20, 20);
            using (var g = Graphics.FromImage(page)) g.Clear(Color.Gray);
            var list = new List<FilterParam> { new FilterParam { Image = page, ChainParam = new FilterChainParam() } };
            // A size-1 mask on a flat gray page must leave the pixels at Gray, checked in the
            // middle at (10, 10).
            new IplImageFilter(new UnsharpMaskFilter { Param = new UnsharpMaskFilterParam { Size = 1 } }).GetImage(list);

            Assert.Equal(Color.Gray.ToArgb(), list[0].Image.GetPixel(10, 10).ToArgb());
        }

        [Fact]
        public void ChainCropsMarginsAndScalesToTheDevice()
        {
            var p = TestBook.Profile(BookMakerType.PDF);
            var page = TestBook.Page(1);
            var before = Ink(page);
            // Fill is the larger of ink width over page width and ink height over page height;
            // before the chain it must be under 0.6.
            float fillBefore = System.Math.Max((float)before.Width / page.Width, (float)before.Height / page.Height);
            // As Compressor does: the area check fills BookInfo, then the chain runs with it.
            var chain = new FilterChainParam();
            // The area check gets a clone, so the page handed to the chain below is untouched.
            new AreaCheckFilter().GetImage(new List<FilterParam> { new FilterParam { Index = 0, Image = (Bitmap)page.Clone(), ChainParam = chain } });
            chain.BookInfo.SortByPageIndex();
            PageRectAverage.SetRecompress(chain);
            var list = new List<FilterParam> { new FilterParam { Index = 0, Image = page, ChainParam = chain } };
            FilterFactory.GetInstance(p).GetImage(list);

            var result = Assert.Single(list).Image;
            // The output takes the size of the profile's selected reader, and its fill must exceed
            // 0.85.
            Assert.Equal(p.SelectedDocReader.Size, result.Size);
            var after = Ink(result);
            float fillAfter = System.Math.Max((float)after.Width / result.Width, (float)after.Height / result.Height);
            Assert.True(fillBefore < 0.6f && fillAfter > 0.85f, fillBefore + " -> " + fillAfter);
        }

        [Fact]
        public void SpreadSplitLeftToRightGivesLeftHalfFirst()
        {
            var spread = new Bitmap(400, 300);
            using (var g = Graphics.FromImage(spread)) { g.Clear(Color.White); g.FillRectangle(Brushes.Black, 0, 0, 200, 300); }
            // Horizontal split, left-to-right order, no margin: the 400-wide spread halves into
            // two 200 x 300 pages.
            var split = new SplitImageFilter { Param = new SplitImageFilterParam { Enable = true, Direction = SplitDirection.Horizontal, Order = SplitPageOrder.L2R, Margin = 0 } };
            var list = new List<FilterParam> { new FilterParam { Index = 3, Image = spread, ChainParam = new FilterChainParam() } };
            split.GetImage(list);

            Assert.Equal(2, list.Count);
            // Both halves keep the spread's Index 3.
            Assert.All(list, f => { Assert.Equal(3, f.Index); Assert.Equal(new Size(200, 300), f.Image.Size); });
            Assert.Equal(new Rectangle(0, 0, 200, 300), Ink(list[0].Image));
            // The left half carries the whole black fill and the right half has no ink, so L2R
            // puts the left half first.
            Assert.Equal(Rectangle.Empty, Ink(list[1].Image));
        }

        [Fact]
        public void OtsuBinarisationLeavesOnlyBlackAndWhite()
        {
            var page = new Bitmap(300, 200);
            using (var g = Graphics.FromImage(page))
            using (var text = new SolidBrush(Color.FromArgb(70, 70, 70)))
            {
                // Background 190, text 70 and a Gray (128) block between them; after binarising,
                // the sampled pixels must hold just two colors, text black and background white.
                g.Clear(Color.FromArgb(190, 190, 190));
                g.FillRectangle(text, 50, 50, 100, 40);
                g.FillRectangle(Brushes.Gray, 200, 120, 60, 60);
            }
            var binary = new BinaryImageFilter { Param = new BinaryImageFilterParam { Enable = true, Grayscale = false } };
            var list = new List<FilterParam> { new FilterParam { Image = page, ChainParam = new FilterChainParam() } };
            new IplImageFilter(binary).GetImage(list);

            var colors = Colors(list[0].Image);
            Assert.Equal(2, colors.Count);
            Assert.Equal(Color.Black.ToArgb(), list[0].Image.GetPixel(60, 60).ToArgb());
            Assert.Equal(Color.White.ToArgb(), list[0].Image.GetPixel(10, 10).ToArgb());
        }

        [Fact]
        public void FastKeyPointsFallInsideTheTextBlock()
        {
            var page = TestBook.Page(1);
            var block = Ink(page);
            // Inflating by 4 px on each side leaves room for corners found on the edge of the ink.
            block.Inflate(4, 4);
            var info = FastDietCompress.CompressRectImage(true, page, new AreaCheckFilterParam());

            // Over 100 key points must be found, all inside the inflated text block; the count is
            // the failure message.
            Assert.True(info.KeyPoint.Length > 100, info.KeyPoint.Length.ToString());
            Assert.All(info.KeyPoint, k => Assert.True(block.Contains((int)k.Pt.X, (int)k.Pt.Y), k.Pt.X + "," + k.Pt.Y));
        }

        [Fact]
        public void Jpeg2000WrittenByImagingReadsBackWithItsSize()
        {
            using (var book = new TestBook())
            {
                string png = book.Path("p.png"), jp2 = book.Path("p.jp2");
                using (var page = TestBook.Page(1, 620, 877)) page.Save(png, ImageFormat.Png);
                // ImageToJP2 must return true, and OpenCV reads the file back unchanged to confirm
                // the 620 x 877 size.
                Assert.True(Imaging.ImageToJP2(png, jp2));
                using (var image = OpenCvSharp.Cv.LoadImage(jp2, OpenCvSharp.LoadMode.Unchanged))
                {
                    Assert.Equal(620, image.Width);
                    Assert.Equal(877, image.Height);
                }
            }
        }

        /// <summary>A white page with black blocks, solid or (for the corner detector) as dots every 6 px, each a gray 3x3 square with a black cross.</summary>
        static Bitmap PageWithBlocks(bool dotted, int width, int height, params Rectangle[] blocks)
        {
            var page = new Bitmap(width, height);
            using (var g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                foreach (var r in blocks)
                {
                    if (!dotted) { g.FillRectangle(Brushes.Black, r); continue; }
                    // Dots start at the block's top-left and repeat every 6 px, so a 20 x 20 block
                    // holds 4 x 4 = 16 dots at offsets 0, 6, 12 and 18.
                    for (int y = r.Top; y < r.Bottom; y += 6)
                        for (int x = r.Left; x < r.Right; x += 6)
                        {   // the cross's centre is the one FAST corner of a dot
                            g.FillRectangle(Brushes.Gray, x, y, 3, 3);
                            // The black row through y + 1 and column through x + 1 form the cross,
                            // leaving the 4 corner pixels of each 3 x 3 square gray.
                            g.FillRectangle(Brushes.Black, x, y + 1, 3, 1);
                            g.FillRectangle(Brushes.Black, x + 1, y, 1, 3);
                        }
                }
            }
            return page;
        }

        [Fact]
        public void FastKeyPointsInTheBottomRightCellAreKept()
        {
            // One 20 x 20 dotted block sits near the bottom-right corner of a 400 x 300 page,
            // reaching x 380 and y 270.
            var info = FastDietCompress.CompressRectImage(true, PageWithBlocks(true, 400, 300, new Rectangle(360, 250, 20, 20)), new AreaCheckFilterParam());

            Assert.NotEmpty(info.KeyPoint);
            // Every key point must lie within the block grown by 5 px on each side, x 355..385 and
            // y 245..275.
            Assert.All(info.KeyPoint, k => Assert.True(new Rectangle(355, 245, 30, 30).Contains((int)k.Pt.X, (int)k.Pt.Y), k.Pt.X + "," + k.Pt.Y));
        }

        [Theory]
        [InlineData(CompressDirection.CompressXY)]
        [InlineData(CompressDirection.CompressYX)]
        public void FastNestedAreasStayInsideTheirParent(CompressDirection direction)
        {
            // Two dotted blocks in opposite corners must give the root two children in either
            // direction.
            var page = PageWithBlocks(true, 400, 400, new Rectangle(60, 60, 20, 20), new Rectangle(310, 310, 20, 20));
            var root = FastDietCompress.CompressRectImage(false, page, new AreaCheckFilterParam { Direction = direction }).RootRect;

            Assert.Equal(2, root.Child.Count);
            // Each grandchild's ActualBounds must lie within the ActualBounds of the child above
            // it.
            Assert.All(root.Child, c => Assert.All(c.Child, n => Assert.True(c.ActualBounds.Contains(n.ActualBounds), c + " / " + n)));
        }

        [Theory]
        [InlineData(CompressDirection.CompressXY, "2,2")]
        [InlineData(CompressDirection.CompressYX, "2,1,1")]
        public void FitEllipseSplitsEachAreaByItsOwnRectangles(CompressDirection direction, string childCounts)
        {
            // Top: one block at the right, one a little lower at the left; then one at the right; then one at the left.
            var page = PageWithBlocks(false, 400, 400, new Rectangle(240, 30, 100, 60), new Rectangle(40, 40, 100, 50), new Rectangle(240, 150, 100, 60), new Rectangle(40, 260, 100, 60));
            var root = FitEllipseCompress.CompressRectImage(page, new AreaCheckFilterParam { Direction = direction }).RootRect;

            // Each root child's child count, joined with commas: "2,1,1" means three areas under
            // the root holding 2, 1 and 1 areas.
            Assert.Equal(childCounts, string.Join(",", root.Child.ConvertAll(c => c.Child.Count)));
        }

        [Fact]
        public void FitEllipseKeepsALoneContentRectangle()
        {
            // A single solid block must yield exactly one rectangle, and it must enclose the whole
            // 120 x 60 block.
            var rect = Assert.Single(FitEllipseCompress.GetRects(PageWithBlocks(false, 400, 300, new Rectangle(100, 80, 120, 60))));
            Assert.True(rect.Contains(new Rectangle(100, 80, 120, 60)), rect.ToString());
        }
    }
}
