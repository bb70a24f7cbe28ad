/*
 * Represents one text line as a list of Word objects and derives geometry from it: bounding box,
 * mean word centre, average word size, an estimated font size, and whether the line runs
 * horizontally or vertically. Every value is recomputed from Words on each read except Direction,
 * which is computed once and cached. Parent is left out of XML serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Schema;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Shapes;


namespace XmlMaker
{
	using System.Xml.Serialization;

	public class Line
	{
		[XmlIgnore]
		public Paragraph Parent;	//親

		public List<Word> Words;	//文字

		public Rect Bounds
		{
			get
			{
				// Starting right and bottom at 0 assumes non-negative coordinates. With no words
				// the width comes out negative, and the WPF Rect constructor throws.
				double left = double.MaxValue;
				double top = double.MaxValue;
				double right = 0;
				double bottom = 0;

				foreach (var word in Words)
				{
					left = Math.Min(left, word.Bounds.Left);
					top = Math.Min(top, word.Bounds.Top);
					right = Math.Max(right, word.Bounds.Right);
					bottom = Math.Max(bottom, word.Bounds.Bottom);
				}

				return new Rect(left, top, right - left, bottom - top);
			}
		}

		/// <summary>
		/// 方向性
		/// 切る方向に使う
		/// </summary>
		private LineDirection _Direction;	//方向
		public LineDirection Direction
		{
			get
			{
				// 一回作ったらその結果を利用していく
				if (_Direction == LineDirection.None)
				{
					// Autoで初期はセット
					_Direction = GetDirection();
				}
				return _Direction;
			}
		}
		/// <summary>
		/// 方向性を探索
		/// </summary>
		/// <returns></returns>
		private LineDirection GetDirection()
		{
			if (Words.Count == 1)
			{
				// 文字が単独の場合は何もしない
				return LineDirection.Alone;
			}
			else if (Words.Count == 2)
			{
				// 二文字だった場合
				var bounds = Bounds;

				// For example, a box 40 wide and 20 tall gives a ratio of 2.0, which is
				// Horizontal. A ratio of exactly 1 counts as Vertical. The two-word branch and the
				// general branch apply the same rule.
				var sho = (float)(bounds.Width / bounds.Height);
				if (sho > 1.0)
				{
					return LineDirection.Horizontal;
				}
				else
				{
					return LineDirection.Vertical;
				}
			}
			else
			{
				// 通常時文字列単位での方向性を位置から推論する
				var bounds = Bounds;

				var sho = (float)(bounds.Width / bounds.Height);
				if (sho > 1.0)
				{
					return LineDirection.Horizontal;
				}
				else
				{
					return LineDirection.Vertical;
				}
			}
		}

		//文字の平均幅
		public double AverageWordWidth
		{
			get
			{
				// Enumerable.Average throws InvalidOperationException when Words is empty, as does
				// the height average below.
				return Words.Average(w => w.Bounds.Width);
			}
		}

		//文字の平均高さ
		public double AverageWordHeight
		{
			get
			{
				return Words.Average(w => w.Bounds.Height);
			}
		}

		public static float DefaultFontSize = 16.0f;

		// 計算から取り出さない文字
		public static string[] ignoreChars = { "!", ",", ".", "/", "\'", "_", "-", "、", "。", "ー", "っ" };

		// 標準フォントサイズ、行を特定できない場合はデフォルトの大きさを反映する
		public float FontSize
		{
			get
			{
				// Tries first with the characters in ignoreChars left out, then with every word,
				// then falls back to DefaultFontSize.
				var size = GetFontSize(true);
				if (size <= 0)
				{
					size = GetFontSize(false);
				}
				if (size <= 0)
				{
					size = DefaultFontSize;
				}

				return size;
			}
		}

		// フォントサイズを取得
		private float GetFontSize(bool enableIgnoreChars)
		{
			var area = 0.0;		// 枠内面積を算出
			foreach (var word in Words)
			{
				// 除外文字をチェック
				if(!enableIgnoreChars || !ignoreChars.Contains(word.Text))
				{
					// 除外文字じゃなければ面積に計算
					area += word.Area;
				}
			}

			// 総面積＝正方形の面積
			// 正方形のひと辺の長さ求める＝ fontsize
			// fontsize = √(平均文字面積)
			float size = (float)(Math.Sqrt(area / Words.Count));

			return size;
		}

		//文字中心の点
		public Point CenterPoint
		{
			get
			{
				//文字の中心の平均
				double centerX = 0;
				double centerY = 0;

				foreach (Word word in Words)
				{
					centerX += word.Bounds.Left + (word.Bounds.Width / 2);
					centerY += word.Bounds.Top + (word.Bounds.Height / 2);
				}

				// This is the mean of the word centres, not the centre of Bounds. For example,
				// centres (10,5) and (30,5) give (20,5).
				centerX /= Words.Count;
				centerY /= Words.Count;

				return new Point(centerX, centerY);
			}
		}

		public Line()
		{
			Words = new List<Word>();
		}

		/// <summary>
		/// Joins the word texts with no separator.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder();
			Words.ForEach(w => sb.Append(w.Text));

			return sb.ToString();
		}
	}
}
