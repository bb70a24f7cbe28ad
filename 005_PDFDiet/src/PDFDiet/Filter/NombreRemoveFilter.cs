/*
 * Filter stage that never reads or changes images. For each chain entry that has chain parameters,
 * it calls NombreRemover.SetIsNombre with false on the entry's BookInfo. The parameter class
 * carries only an enable flag that starts true. Elapsed receives the time spent, even when an
 * exception escapes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;

namespace PDFDiet.Filter
{
    /// <summary>
    /// ノンブルフィルター
    /// </summary>
    public class NombreRemoveFilterParam : IFilterParam, ICloneable
    {
        /// <summary>
        /// 処理実施フラグ
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NombreRemoveFilterParam()
        {
            Enable = true;
        }

        /// <summary>
        /// オブジェクト複製
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Builds a new object and copies Enable, the class's only state, so the copy is
            // independent.
            NombreRemoveFilterParam param = new NombreRemoveFilterParam();
            param.Enable = Enable;

            return param;
        }
    }

    /// <summary>
    /// ノンブルの抑制
    /// </summary>
    public class NombreRemoveFilter : BitmapFilterBase
    {
        /// <summary>
        /// 名称
        /// </summary>
        public override string Name
        {
            get
            {
                return "NombreRemoveFilter";
            }
        }

        // コンストラクタ
        public NombreRemoveFilter()
            : base()
        {
            Param = new NombreRemoveFilterParam();
        }

        #region ICloneable メンバ

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The parameter is cloned separately so the copy does not share its enable flag with
            // the original.
            var clone = (NombreRemoveFilter)this.MemberwiseClone();
            clone.Param = (NombreRemoveFilterParam)Param.Clone();
            return clone;
        }

        #endregion

        public override void GetImage(List<FilterParam> srcImages)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                var param = (NombreRemoveFilterParam)Param;

                foreach (var x in srcImages)
                {
                    // Only ChainParam is checked, so a null image passes through, while a null
                    // entry in srcImages throws here.
                    if (x.ChainParam != null)
                    {
                        var src = x.Image;

                        var chainParam = x.ChainParam;

                        // Passes false for the entry's BookInfo; the entry's image is left as it
                        // is.
                        NombreRemover.SetIsNombre(chainParam.BookInfo, false);
                        
                    }
                }
            }
            finally
            {
                sw.Stop();
                Elapsed = sw.ElapsedMilliseconds;
            }
        }
    }
}
