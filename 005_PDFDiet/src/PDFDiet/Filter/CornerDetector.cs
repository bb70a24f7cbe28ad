/*
 * Runs a corner or feature detector over each rendered layer image and replaces the layer's Bitmap
 * with a copy that has the detected points drawn on it. GetImage walks the layers, skips any that
 * lack an image or chain parameters, and dispatches on DetectorType to EigenValue, Harris or Fast;
 * it times the whole pass into Elapsed. EigenValue and Harris use OpenCV's GoodFeaturesToTrack
 * followed by sub-pixel refinement, then draw circles. Fast uses the FAST keypoint detector,
 * paints the keypoints, and passes the marked image to FastDiet, which traces area statistics and
 * outlines the keypoints' bounding box in red and the DetectRect rectangle in blue.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using OpenCvSharp;
using OpenCvSharp.CPlusPlus;

namespace PDFDiet.Filter
{
    /// <summary>
    /// 四隅検出フィルタ
    /// </summary>
    public class CornerDetector : BitmapFilterBase
    {
        /// <summary>
        /// MemberwiseClone is a shallow copy: the clone gets its own DetectorType value but shares
        /// any referenced objects.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Chooses the detector that GetImage uses; any value without its own case falls to Fast.
        /// </summary>
        public DetectorType DetectorType = DetectorType.Fast;

        public CornerDetector()
        {
            DetectorType = DetectorType.Fast;
        }

        public CornerDetector(DetectorType type)
        {
            DetectorType = type;
        }

        /// <summary>
        /// The list is changed in place: each usable layer's Image reference is swapped for the
        /// marked result, so callers read the results from the same FilterParam objects they passed
        /// in.
        /// </summary>
        public override void GetImage(List<FilterParam> srcImages)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                //現在のパラメータ取得
                var param = (ScaleImageParam)this.Param;

                //各レイヤ単位の画像を取得する
                foreach (var layer in srcImages)
                {
                    //指定されたパラメータとレンダリング済み画像があるかどうかを調べる
                    if (layer == null || layer.Image == null || layer.ChainParam == null)
                    {
                        // A layer missing its image or chain parameters passes through unchanged.
                        continue;
                    }


                    Bitmap image0 = layer.Image;
                    FilterChainParam chainParam = layer.ChainParam;
                    switch (DetectorType)
                    {
                        case DetectorType.EigenValue:
                            layer.Image = EigenValue(layer.Image);
                            break;
                        case DetectorType.Harris:
                            layer.Image = Harris(layer.Image);
                            break;
                        case DetectorType.Fast:
                        default:
                            layer.Image = Fast(layer.Image);
                            break;
                    }
                }
            }
            finally
            {
                // Stopping the watch in finally records Elapsed even when a detector throws; the
                // exception still propagates to the caller.
                sw.Stop();
                Elapsed = sw.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// Finds up to 150 corners with GoodFeaturesToTrack using the Harris score, refines them to
        /// sub-pixel positions, and draws each one on a colour copy of the source image, which
        /// becomes the result.
        /// </summary>
        private Bitmap Harris(Bitmap srcImage)
        {
            Bitmap destImage = null;
            const int CornerCount = 150;

            // img is the colour surface the markers are drawn on; detection runs on the separate
            // grey image.
            using (IplImage img = BitmapConverter.ToIplImage(srcImage))
            {
                // コーナー検出・テスト
                using (IplImage imgGray = OpenCVImaging.GetGrayScaleImage(srcImage))
                {
                    // eigImg and tmpImg are 32-bit float, single-channel scratch buffers the same
                    // size as the grey image, as GoodFeaturesToTrack requires.
                    using (IplImage eigImg = new IplImage(imgGray.GetSize(), BitDepth.F32, 1))
                    using (IplImage tmpImg = new IplImage(imgGray.GetSize(), BitDepth.F32, 1))
                    {
                        int srcCornerCount = 150;
                        // quality_level 0.1 drops corners scoring below 10% of the strongest one,
                        // and min_distance 15 keeps the kept corners at least 15 pixels apart.
                        double quality_level = 0.1;
                        double min_distance = 15;
                        int block_size = 3;
                        double k = 0.01;
                        // srcCornerCount is passed by ref: it goes in as the cap of 150 and comes
                        // back as the number of corners actually found, and that number bounds the
                        // refinement and drawing below.
                        srcCornerCount = CornerCount;
                        var corners = new CvPoint2D32f[] { };
                        Cv.GoodFeaturesToTrack(
                            imgGray,    //入力画像
                            eigImg,     //作業用の行列(入力画像と同じサイズ・タイプ)
                            tmpImg,     //(同右)(CV_GOODFEATURES_EPIGを指定すると使用されない)
                            out corners,         //重要な特徴点=コーナー
                            ref srcCornerCount, //コーナー数
                            quality_level,      //精度
                            min_distance,       //最小距離
                            null,               //マスク
                            block_size,         //集計領域サイズ
                            true,               //Harrisのコーナーを使用
                            k                   //Harrisのパラメータ(値は経験的に0.04が良いらしい・・・とのこと)
                            );



                        {
                            Cv.FindCornerSubPix(
                                imgGray,				//入力画像
                                corners,				//コーナーの初期座標=コーナー座標(実数)へ補正
                                srcCornerCount,			//コーナー数
                                new CvSize(3, 3),		//探索窓の半分のサイズ
                                new CvSize(-1, -1),		//デッドレンジを示すものではないため=(-1,-1)
                                new CvTermCriteria(	//終了基準
                                    20,					//最大繰り返し数20回
                                    0.03				//精度0.03
                                    )
                            );
                        }
                        for (int i = 0; i < srcCornerCount; i++)
                        {
                            // With radius 3 and thickness 10, the stroke is wider than the radius,
                            // so each marker shows as a solid dot.
                            Cv.Circle(
                                img,						//円を画像に上書きする
                                corners[i],					//中心座標はコーナー
                                3,							//半径
                                new CvColor(255, 0, 0),
                                10							//太さ	-1:塗り潰し
                                );
                        }

                        // ToBitmap builds a managed Bitmap before the using blocks dispose the
                        // native images, so the result outlives them.
                        destImage = img.ToBitmap();
                    }
                }
            }

            return destImage;
        }

        /// <summary>
        /// 最小固有値を使ったコーナー検出
        /// </summary>
        private Bitmap EigenValue(Bitmap srcImage)
        {
            // Uses the same pipeline as Harris, but corners are scored by the minimum eigenvalue
            // instead of the Harris measure.
            Bitmap destImage = null;
            const int CornerCount = 150;

            using (IplImage img = BitmapConverter.ToIplImage(srcImage))
            {
                // コーナー検出・テスト
                using (IplImage imgGray = OpenCVImaging.GetGrayScaleImage(srcImage))
                {
                    using (IplImage eigImg = new IplImage(imgGray.GetSize(), BitDepth.F32, 1))
                    using (IplImage tmpImg = new IplImage(imgGray.GetSize(), BitDepth.F32, 1))
                    {
                        int srcCornerCount = 150;
                        double quality_level = 0.1;
                        double min_distance = 15;
                        int block_size = 3;
                        srcCornerCount = CornerCount;
                        var corners = new CvPoint2D32f[] { };
                        // This overload leaves out the Harris flag and uses the same 150-corner
                        // cap, 10% quality and 15-pixel spacing as Harris.
                        Cv.GoodFeaturesToTrack(
                            imgGray,    //入力画像
                            eigImg,     //作業用の行列(入力画像と同じサイズ・タイプ)
                            tmpImg,     //(同右)(CV_GOODFEATURES_EPIGを指定すると使用されない)
                            out corners,         //重要な特徴点=コーナー
                            ref srcCornerCount, //コーナー数
                            quality_level,      //精度
                            min_distance        //最小距離
                            );

                        // Refinement searches a 7x7 window (half size 3) around each corner and
                        // stops after 20 iterations or when a step moves less than 0.03 pixel.
                        Cv.FindCornerSubPix(
                            imgGray,				//入力画像
                            corners,				//コーナーの初期座標=コーナー座標(実数)へ補正
                            srcCornerCount,			//コーナー数
                            new CvSize(3, 3),		//探索窓の半分のサイズ
                            new CvSize(-1, -1),		//デッドレンジを示すものではないため=(-1,-1)
                            new CvTermCriteria(	//終了基準
                                20,					//最大繰り返し数20回
                                0.03				//精度0.03
                                )
                        );

                        // The loop is bounded by the found count returned through ref, not by the
                        // cap.
                        for (int i = 0; i < srcCornerCount; ++i)
                        {
                            Cv.Circle(
                                img,						//円を画像に上書きする
                                corners[i],					//中心座標はコーナー
                                3,							//半径
                                new CvColor(255, 0, 0),
                                10							//太さ	-1:塗り潰し
                                );
                        }

                        destImage = img.ToBitmap();
                    }
                }
            }

            return destImage;
        }

        /// <summary>
        /// Detects FAST keypoints on a grey copy, fills each keypoint in red on a colour clone, and
        /// returns FastDiet's annotated copy of that clone; after that it traces how long computing
        /// the keypoints' bounding rectangle takes.
        /// </summary>
        private Bitmap Fast(Bitmap srcImage)
        {
            Bitmap destImage = null;

            // threshold 30 is the minimum brightness difference between a centre pixel and the
            // ring around it for FAST to report a corner; non-max suppression keeps only the
            // strongest of adjacent detections.
            const int threshold = 30;
            const bool nonmaxSuppression = true;

            IplImage srcImageIpl = BitmapConverter.ToIplImage(srcImage);
            KeyPoint[] keypoints = null;
            // gray is allocated as 8-bit single channel for CvtColor; BgrToGray expects the
            // converted image to be three-channel BGR.
            using (Mat src = new Mat(srcImageIpl))
            using (Mat gray = new Mat(src.Size, MatrixType.U8C1))
            using (Mat clone = src.Clone())
            {
                //グレイスケール
                CvCpp.CvtColor(src, gray, ColorConversion.BgrToGray, 0);

                //コーナー点
                CvCpp.FAST(gray, out keypoints, threshold, nonmaxSuppression);

                // イメージにマーカーを描く
                foreach (KeyPoint kp in keypoints)
                {
                    // Each keypoint is filled (thickness -1) with a radius equal to its Size, on
                    // clone, so src stays unmarked.
                    CvCpp.Circle(clone, (CvPoint)kp.Pt, (int)kp.Size, CvColor.Red, -1, LineType.AntiAlias, 0);
                }

                // The marked clone becomes a temporary Bitmap; FastDiet draws on its own copy, so
                // this one can be disposed right after.
                srcImage = clone.ToBitmap();
                destImage = FastDiet(srcImage, keypoints);
                srcImage.Dispose();
            }
            // srcImageIpl is disposed only after the Mat built from it has been disposed.
            srcImageIpl.Dispose();

            //TEST
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Keypoint centres are truncated to whole pixels for Cv.BoundingRect; only the
                // time taken and the rectangle are traced, and neither changes the returned image.
                List<CvPoint> kplist = new List<CvPoint>();
                foreach (KeyPoint keypoint in keypoints)
                {
                    KeyPoint keypointD = keypoint;
                    var crP = new CvPoint((int)keypointD.Pt.X, (int)keypointD.Pt.Y);
                    kplist.Add(crP);
                }
                CvRect rect = Cv.BoundingRect(kplist.ToArray());
                sw.Stop();
                Trace.WriteLine(sw.ElapsedMilliseconds);
                Trace.WriteLine(rect.ToString());
            }
            return destImage;
        }

        private Bitmap FastDiet(Bitmap srcImage, KeyPoint[] keypoints)
        {
            // Measures the keypoints' extent: the minimum is taken over centres, and the maximum
            // over centre plus Size; a point at (100, 40) with Size 7 raises maxX to at least 107
            // and maxY to at least 47.
            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = 0;
            float maxY = 0;
            float sizeSum = 0;
            foreach (KeyPoint keypoint in keypoints)
            {
                KeyPoint keypointD = keypoint;
                minX = minX > keypointD.Pt.X ? keypointD.Pt.X : minX;
                minY = minY > keypointD.Pt.Y ? keypointD.Pt.Y : minY;
                maxX = keypointD.Pt.X + keypointD.Size > maxX ? keypointD.Pt.X + keypointD.Size : maxX;
                maxY = keypointD.Pt.Y + keypointD.Size > maxY ? keypointD.Pt.Y + keypointD.Size : maxY;
                // sizeSum adds twice each Size and is only traced.
                sizeSum += keypointD.Size * 2;
            }

            // Example: minX 20, maxX 220, minY 30, maxY 130 give Rectangle(20, 30, 200, 100).
            Rectangle rect = new Rectangle((int)minX, (int)minY, (int)(maxX - minX), (int)(maxY - minY));
            Trace.WriteLine("Rect : " + rect.ToString());

            var srcSize = srcImage.Width * srcImage.Height;
            var dstSize = rect.Width * rect.Height;
            // percent is the bounding box area as a fraction of the whole image; a 200x100 box in
            // a 1000x500 image gives 0.04.
            var percent = (float)dstSize / srcSize;
            Trace.WriteLine(string.Format("Area size : {0}", srcSize));
            Trace.WriteLine(string.Format("Diet size : {0}", dstSize));
            Trace.WriteLine(string.Format("Pt   size : {0}", sizeSum));
            Trace.WriteLine(string.Format("        P : {0:f}", percent));

            // DetectRect returns the whole image, so the blue outline follows the image border.
            var rectD = DetectRect(keypoints, srcImage.Width, srcImage.Height);
            // Drawing goes onto a clone, so srcImage stays unmarked; the caller disposes srcImage
            // afterwards.
            var srcCloneD = (Bitmap)srcImage.Clone();
            var gD = Graphics.FromImage(srcCloneD);
            Pen redPen = new Pen(Color.Red);
            Pen bluePen = new Pen(Color.Blue);
            // Only the red pen is widened to 5; the blue pen keeps the default width of 1.
            redPen.Width = 5;

            gD.DrawRectangle(redPen, rect);
            gD.DrawRectangle(bluePen, rectD);
            gD.Dispose();
            return srcCloneD;
        }

        /// <summary>
        /// Ignores the keypoints and returns a rectangle covering the whole width by bottom area.
        /// </summary>
        private Rectangle DetectRect(KeyPoint[] keypoints, int width, int bottom)
        {
            return new Rectangle(0, 0, width, bottom);
        }

        private Rectangle DetectRect_hensa(KeyPoint[] keypoints, int width, int bottom)
        {
            // Splits the image into 30 horizontal bands and 30 vertical columns and counts the
            // keypoints inside each. It traces the mean, variance and standard deviation of the
            // column counts, and the rectangle it returns is always 10x10 at the origin.
            int splitCount = 30;

            List<Rectangle> horizontalRect = new List<Rectangle>();
            // Dividing by 29 while creating 30 strips means they reach past the edge: with bottom
            // 580, rowHigh is 20 and the bands start at 0, 20, ..., 580, covering 600 pixels.
            int rowHigh = (int)Math.Floor((float)bottom / (splitCount - 1));
            int colWidth = (int)Math.Floor((float)width / (splitCount - 1));

            for (int i = 0; i < splitCount; i++)
            {
                Rectangle tempRect = new Rectangle(0, i * rowHigh, width, rowHigh);
                horizontalRect.Add(tempRect);
            }

            List<Rectangle> verticalRect = new List<Rectangle>();
            for (int j = 0; j < splitCount; j++)
            {
                Rectangle temRect2 = new Rectangle(j * colWidth, 0, colWidth ,bottom);
                verticalRect.Add(temRect2);
            }


            List<int> hrCount = new List<int>();
            List<int> vcCount = new List<int>();

            for (int c = 0; c < splitCount; c++)
            {
                hrCount.Add(0);
                vcCount.Add(0);
            }

            int totalY = 0;
            for (int count = 0; count < horizontalRect.Count; count++)
            {
                Rectangle rect = horizontalRect[count];
                foreach (KeyPoint keypoint in keypoints)
                {
                    KeyPoint keypointD = keypoint;
                    // Rectangle.Contains(Rectangle) needs the whole keypoint square inside the
                    // band, so a keypoint square that crosses a band edge is counted in neither
                    // band.
                    if (rect.Contains(new Rectangle((int)keypointD.Pt.X, (int)keypointD.Pt.Y, (int)keypointD.Size, (int)keypointD.Size)))
                    {
                        List<int> hrCountT = hrCount;
                        hrCountT[count]++;
                        totalY++;
                    }
                }
            }

            int totalX = 0;
            for (int count2 = 0; count2 < verticalRect.Count; count2++)
            {
                Rectangle rect2 = verticalRect[count2];
                foreach (KeyPoint keypoint in keypoints)
                {
                    KeyPoint keypointD = keypoint;
                    if (rect2.Contains(new Rectangle((int)keypointD.Pt.X, (int)keypointD.Pt.Y, (int)keypointD.Size, (int)keypointD.Size)))
                    {
                        List<int> hrCountT = vcCount;
                        hrCountT[count2]++;
                        totalX++;
                    }
                }
            }

            // Each total is divided by the band height or column width in pixels, in integer
            // division; for example, 300 points with 20-pixel columns give averageX 15.
            var averageY = totalY / rowHigh;
            var averageX = totalX / colWidth;

            double varianceX = 0;

            // Adds up the squared deviation of each of the 30 column counts from averageX, then
            // divides by the count, giving the population variance.
            vcCount.ForEach(x =>
            {
                var increment = x - averageX;
                varianceX += Math.Pow(increment, 2);
            });

            varianceX = varianceX / vcCount.Count;

            var sdX = Math.Sqrt(varianceX);


            Trace.WriteLine("Split      : " + splitCount);
            Trace.WriteLine("TotalPoints: " + keypoints.Length + " " + keypoints.Length / splitCount);
            Trace.WriteLine("Average    : " + averageX + " " + averageY);
            Trace.WriteLine("Variance   : " + varianceX);
            Trace.WriteLine("Devication : " + sdX);

            return new Rectangle(0, 0, 10, 10);
        }


        /// <summary>
        /// 下から見ていく
        /// </summary>
        private Rectangle DetectRect2(KeyPoint[] keypoints, int width, int bottom)
        {
            // Scans one-pixel, full-width rows from y = bottom-1 upward to y = 1. Once a row
            // holding a keypoint centre has been seen, it stops after 100 empty rows in a row and
            // returns the last row checked. It returns an empty Rectangle when bottom is 1 or
            // less.
            Rectangle checkRect = new Rectangle();

            //ポイントが含まれている行
            List<KeyPoint> hitKeypoints = new List<KeyPoint>();

            int lineHitCount = 0;
            int maxWhite = 0;
            int MAX_WHITE = 100;

            bool firstHit = false;

            //下から行を見ていく
            for (int i = 1; i < bottom; i++)
            {
                //ヒット数
                lineHitCount = 0;

                //幅1で取り出す
                checkRect = new Rectangle(0, bottom - i, width, 1);
                foreach (KeyPoint keypoint in keypoints)
                {
                    KeyPoint keypointD = keypoint;
                    if (checkRect.Contains(new System.Drawing.Point((int)keypointD.Pt.X, (int)keypointD.Pt.Y)))
                    {
                        hitKeypoints.Add(keypointD);
                        lineHitCount++;
                    }
                }

                //通過後半チェック
                if (firstHit == false)
                {
                    if (lineHitCount > 0)
                    {
                        firstHit = true;
                    }
                }
                else
                {
                    // maxWhite counts the current run of empty rows, and any hit resets it.
                    // Example: hits from y=400 to y=350, then empty rows from 349 down; the count
                    // reaches 100 at y=250 and row 250 is returned.
                    if (lineHitCount == 0)
                    {
                        maxWhite++;
                    }
                    else
                    {
                        maxWhite = 0;
                    }

                    if (maxWhite >= MAX_WHITE)
                    {
                        break;
                    }
                }
            }

            Trace.WriteLine("Rect " + checkRect.ToString());

            return checkRect;
        }
    }
}
