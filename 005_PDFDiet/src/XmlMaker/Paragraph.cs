/*
 * Models a paragraph of recognised text as a list of positioned words and groups those words into
 * lines. BuildLines splits Words into Line objects by how near each word sits to the next.
 * CombineLine merges lines of the same direction that lie end to end. SetEnterWord flags a word
 * that ends a line before the text wraps. CombineLine and SetEnterWord both work on Lines, so
 * BuildLines has to run first. SetBounds and Scale keep Bounds in step with the words, and ToXml
 * and ToCSV write the paragraph out followed by its words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace XmlMaker
{
    /// <summary>
    /// Carries two words, Me and Friend, together with the rectangle that was searched, for an
    /// event handler.
    /// </summary>
    public class FoundFriendEventArgs : EventArgs
    {
        public Word Me;
        public Word Friend;
        public Rect SearchRect;

        public FoundFriendEventArgs(Word me, Word friend, Rect rect)
        {
            Me = me;
            Friend = friend;
            SearchRect = rect;
        }
    }

    /// <summary>
    /// Bundles a list of rectangles with a total height so both can be passed as one argument.
    /// </summary>
    public class GetLinesArgs
    {
        public List<Rect> Rects;
        public double TotalHeight;

        public GetLinesArgs(List<Rect> rects, double totalHeight)
        {
            Rects = rects;
            TotalHeight = totalHeight;
        }
    }

    public class Paragraph : ICloneable
    {
        public int Index;

        [XmlIgnore]
        public List<Rect> DrawRects;
        public double TotalHeight;

        public static float DefaultLineMargin = 0.25f;

        /// <summary>
        /// Bounds width shared evenly over the words: a width of 300 with 3 words gives 100.
        /// </summary>
        public double AverageWordWidth { get { return Bounds.Width / (double)Words.Count; } }

        /// <summary>
        /// An area paragraph keeps its own Bounds. SetBounds leaves it untouched, and IsEmpty never
        /// reports it as empty, even with no words.
        /// </summary>
        public bool IsArea;

        [XmlIgnore]
        public bool IsVisible = true;

        /// <summary>
        /// 任意情報
        /// </summary>
        [XmlIgnore]
        public object Tag;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Paragraph()
        {
            // Every list except Lines is created here. Lines stays null until BuildLines runs.
            DrawRects = new List<Rect>();
            Child = new List<Paragraph>();
            Words = new List<Word>();
            Bounds = new Rect();

            IsArea = false;
        }

        /// <summary>
        /// 親
        /// </summary>
        [XmlIgnore]
        public Paragraph Parent;
        /// <summary>
        /// 子
        /// </summary>
        [XmlIgnore]
        public List<Paragraph> Child;
        /// <summary>
        /// 構成単語
        /// </summary>
        public List<Word> Words;
        /// <summary>
        /// 要素を含む矩形
        /// </summary>
        public Rect Bounds;
        /// <summary>
        /// 行
        /// </summary>
        public List<Line> Lines;

        /// <summary>
        /// このパラグラフが空かを判定
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty 
        { 
            get
            {
                if (this.IsArea == false && this.Words.Count < 1)
                {
                    return true;
                }
                return false;
            } 
        }
        /// <summary>
        /// 面積を得る
        /// </summary>
        public double Area { get { return Bounds.Width * Bounds.Height; } }

        /// <summary>
        /// 単語の合計面積を得る
        /// </summary>
        public double WordsTotalArea
        {
            get
            {
                double ret = 0;
                for (int i = 0; i < Words.Count; i++)
                {
                    // Sum of each word's width times height. BuildLines and CombineLine take the
                    // square root of the per-word average.
                    ret += Words[i].Area;
                }
                return ret;
            }
        }
        /// <summary>
        /// この Paragraph のコピーを作成します。
        /// </summary>
        /// <returns>このインスタンスのコピー。</returns>
        public Object Clone()
        {
            // Only Words, Bounds, Index, IsArea and Tag carry over, with each word copied through
            // Word.Clone. Lines, Parent, Child and DrawRects start fresh, Tag is shared, and the
            // copied words still point at their old Parent.
            Paragraph ret = new Paragraph();

            foreach (Word w in Words)
            {
                ret.Words.Add((Word)w.Clone());
            }
            ret.Bounds = this.Bounds;
            ret.Index = this.Index;
            ret.IsArea = this.IsArea;
            ret.Tag = this.Tag;
            return ret;
        }
        /// <summary>
        /// パラグラフの要素のスケールを変更する
        /// </summary>
        /// <param name="paragraph"></param>
        /// <param name="scalefactor"></param>
        public void Scale(float scalefactor)
        {
            // Word.Scale truncates each coordinate to an integer, and SetBounds then rebuilds
            // Bounds from the scaled words. For an area paragraph SetBounds returns early, so its
            // Bounds keeps the unscaled size.
            if (Words != null)
            {
                for (int i = 0; i < Words.Count; i++)
                {
                    Words[i].Scale(scalefactor);
                }
            }
            // あらためて、最大最小を探す
            this.SetBounds();
        }

        /// <summary>
        /// このオブジェクトの文字列表を取得する。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (Word w in Words)
            {
                sb.Append(w.Text);
            }

            return sb.ToString();
        }

        /// <summary>
        /// このオブジェクトの文字列表を取得する。( 20文字までの簡易な内容 )
        /// </summary>
        /// <returns></returns>
        public string ToShortString()
        {
            // With more than 20 words it returns the first 20 characters of the joined word texts;
            // otherwise it returns the full text.
            if (Words.Count <= 20)
            {
                return ToString();
            }
            return ToString().Substring(0,20);
        }

        /// <summary>
        /// XMLファイルに保存
        /// </summary>
        /// <param name="sw"></param>
        public void ToXml(XmlWriter sw)
        {
            // X, Y, Width and Height are written with double.ToString, so their format follows the
            // current culture. IsArea goes through WriteValue(bool) and comes out as "true" or
            // "false".
            sw.WriteStartElement("Paragraph");
            sw.WriteStartElement("X");
            sw.WriteValue(this.Bounds.X.ToString());
            sw.WriteEndElement();

            sw.WriteStartElement("Y");
            sw.WriteValue(this.Bounds.Y.ToString());
            sw.WriteEndElement();

            sw.WriteStartElement("Width");
            sw.WriteValue(this.Bounds.Width.ToString());
            sw.WriteEndElement();

            sw.WriteStartElement("Height");
            sw.WriteValue(this.Bounds.Height.ToString());
            sw.WriteEndElement();

            sw.WriteStartElement("IsArea");
            sw.WriteValue(this.IsArea);
            sw.WriteEndElement();

            sw.WriteStartElement("Words");
            foreach (Word w in Words)
            {
                w.ToXml(sw);
            }
            sw.WriteEndElement();

            sw.WriteEndElement();
        }

        /// <summary>
        /// CSV形式で文字列を取得する
        /// </summary>
        /// <returns></returns>
        public string ToCSV(string separator)
        {
            StringBuilder sb = new StringBuilder();

            // Record type 1 marks the paragraph row, followed by X, Y, Width, Height and IsArea as
            // 1 or 0, plus a trailing separator. Bounds (10,20,30,40) with "," gives
            // "1,10,20,30,40,0,". Each word then follows on its own type 2 row.
            sb.AppendLine( string.Format(
                "1{0}{1}{0}{2}{0}{3}{0}{4}{0}{5:D}{0}",
                separator,
                this.Bounds.X, 
                this.Bounds.Y, 
                this.Bounds.Width, 
                this.Bounds.Height,
                this.IsArea ? 1 : 0
            ));

            foreach (Word w in this.Words)
            {
                sb.AppendLine(w.ToCSV(separator));
            }

            return sb.ToString();
        }

        /// <summary>
        /// 最大最小を探す
        /// </summary>
        public void SetBounds()
        {
            if (IsArea == true || Words.Count == 0)
            {
                // 領域型または単語がない場合は変更しない
                return;
            }
            // A single word makes Bounds exactly that word's rectangle.
            if (Words.Count == 1)
            {
                Bounds = Words[0].Bounds;
                return;
            }
            // 範囲設定取得
            double top = double.MaxValue;
            // Takes the smallest top and left and the largest right and bottom over all words.
            // Words (10,10,20,5) and (40,12,10,8) give left 10, top 10, right 50 and bottom 20, so
            // Bounds becomes (10,10,40,10). Right and bottom start at 0.
            double left = double.MaxValue;
            double bottom = 0;
            double right = 0;

            for (int i = 0; i < Words.Count; i++)
            {
                Word w = Words[i];
                top = w.Bounds.Top < top ? w.Bounds.Top : top;
                left = w.Bounds.Left < left ? w.Bounds.Left : left;
                right = w.Bounds.Right > right ? w.Bounds.Right : right;
                bottom = w.Bounds.Bottom > bottom ? w.Bounds.Bottom : bottom;
            }
            this.Bounds = new Rect(left, top, right - left, bottom - top);
        }

        public void SetEnterWord()
        {
            // Compares each line with the one after it. Pairs of differing direction are left
            // unmarked.
            for (int i = 0; i < Lines.Count - 1; i++)
            {
                Line l1 = Lines[i];
                Line l2 = Lines[i + 1];

                // 現在は、同一方向の改行しか判定しない
                if (l1.Direction == l2.Direction)
                {
                    Word last1 = l1.Words.Last<Word>();
                    Word first2 = l2.Words.FirstOrDefault<Word>();
                    if (last1 != null && first2 != null)
                    {
                        // A horizontal line's last word gets IsEnter when the next line's first
                        // word starts left of its right edge, meaning the text has returned toward
                        // the line start. The vertical case does the same with bottom and top.
                        // Otherwise IsEnter is set false.
                        if (l1.Direction == LineDirection.Horizontal)
                        {
                            last1.IsEnter = last1.Bounds.Right > first2.Bounds.Left;
                        }
                        else if (l1.Direction == LineDirection.Vertical)
                        {
                            last1.IsEnter = last1.Bounds.Bottom > first2.Bounds.Top;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 行に分解する
        /// </summary>
        /// <param name="targetParagraph"></param>
        public void BuildLines()
        {
            // Side of a square with the average word area: a total area of 400 over 4 words gives
            // 10. With no words the loop never runs, and Lines holds one empty Line.
            double antiEnter = Math.Sqrt(this.WordsTotalArea / Words.Count);

            Line line = new Line() { Parent = this };
            Lines = new List<Line>();
            Lines.Add(line);
            for (int i = 0; i < Words.Count; i++)
            {
                Word w1 = Words[i];
                // The final word always closes the current line and is flagged IsPhyEnter.
                if (i == Words.Count - 1)
                {
                    w1.IsPhyEnter = true;
                    line.Words.Add(w1);
                    break;
                }
                Word w2 = Words[i + 1];
                // 探索範囲拡大
                Rect r = w1.Bounds;
                // The search box keeps w1's top-left corner and grows only right and down, to at
                // least twice antiEnter in each dimension. A 6×12 word with antiEnter 10 becomes
                // 20×24, and the next word stays on the line only if it touches that box.
                r.Width = r.Width < antiEnter ? antiEnter * 2 : r.Width * 2;
                r.Height = r.Height < antiEnter ? antiEnter * 2 : r.Height * 2;
                if (r.IntersectsWith(w2.Bounds))
                {
                    line.Words.Add(w1);
                }
                else
                {
                    // A gap ends the line: w1 is flagged as the physical line end, and a fresh
                    // Line receives the following word. IsPhyEnter is only ever set true here and
                    // never cleared.
                    w1.IsPhyEnter = true;
                    line.Words.Add(w1);
                    // 改行
                    line = new Line() { Parent = this };
                    Lines.Add(line);
                }
            }
        }
        /// <summary>
        /// 矩形を結合して１行にまとめます
        /// </summary>
        public void CombineLine()
        {
            double antiEnter = Math.Sqrt(this.WordsTotalArea / Words.Count);

            for (int i = 0; i < this.Lines.Count; i++)
            {
                Line baseLine = this.Lines[i];
                // Lines emptied by an earlier merge are skipped, both as base and as target.
                if (baseLine == null || baseLine.Words == null || baseLine.Words.Count == 0)
                {
                    continue;
                }

                for (int j = 0; j < this.Lines.Count; j++)
                {
                    Line targetLine = this.Lines[j];
                    if (baseLine == targetLine || targetLine.Words.Count == 0)
                    {
                        continue;
                    }
                    LineDirection baseDirection = baseLine.Direction;
                    LineDirection targetDirection = targetLine.Direction;
                    if (baseDirection == LineDirection.Vertical && targetDirection == LineDirection.Vertical)
                    {
                        Rect searchRect = baseLine.Bounds;
                        Rect r = targetLine.Bounds;

                        // A vertical target joins the base when its centre X lies inside the
                        // base's horizontal span, it starts below the base, and the gap is less
                        // than two of its average word heights. Base bottom 100, target top 115
                        // and height 10 give 100 + 20 > 115, so it merges.
                        if (baseLine.Bounds.Left < targetLine.CenterPoint.X &&
                            baseLine.Bounds.Right > targetLine.CenterPoint.X &&
                            (searchRect.Bottom < r.Top) )
                        {
                            double heightMax = targetLine.AverageWordHeight;
                            // 結合判定
                            if (searchRect.Bottom + heightMax * 2 > r.Top)
                            {
                                // Target words are appended after the base's words, and the target
                                // is emptied instead of removed, so both loop indices stay valid.
                                baseLine.Words.AddRange(targetLine.Words);
                                targetLine.Words.Clear();
                            }
                        }
                    }
                    else if (baseDirection == LineDirection.Horizontal && targetDirection == LineDirection.Horizontal)
                    {
                        Rect searchRect = baseLine.Bounds;
                        Rect r = targetLine.Bounds;

                        // Mirrors the vertical case: the target's centre Y lies inside the base's
                        // vertical span, the target starts to the right, and the gap is less than
                        // two average word widths.
                        if (baseLine.Bounds.Top < targetLine.CenterPoint.Y &&
                            baseLine.Bounds.Bottom > targetLine.CenterPoint.Y &&
                            (searchRect.Right < r.Left) )
                        {
                            double widthMax = targetLine.AverageWordWidth;
                            if (searchRect.Right + widthMax * 2 > r.Left)
                            {
                                baseLine.Words.AddRange(targetLine.Words);
                                targetLine.Words.Clear();
                            }
                        }
                    }
                }
            }

            // 検索したのち、空の行があれば削除する
            for (int i = Lines.Count - 1; i >= 0; i--)
            {
                // Walking backwards lets RemoveAt drop emptied lines without shifting the indices
                // still to be checked.
                if (Lines[i].Words.Count == 0)
                {
                    Lines.RemoveAt(i);	// 消す
                }
            }
        }

    }
}
