/*
 * Holds a paragraph's bounding box as percentages of the source image size and uses them to judge
 * whether the paragraph looks like a page number. GetInstance fills the fields from a pixel
 * rectangle; IsNombre and ToString only read them.
 */
namespace PDFDiet.Filter
{
    using System.Windows.Forms;
    using System.Drawing;


    /// <summary>
    /// 段落情報を保管する血筋
    /// </summary>
    public class ParagraphInfo
    {
        #region Field

        // 以下の矩形は、ページに対する割合で統一する。
        public double widthPer;
        /// <summary>
        /// Values run on a 0 to 100 scale; rPer and bPer are the right and bottom edges, so rPer
        /// equals xPer plus widthPer.
        /// </summary>
        public double heightPer;
        public double xPer;
        public double rPer;
        public double yPer;
        public double bPer;

        public static ParagraphInfo GetInstance(Rectangle paragraphBounds, Bitmap srcImage)
        {
            // Each value is a pixel measure divided by the matching image dimension times 100;
            // e.g. X 50 and Width 100 on a 1000-pixel-wide image give xPer 5 and rPer 15.
            var _heightPer = ((double)paragraphBounds.Height) / (double)srcImage.Height * 100;
            var _widthPer = ((double)paragraphBounds.Width) / (double)srcImage.Width * 100;
            var _xPer = ((double)paragraphBounds.X) / (double)srcImage.Width * 100;
            var _rPer = ((double)paragraphBounds.Right) / (double)srcImage.Width * 100;
            var _yPer = ((double)paragraphBounds.Y) / (double)srcImage.Height * 100;
            var _bPer = ((double)paragraphBounds.Bottom) / (double)srcImage.Height * 100;
            var retval = new ParagraphInfo()
            {
                heightPer = _heightPer,
                widthPer = _widthPer,
                xPer = _xPer,
                rPer = _rPer,
                yPer = _yPer,
                bPer = _bPer,
            };
            return retval;
        }

        /// <summary>
        /// その段落はノンブルか。
        /// </summary>
        public bool IsNombre
        {
            get
            {
                float score = 0;
                // Only the first matching branch of this chain counts, so position adds at most
                // 0.3 to the score.
                if ((xPer > 0.0d && rPer < 20.0d) || (xPer > 80.0d && rPer < 100.0d)) { // 左端あるいは右端
                    score += 0.3f;
                } else if ((xPer > 0.0d && rPer < 90.0d) || (xPer > 10.0d && rPer < 100.0d)) {
                    score += 0.2f;
                } else if (xPer < 10.0d || rPer > 90.0d) {  // 右端か左端 
                    score += 0.3f;
                } else if (xPer > 30 && rPer < 70) {        // 真ん中 かつ 十分小さい
                    score += 0.2f;
                }

                if (heightPer < 5) {
                    score += 0.3f;
                }

                // Because position alone cannot exceed 0.3, the result is true only when heightPer
                // is below 5 and one position branch matched; e.g. xPer 40, rPer 60 and heightPer
                // 2 score 0.2 + 0.3 = 0.5.
                if (score > 0.3f) {
                    return true;
                }
                return false;
            }
        }

        #endregion

        /// <summary>
        /// テスト用の出力
        /// </summary>
        public override string ToString()
        {
            // The doubles are formatted with the current culture, so the decimal separator can
            // vary between machines.
            return string.Format("{0},{1},{2},{3},{4},{5}", widthPer, heightPer, xPer, rPer, yPer, bPer);
        }
    }    

}
