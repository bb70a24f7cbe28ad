/*
 * Turns one flat Parameter object into a ready-to-run FilterList. Each filter gets its own
 * parameter object, the matching settings are copied across, and the filters are placed in a fixed
 * order. FilterList.GetImage later walks that order and skips any filter whose Param.Enable is
 * false, so the order built here is the order in which a page image is processed. Binarize plus
 * erode, and unsharp mask, are wrapped in IplImageFilter instances rather than added directly.
 */
namespace PDFDiet.Filter
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// フィルタファクトリ
    /// </summary>
    public class FilterFactory
    {
        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="param">パラメータ</param>
        /// <returns>PDFDiet.Filter.FilterList型</returns>
        public static FilterList GetInstance(Parameter param)
        {
            // 1. Compress Filter
            var compressFilter = new CompressFilter();
            var compParam = new CompressFilterParam();
            compressFilter.Param = compParam;
            compParam.Enable = param.EnableCompressFilter;
            compParam.MarginBackgroundColor = param.MarginBackgroundColor;
            compParam.MarginBackgroundForce = param.MarginBackgroundForce;
            compParam.MarginXPixel = param.MarginXPixel;
            compParam.MarginYPixel = param.MarginYPixel;
            compParam.CompressType = param.CompressType;

            // 2. IplImage Filter
            var iplFilter = new BinaryImageFilter();
            var iplParam = new BinaryImageFilterParam();
            iplFilter.Param = iplParam;
            iplParam.Enable = param.EnableBinaryFilter;
            iplParam.Adaptive = param.Adaptive;
            iplParam.Grayscale = param.Grayscale;
            iplParam.Inverse = param.Inverse;

            var erodeFilter = new ErodeFilter();
            var erodeParam = new ErodeFilterParam();
            erodeFilter.Param = erodeParam;
            erodeParam.Enable = param.EnableErodeFilter;
            erodeParam.Iteration = param.Iteration;

            // 3. Scale Filter
            var scaleFilter = new ScaleImage();
            var scaleParam = new ScaleImageParam();
            scaleFilter.Param = scaleParam;
            scaleParam.Enable = param.EnableScaleImageFilter;
            // NotResize is always the opposite of the enable flag, so a disabled scale filter is
            // also marked as not resizing.
            scaleParam.NotResize = !param.EnableScaleImageFilter;
            // Interpolation and size mode are fixed here rather than read from Parameter: bicubic
            // resampling with Zoom sizing.
            scaleParam.Mode = InterpolationMode.HighQualityBicubic;
            scaleParam.SizeMode = PictureBoxSizeMode.Zoom;
            // The target size comes from the currently selected document reader, so
            // SelectedDocReader must be set before this factory is called.
            scaleParam.Size = param.SelectedDocReader.Size;
            scaleParam.Margin = param.ScaleMargin;
            scaleParam.RotateFlipType = param.RotateFlipType;
            scaleParam.CombineDirection = param.CombineDirection;
            scaleParam.CombinePageOrder = param.CombinePageOrder;

            // 4. Gamma Filter
            var gammaFilter = new GammaFilter();
            var gammaParam = new GammaFilterParam();
            gammaFilter.Param = gammaParam;
            gammaParam.Enable = param.EnableGammaCorrectionFilter;
            // Parameter.Gamma is cast explicitly because GammaFilterParam.Gamma is a float.
            gammaParam.Gamma = (float)param.Gamma;

            var unsharpFilter = new UnsharpMaskFilter();
            var unsharpParam = new UnsharpMaskFilterParam();
            unsharpFilter.Param = unsharpParam;
            unsharpParam.Enable = param.EnableUnsharpMaskFilter;
            unsharpParam.k = param.UnsharpK;
            unsharpParam.Size = param.UnsharpSize;

            // 5. Add Underline Filter
            var underlineFilter = new AddUnderlineFilter();
            var underlineParam = new AddUnderlineFilterParam();
            underlineFilter.Param = underlineParam;
            underlineParam.Enable = param.EnableAddUnderlineFilter;

            var splitFilter = new SplitImageFilter();
            var splitParam = new SplitImageFilterParam();
            splitFilter.Param = splitParam;
            // Enable is not assigned from Parameter for the split filter, so whether it runs
            // depends on the default value of SplitImageFilterParam.Enable.
            splitParam.Direction = param.PostSplitImageDirection;
            splitParam.Order = param.PostSplitImagePageOrder;
            splitParam.Margin = param.PostSplitImageMargin;
            
            // Filters run in this list order: margin compression, binarize and erode, split,
            // scale, unsharp mask, gamma, then underline. Split comes before scaling even though
            // its setup appears later above, and reordering these entries changes the output.
            var result = new FilterList
            {
                Filters =
                {
                    compressFilter,
                    new IplImageFilter(iplFilter, erodeFilter),
                    splitFilter,
                    scaleFilter,
                    new IplImageFilter(unsharpFilter),
                    gammaFilter,
                    underlineFilter
                }
            };

            return result;
        }
    }
}
