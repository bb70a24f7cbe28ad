/*
 * A tree of rectangular image regions used to lay out pieces of a page. Each node holds Bounds,
 * the area it is drawn from and laid out with, and ActualBounds, from which positions as
 * percentages of SourceImageSize are read. ChildrenIsVertical decides whether children stack
 * vertically or side by side. UpdateBounds aligns children to their common extent, ChildRectangle
 * measures the packed size, and DrawImage copies each leaf to consecutive positions with margins;
 * all three skip children with IsNotOutput.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.Serialization;

namespace PDFDiet.Filter
{
	public class RectImage
	{
		public bool IsNotOutput;



		/// <summary>
		/// Reads the field directly, so unlike Child it does not create a list.
		/// </summary>
		[IgnoreDataMember]
		public bool HasChild {
			get {
				if (_Child != null && _Child.Count >= 1) {
					return true;
				}
				return false;
			}
		}
		public bool IsNombre;
		public bool ChildrenIsVertical;
		public bool IsVertical;
		private List<RectImage> _Child;
		/// <summary>
		/// Created on first read, so callers never see null; assigning null is undone on the next
		/// read.
		/// </summary>
		public List<RectImage> Child {
			get {
				if (_Child == null) {
					_Child = new List<RectImage>();
				}
				return _Child;
			}
			set { _Child = value; }
		}

		public System.Drawing.Rectangle Bounds;
		public System.Drawing.Rectangle ActualBounds;
		public System.Drawing.Size SourceImageSize;

		/// <summary>
		/// Percentages of SourceImageSize from ActualBounds, e.g. width 150 on a 1000 px wide
		/// source is 15; the division is in double, so a zero source size gives infinity or NaN
		/// rather than an exception.
		/// </summary>
		[IgnoreDataMember]
		public double widthPer {
			get {
				double rate = (ActualBounds.Width / (double)SourceImageSize.Width) * 100;
				return rate;
			}
		}
		[IgnoreDataMember]
		public double heightPer {
			get {
				double rate = (ActualBounds.Height / (double)SourceImageSize.Height) * 100;
				return rate;
			}
		}
		[IgnoreDataMember]
		public double xPer {
			get {
				double rate = ActualBounds.X / (double)SourceImageSize.Width * 100;
				return rate;
			}
		}
		[IgnoreDataMember]
		public double rPer {
			get {
				double rate = ActualBounds.Right / (double)SourceImageSize.Width * 100;
				return rate;
			}
		}
		[IgnoreDataMember]
		public double yPer {
			get {
				double rate = ActualBounds.Y / (double)SourceImageSize.Height * 100;
				return rate;
			}
		}
		[IgnoreDataMember]
		public double bPer {
			get {
				double rate = ActualBounds.Bottom / (double)SourceImageSize.Height * 100;
				return rate;
			}
		}

		public RectImage()
		{
		}

		/// <summary>
		/// Recursively measures the packed size of the visible children: along the stacking
		/// direction their sizes are summed plus margins, and across it the extent runs from the
		/// smallest to the largest edge; a leaf returns its Bounds.
		/// </summary>
		public System.Drawing.Rectangle ChildRectangle(int marginX, int marginY)
		{
			if (!HasChild) {
				return Bounds;
			}
			var left = int.MaxValue;
			var top = int.MaxValue;
			var width = 0;
			var height = 0;
			var right = 0;
			var bottom = 0;
			Child.ForEach(child =>
			{
				if (child.IsNotOutput) {
					return;
				}
				Rectangle rect = child.ChildRectangle(marginX, marginY);

				left = Math.Min(left, rect.Left);
				top = Math.Min(top, rect.Top);
				if (ChildrenIsVertical) {
					width = width < rect.Width ? rect.Width : width;
					height += rect.Height;
					right = Math.Max(right, rect.Right);
				} else {
					width += rect.Width;
					height = height < rect.Height ? rect.Height : height;
					bottom = Math.Max(bottom, rect.Bottom);
				}
			});
			// The margin count uses Child.Count, which includes children skipped as IsNotOutput;
			// e.g. two vertical children of height 100 and 50 with marginY 10 give height 160.
			if (ChildrenIsVertical) {
				height += (Child.Count - 1) * marginY;
			} else {
				width += (Child.Count - 1) * marginX;
			}
			if (ChildrenIsVertical) {
				return new Rectangle(left, top, right - left, height);
			}
			return new Rectangle(left, top, width, bottom - top);
		}

		/// <summary>
		/// A leaf copies its Bounds from srcImage to startPoint at the same size, then fills the
		/// margin strip after it; a parent places each visible child at drawPoint and advances by
		/// that child's Bounds size plus the margin along the stacking direction.
		/// </summary>
		public void DrawImage(Bitmap srcImage, Bitmap dstImage, Graphics g, Point offset, Point startPoint, Size margin, bool marginBackgroundForce, Color marginBackgroundColor)
		{
			if (HasChild) {
				var x = startPoint.X;
				var y = startPoint.Y;
				var drawPoint = new System.Drawing.Point(x, y);
				Child.ForEach(child =>
				{
					if (child.IsNotOutput) {
						return;
					}
					child.DrawImage(srcImage, dstImage, g, offset, drawPoint, margin, marginBackgroundForce, marginBackgroundColor);
					if (ChildrenIsVertical) {
						y += child.Bounds.Height + margin.Height;
					} else {
						x += child.Bounds.Width + margin.Width;
					}
					// Rebuilt after the advance, so the next child starts right after this one and
					// its margin.
					drawPoint = new System.Drawing.Point(x, y);
				});
			} else {
				if (IsVertical) {
					var dstRect = new Rectangle(startPoint.X, startPoint.Y, Bounds.Width, Bounds.Height);
					g.DrawImage(srcImage, dstRect, Bounds, GraphicsUnit.Pixel);
					DrawMarginBackground(srcImage, g, dstRect, margin, marginBackgroundForce, marginBackgroundColor);
				} else {
					var dstRect = new Rectangle(startPoint.X, startPoint.Y, Bounds.Width, Bounds.Height);
					g.DrawImage(srcImage, dstRect, Bounds, GraphicsUnit.Pixel);
					DrawMarginBackground(srcImage, g, dstRect, margin, marginBackgroundForce, marginBackgroundColor);
				}
			}
		}

		/// <summary>
		/// The strip lies below the block when IsVertical and to its right otherwise; it is filled
		/// with marginBackgroundColor when forced, else with the source pixels just past Bounds; an
		/// empty strip draws nothing.
		/// </summary>
		private void DrawMarginBackground(Bitmap srcImage, Graphics g, Rectangle dstRect, Size margin, bool marginBackgroundForce, Color marginBackgroundColor)
		{
			var marginRect = new Rectangle();
			var srcRect = new Rectangle();
			if (IsVertical) {
				marginRect.X = dstRect.Left;
				marginRect.Y = dstRect.Bottom;
				marginRect.Width = dstRect.Width;
				marginRect.Height = margin.Height;
				srcRect = new Rectangle(Bounds.X, Bounds.Bottom, marginRect.Width, marginRect.Height);
			} else {
				marginRect.X = dstRect.Right;
				marginRect.Y = dstRect.Top;
				marginRect.Width = margin.Width;
				marginRect.Height = dstRect.Height;
				srcRect = new Rectangle(Bounds.Right, Bounds.Top, marginRect.Width, marginRect.Height);
			}
			if (marginRect.Width > 0 && marginRect.Height > 0) {
				if (marginBackgroundForce) {
					using (var brush = new SolidBrush(marginBackgroundColor)) g.FillRectangle(brush, marginRect);
				} else {
					g.DrawImage(srcImage, marginRect, srcRect, GraphicsUnit.Pixel);
				}
			}
		}

		public override string ToString()
		{
			return ActualBounds.ToString() + string.Format(", Right={0},Bottom={1}", ActualBounds.Right, ActualBounds.Bottom);
		}

		public void RemoveSmallArea()
		{
			// Walks backwards, so removals do not shift children not yet visited; children whose
			// Bounds height is 6 px or less are dropped.
			for (int i = Child.Count - 1; i >= 0; i--) {
				var child = Child[i];
				if (child.Bounds.Height <= 6) {
					Child.Remove(child);
				}
			}
		}

		/// <summary>
		/// Sets Bounds to the union of the visible children's ActualBounds, then gives every
		/// visible child the shared top and height when iscompressx is true, else the shared left
		/// and width, so the pieces line up in a row or a column.
		/// </summary>
		public void UpdateBounds(bool iscompressx)
		{
			int left = int.MaxValue;
			int top = int.MaxValue;
			int right = 0;
			int bottom = 0;
			foreach (RectImage item in Child) {
				if (item.IsNotOutput) {
					continue;
				}
				left = Math.Min(left, item.ActualBounds.Left);
				top = Math.Min(top, item.ActualBounds.Top);
				right = Math.Max(right, item.ActualBounds.Right);
				bottom = Math.Max(bottom, item.ActualBounds.Bottom);
			}
			Bounds = new Rectangle(left, top, right - left, bottom - top);
			foreach (RectImage item in Child) {
				if (item.IsNotOutput) {
					continue;
				}
				if (iscompressx) {
					item.Bounds.Y = Bounds.Y;
					item.Bounds.Height = Bounds.Height;
				} else {
					item.Bounds.X = Bounds.X;
					item.Bounds.Width = Bounds.Width;
				}
			}
		}
	}
}
