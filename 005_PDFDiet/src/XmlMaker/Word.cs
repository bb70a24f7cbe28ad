using System;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace XmlMaker
{
    /// <summary>
    /// 矩形情報をまとめるクラス
    /// </summary>
    public class Word : ICloneable
    {
        /// <summary>
        /// 内容
        /// </summary>
        public string Text;
        /// <summary>
        /// 内容を囲む矩形[ピクセル単位]
        /// </summary>
        public Rect Bounds
        {
            get
            {
                return BoundsValue;
            }
            set
            {
                BoundsValue = value;
            }
        }
        private Rect BoundsValue;
        /// <summary>
        /// ビジュアライズ用矩形[ピクセル単位]
        /// </summary>
        /// <returns></returns>
        public Rect GetVisibleBounds()
        {
            // With outside at 0 the result equals Bounds; a positive value would widen it by that
            // amount on every side.
            double outside = 0;
            Rect r = this.Bounds;
            return new Rect(r.Left - outside, this.Bounds.Top - outside, this.Bounds.Width + outside * 2, this.Bounds.Height + outside * 2);
        }

        /// <summary>
        /// 任意情報
        /// </summary>
        [XmlIgnore]
        public object Tag;

        /// <summary>
        /// 親
        /// </summary>
        [XmlIgnore]
        public Paragraph Parent;

        /// <summary>
        /// 改行を伴う単語か
        /// </summary>
        public bool IsEnter;

        /// <summary>
        /// 物理的な行末の単語か
        /// </summary>
        public bool IsPhyEnter;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Word()
        {
            // Text starts empty instead of null, so ToString and ToCSV always receive a string.
            Text = "";
            Bounds = new Rect();
        }

        /// <summary>
        /// 文字列と矩形情報を指定して、新たにWord情報を作成する
        /// </summary>
        /// <param name="text">文字列</param>
        /// <param name="rect">矩形</param>
        public Word(string text, Rect rect)
        {
            Text = text;
            Bounds = rect;
        }

        /// <summary>
        /// この Word のコピーを作成します。
        /// </summary>
        /// <returns>このインスタンスのコピー。</returns>
        public Object Clone()
        {
            // Shallow copy: Bounds is a struct and is copied, but the Text, Tag and Parent
            // references are shared with the original.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// このオブジェクトの文字列表を取得する。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// スケールを変更する
        /// </summary>
        public void Scale(float scalefactor)
        {
            Rect r = this.Bounds;
            // 範囲設定取得
            int left = (int)(r.Left * scalefactor);
            int top = (int)(r.Top * scalefactor);
            int width = (int)(r.Width * scalefactor);
            int height = (int)(r.Height * scalefactor);
            this.Bounds = new Rect(left, top, width, height);
        }

        /// <summary>
        /// 探索矩形を得る
        /// </summary>
        /// <returns></returns>
        public Rect GetFriendRect(float friendRange)
        {
            Rect r = this.Bounds;
            // The search strip starts at this word's right edge and keeps its top and height. Its
            // length is the word's width times friendRange, truncated, so width 20, right edge 50
            // and range 1.5 cover x from 50 to 80.
            return new Rect(r.Right, Bounds.Top, (int)(Bounds.Width * friendRange), Bounds.Height);
        }
        /// <summary>
        /// 単語が、仲間ならtrueを返す
        /// </summary>
        /// <param name="me"></param>
        /// <param name="word"></param>
        /// <returns></returns>
        public bool IsMyFriend(Word w, float friendRange)
        {
            // True when w overlaps that strip, that is, when w starts to the right within that
            // reach and shares part of this word's vertical band.
            return this.GetFriendRect(friendRange).IntersectsWith(w.Bounds);
        }

        public bool IsHeadWord(Word pw)
        {
            Rect r = pw.Bounds;
            // pw counts only when it lies wholly above this word and wholly to its right.
            if (r.Bottom < this.Bounds.Top && this.Bounds.Right < pw.Bounds.Left)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 面積（ピクセル単位）を得る
        /// </summary>
        public double Area
        {
            get
            {
                Rect r = this.Bounds;
                // Width times height, in the same pixel units as Bounds.
                return r.Width * Bounds.Height;
            }
        }
        /// <summary>
        /// XMLファイルに保存
        /// </summary>
        /// <param name="sw"></param>
        public void ToXml(XmlWriter sw)
        {
            sw.WriteStartElement("Word");
            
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

            sw.WriteStartElement("Text");
            sw.WriteValue(this.Text);
            sw.WriteEndElement();

            sw.WriteStartElement("IsEnter");
            // Booleans here go through bool.ToString, giving "True" or "False", whereas
            // Paragraph.ToXml writes IsArea as "true" or "false".
            sw.WriteValue(this.IsEnter.ToString());
            sw.WriteEndElement();

            sw.WriteStartElement("IsPhyEnter");
            sw.WriteValue(this.IsPhyEnter.ToString());
            sw.WriteEndElement();

            sw.WriteEndElement();
        }

        /// <summary>
        /// CSV形式で文字列を取得する
        /// </summary>
        /// <returns></returns>
        public string ToCSV(string separator)
        {
            // Record type 2 follows a type 1 paragraph row in Paragraph.ToCSV, with Text placed
            // unquoted between Height and the two flags, for example "2,10,20,30,40,abc,1,0".
            return string.Format(
                "2{0}{1}{0}{2}{0}{3}{0}{4}{0}{5:D}{0}{6:D}{0}{7:D}",
                separator,
                Bounds.X,
                Bounds.Y,
                Bounds.Width,
                Bounds.Height,
                this.Text,
                this.IsEnter ? 1 : 0,
                this.IsPhyEnter ? 1 : 0);
        }
    }
}
