/*
 * Rotates each page image by an amount chosen through RotateImageParam. The parameter maps a
 * three-way selection index onto RotateFlipType values and reports itself enabled for any type
 * other than no rotation. RotateImage copies each page bitmap, rotates the copy, swaps it into the
 * FilterParam and disposes the original.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PDFDietLibrary.Properties;

namespace PDFDiet.Filter
{
	/// <summary>
	/// 回転フィルタのパラメータ
	/// </summary>
	[Serializable]
	public class RotateImageParam : IFilterParam , ICloneable
	{
		/// <summary>
		/// Enable
		/// </summary>
	    public bool Enable
	    {
	        // Enable depends only on RotateFlipType; the setter ignores its value, so the
	        // constructor's Enable assignment has no effect.
	        get { return (RotateFlipType != RotateFlipType.RotateNoneFlipNone); }
	        set {  }
	    }

		/// <summary>
		/// 回転方法
		/// </summary>
		public RotateFlipType RotateFlipType;


		/// <summary>
		/// constructor
		/// </summary>
		public RotateImageParam()
		{
			this.Enable = false;
			this.RotateFlipType = RotateFlipType.RotateNoneFlipNone;
		}

        public object Clone()
        {
            return MemberwiseClone();
        }

		/// <summary>
		/// A new array is built on each read.
		/// </summary>
		public static string[] ItemsName { get {

			return new string[] { Resources.RotateFilterParamItemsName01, 
								 Resources.RotateFilterParamItemsName02, 
								 Resources.RotateFilterParamItemsName03 }; }}

		/// <summary>
		/// Reads 1 for 180 degrees, 2 for 270 degrees and 0 for anything else, including no
		/// rotation, so a new parameter reports 0 although its type is RotateNoneFlipNone.
		/// </summary>
		public int SelectedIndex { get {
			if(this.RotateFlipType == RotateFlipType.Rotate180FlipNone) return 1;
			if(this.RotateFlipType == RotateFlipType.Rotate270FlipNone) return 2;
			return 0;
		}
			set {
				switch( value )
				{
				// Any index other than 1 or 2, including 0 and negative values, selects a 90
				// degree turn.
				default:
					this.RotateFlipType = RotateFlipType.Rotate90FlipNone;
					break;
				case 1:
					this.RotateFlipType = RotateFlipType.Rotate180FlipNone;
					break;
				case 2:
					this.RotateFlipType = RotateFlipType.Rotate270FlipNone;
					break;
				}
		} }
	}

	/// <summary>
	/// 回転フィルタ
	/// </summary>
	public class RotateImage : BitmapFilterBase
	{
		/// <summary>
		/// フィルタの名称プロパティ
		/// </summary>
        public override string Name => "Rotate";


        /// <summary>
		/// 回転するSrcImage
		/// </summary>
		public bool RotateSrcImage = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public RotateImage()
        {
            Param = new RotateImageParam();
        }

        public override object Clone()
        {
            var inst = (RotateImage)this.MemberwiseClone();
            // The parameter holds only value-type fields, so its MemberwiseClone fully separates
            // the copy's settings.
            inst.Param = (RotateImageParam)this.Param.Clone();
            return inst;
        }

        /// <summary>
		/// フィルタ処理を実行する
		/// </summary>
		public override void GetImage(List<FilterParam> srcImages)
		{
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            try
            {
                // パラメータを取得
                var param = (RotateImageParam)this.Param;

                // すべてのページに対して順不同で（並行にやることを意図している。圧縮＋ヘッダなどの埋め込みくらいなら大丈夫）
                foreach (var f in srcImages)
                {
                    if (f != null && f.Image != null && f.ChainParam != null)
                    {
                        Bitmap src = f.Image;
                        var chainparam = f.ChainParam;

                        // Rotation is done on a copy, so the original can be disposed once f.Image
                        // points at the result.
                        Bitmap result = new Bitmap(src);
                        result.RotateFlip(param.RotateFlipType);
                        f.Image = result;

                        // メモリ開放
                        src.Dispose();
                        src = null;
                        GC.Collect();

                    }
                }
            }
            finally
            {
                sw.Stop();
                this.Elapsed = sw.ElapsedMilliseconds; 
            }
		}
	}
}
