/*
 * Bundles the settings of one scaling step: interpolation mode, target size, margin,
 * PictureBox-style size mode, percentage, border drawing, page-combine direction and order, and
 * rotate/flip. The constructor sets the defaults. Clone is a shallow copy, so the clone shares the
 * same DrawBorderPen object.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PDFDiet.Filter
{
    /// <summary>
    /// スケーリング情報
    /// </summary>
    public class ScaleImageParam : IFilterParam, ICloneable
    {
        //表示可否フラグ
        private bool _Enable = false;
        
        //非リサイズフラグ
        public bool NotResize = false;

        //補完アルゴリズム
        public System.Drawing.Drawing2D.InterpolationMode Mode;

        //サイズ
        public System.Drawing.Size Size;
        
        //ゆとり
        public int Margin = 0;

        //サイズモード
        public System.Windows.Forms.PictureBoxSizeMode SizeMode;

        //変更パーセント
        private float PercentageValue = 0f;

        //枠を出力する
        public bool DrawBorder = true;

        //枠線ペン
        public System.Drawing.Pen DrawBorderPen;

        //選択行インデックス
        public int SelectedIndex = 0;

        public bool Enable
        {
            get
            {
                // Enable reads true when the stored flag is set, or when any combine direction or
                // rotation/flip is chosen; setting it to false does not turn off a step that still
                // combines or rotates.
                if (_Enable)
                {
                    return true;
                }
                if (this.CombineDirection != CombineDirection.None)
                {
                    return true;
                }
                if (RotateFlipType != System.Drawing.RotateFlipType.RotateNoneFlipNone)
                {
                    return true;
                }
                return false;
            }
            set
            {
                _Enable = value;
            }
        }
        /// <summary>
        /// Percentage can be set only from inside this assembly.
        /// </summary>
        public float Percentage { get { return this.PercentageValue; } internal set { this.PercentageValue = value; } }
        public CombineDirection CombineDirection { get; set; }
        public RotateFlipType RotateFlipType { get; set; }
        public CombinePageOrder CombinePageOrder { get; set; }

        public ScaleImageParam()
        {
            // Because the constructor sets the flag to true, Enable reads true by default whatever
            // else is chosen.
            this.Enable = true;
            this.Mode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            this.Size = new System.Drawing.Size(0, 0);
            // The constructor replaces the field initialisers: Margin 0 becomes 10, and DrawBorder
            // true becomes false.
            this.Margin = 10;
            this.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.Percentage = 0f;

            this.DrawBorder = false;
            this.DrawBorderPen = new System.Drawing.Pen(System.Drawing.Color.Black);
            this.CombineDirection = CombineDirection.None;
            this.CombinePageOrder = CombinePageOrder.L2R;
            this.RotateFlipType = RotateFlipType.RotateNoneFlipNone;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
