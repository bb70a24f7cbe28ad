namespace PDFDiet.Filter
{
    using System;
    using System.Drawing;

    /// <summary>
    /// フィルタパラメータ
    /// </summary>
    public class FilterParam
    {
        /// <summary>
        /// 配列添え字
        /// </summary>
        public int Index;

        /// <summary>
        /// 図
        /// </summary>
        public Bitmap Image;

        /// <summary>
        /// 処理対象ページ情報
        /// </summary>
        public FilterChainParam ChainParam;

        /// <summary>
        /// Disposeメソッド
        /// </summary>
        public void Dispose()
        {
            if (this.Image != null)
            {
                this.Image.Dispose();
                this.Image = null;
                GC.Collect();
            }
        }
    }
}
