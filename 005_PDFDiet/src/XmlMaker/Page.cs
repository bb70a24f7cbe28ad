/*
 * Represents one page of laid-out paragraphs with a bounding rectangle, and moves it between
 * XmlSerializer input, hand-written XML, CSV and plain text. Read deserializes a page and then
 * calls SetBounds so every paragraph recomputes its bounds; Scale does the same after resizing.
 * TotalHeight and the output methods visit Paragraphs in list order.
 */
using System;
using System.Windows;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using SybeVo.Data;

namespace XmlMaker
{
    public class Page:ICloneable
    {
        public event FoundFriendEventHandler FoundMyFriend;

        public List<Paragraph> Paragraphs;
        public Rect Bounds;

        public Page()
            : base()
        {
            Paragraphs = new List<Paragraph>();
            Bounds = new Rect();
        }

        #region ICloneable メンバ

        /// <summary>
        /// ディープコピーを行う
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            Page o = new Page();
            // Rect is a struct, so Bounds is copied by value, while each paragraph is copied
            // through its own Clone.
            o.Bounds = this.Bounds;

            for (int i = 0; i < this.Paragraphs.Count; i++)
            {
                o.Paragraphs.Add((Paragraph)this.Paragraphs[i].Clone());
            }

            return o;
        }

        #endregion

        /// <summary>
        /// 外部から要素をスケーリングする。
        /// </summary>
        /// <param name="scalefactor"></param>
        public void Scale(float scalefactor)
        {
            if (Paragraphs == null) return;

            for (int i = 0; i < Paragraphs.Count; i++)
            {
                Paragraphs[i].Scale(scalefactor);
            }

            // Each value is scaled and truncated toward zero, e.g. Left 10.7 at factor 1.5 gives
            // 16.05 → 16; width and height are scaled separately, not derived from scaled edges.
            int l = (int)(this.Bounds.Left * scalefactor);
            int t = (int)(this.Bounds.Top * scalefactor);
            int w = (int)(this.Bounds.Width * scalefactor);
            int h = (int)(this.Bounds.Height * scalefactor);

            Bounds = new Rect(l, t, w, h);

            // Paragraph bounds are refreshed after their own Scale calls.
            SetBounds();
        }

        /// <summary>
        /// 要素内のオブジェクトをToString()
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            if (Paragraphs != null)
            {
                for (int i = 0; i < Paragraphs.Count; i++)
                {
                    builder.AppendLine(Paragraphs[i].ToString());
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// ファイル名からXmlを読み込んでPageオブジェクトを返す
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static Page Read(string filename)
        {
            Page p = null;
            using (StreamReader sr = new StreamReader(filename))
            {
                // XmlSerializer fills the public fields Paragraphs and Bounds; paragraph bounds
                // are only valid after the SetBounds call.
                XmlSerializer xs = new XmlSerializer(typeof(Page));
                p = (Page)xs.Deserialize(sr);
                p.SetBounds();
            }

            return p;
        }

        public void ToXml(XmlWriter sw)
        {
            // Writes X, Y, Width and Height as child elements using the current culture's number
            // format, then each paragraph's own XML, all inside one Page element.
            sw.WriteStartElement("Page");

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

            foreach (var item in Paragraphs)
            {
                item.ToXml(sw);
            }

            sw.WriteEndElement();
        }

        /// <summary>
        /// Pageの情報をCSV形式の文字列にして返す
        /// </summary>
        /// <param name="separator"></param>
        /// <returns></returns>
        public string ToCSV(string separator)
        {
            StringBuilder sb = new StringBuilder();

            // 一行めはRect情報が来るが、0でパディングして列数を数えやすくしている
            sb.AppendLine(string.Format("0{0}{1:D}{0}{2:D}{0}{3:D}{0}{4:D}", separator, (int)Bounds.X, (int)Bounds.Y, (int)Bounds.Width, (int)Bounds.Height));
            foreach (var item in this.Paragraphs)
            {
                sb.Append(item.ToCSV(separator));
            }

            return sb.ToString();
        }

        public void SetBounds()
        {
            for (int i = 0; i < this.Paragraphs.Count; i++)
            {
                var p = this.Paragraphs[i];
                p.SetBounds();
            }
        }

        public double TotalHeight
        {
            get
            {
                // Paragraph heights are simply added, so gaps or overlaps between paragraphs do
                // not change the total.
                double sum = 0;
                for (int i = 0; i < this.Paragraphs.Count; i++)
                {
                    sum += this.Paragraphs[i].TotalHeight;
                }
                return sum;
            }
        }
    }
}
