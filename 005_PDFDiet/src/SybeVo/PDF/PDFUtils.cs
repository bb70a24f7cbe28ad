/*
 * Decides whether a PDF page is shown upside down, first from its /Rotate entry and otherwise from
 * the first cm operator in its first content stream, whose six operands form the page's
 * transformation matrix. Parsing problems yield an empty array rather than an exception, and
 * IsRotate180 treats any result without six values as not rotated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using iTextSharp.text.pdf;

namespace SybeVo.PDF
{
    public class PDFUtils
    {
        /// <summary>
        /// Math.Floor of NaN never equals 180, so a page without /Rotate, like one rotated 90 or
        /// 270, falls through to the matrix check.
        /// </summary>
        public static bool IsRotate180(PdfReader reader, PdfDictionary dic)
        {
            //コンテントのCMの値をチェックして回転しているかどうか判定する
            double d = GetRotateDegree(dic);
            if (Math.Floor(d) == 180) { return true; }
            return IsRotate180(GetCMatrix(reader, dic));
        }
        /// <summary>
        /// Feeds ParseCMatrixBytes a few short arrays, including an empty one, and discards the
        /// results.
        /// </summary>
        public static void Test_GetCMatrix()
        {
            byte[] src1 = new byte[] { };
            ParseCMatrixBytes(src1);
            byte[] src2 = new byte[] { 0, 0, 0, 0, 0 };
            ParseCMatrixBytes(src2);
            byte[] src3 = new byte[] { 0, 113, 0, 0, 0 };
            ParseCMatrixBytes(src3);
            byte[] src4 = new byte[] { 0, 113, 0, 0, 99 };
            ParseCMatrixBytes(src4);
        }
        public static double[] GetCMatrix(PdfReader reader, PdfDictionary dic)
        {
            try
            {
                PdfObject r = PdfReader.GetPdfObject(dic.Get(PdfName.Contents));
                if (r == null) { return new double[] { }; }
                // When Contents is an array, only its first stream is examined.
                if (r.IsArray()) { r = PdfReader.GetPdfObject(((PdfArray)r).ArrayList[0]); }
                PdfStream pstream = (PdfStream)r;
                if (pstream == null) { return new double[] { }; }
                byte[] content = PdfReader.GetStreamBytes((PrStream)pstream);
                if (content == null || content.Length < 1) { return new double[] { }; }
                return ParseCMatrixBytes(content);
            }
            catch
            {
                return new double[] { };
            }
            
        }
        /// <summary>
        /// Finds the first q, then requires the first c after it to be followed by m; any other c
        /// resets the search to the next q. For "q 1 0 0 1 0 0 cm", q is at 0 and c at 14, so 12
        /// bytes from index 1 are taken, leaving six operands after trimming.
        /// </summary>
        public static double[] ParseCMatrixBytes(byte[] bytes)
        {
            try
            {
                int q = -1;
                int cm = -1;
                for (int i = 0; i < bytes.Length; i++)
                {
                    if (q == -1 && bytes[i] == (byte)'q') { q = i; cm = -1; }
                    else if (q != -1 && cm == -1 && bytes[i] == (byte)'c')
                    {
                        if (i + 1 >= bytes.Length)
                        {
                            q = -1;
                            cm = 1;
                            break;
                        }
                        if (bytes[i + 1] == (byte)'m')
                        {
                            cm = i;
                            break;
                        }
                        else
                        {
                            q = -1;cm = -1;
                        }
                    }
                }

                if (q == -1 || cm == -1) { return new double[] { }; }
                // The length cm - q - 2 drops the byte just before c, normally the space ahead of
                // the operator.
                string temp = Encoding.ASCII.GetString(bytes, q + 1, cm - q - 2);
                temp = temp.Trim().Replace("\n", "").Replace("\r", "");
                string[] txts = temp.Split(new char[] { ' ' }, 6);
                // Returns null, not an empty array, when the text does not split into exactly six
                // pieces; the sixth piece keeps any remaining spaces.
                if (txts.Length != 6) { return null; }
                List<double> vals = new List<double>();
                foreach (string t in txts)
                {
                    double d = 0;
                    if (!double.TryParse(t, out d))
                    { return new double[] { }; }
                    vals.Add(d);
                }
                return vals.ToArray();
            }
            catch
            {
                return new double[] { };
            }
        }
        public static bool IsRotate180(double[] values)
        {
            if (values == null || values.Length != 6)
            {
                return false;
            }
            // Both scale terms are truncated toward zero before the sign test, so -1 0 0 -1 counts
            // as rotated but -0.5 0 0 -0.5 does not.
            return (int)values[0] < 0 && (int)values[3] < 0;
        }
        public static double GetRotateDegree(PdfDictionary pg)
        {
            if (pg.Contains(PdfName.Rotate))
            {
                PdfNumber o1 = pg.GetAsNumber(PdfName.Rotate);
                return o1.DoubleValue;
            }
            // NaN marks a missing /Rotate entry.
            return double.NaN;
        }
    }
}
