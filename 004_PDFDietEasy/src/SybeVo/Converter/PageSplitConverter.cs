/*
 * Picks the icon path for a page-split setting in a WPF binding. The icon depends on the split
 * direction and, for vertical or horizontal splits, on the page order. Only one-way conversion is
 * supported.
 */
using PDFDiet.Filter;
using PDFDietEasy.classes;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SybeVo.Converter
{
    public class PageSplitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value casts to null, and then reading Direction throws a
            // NullReferenceException.
            var pageSplitSetting = (PageSplitSetting)value;
            // None is matched first whatever the PageOrder, so None with R2L still gets the none
            // icon.
            if (pageSplitSetting.Direction == SplitDirection.None) return "res/settingicons/pagesplitfile-none.png";
            if (pageSplitSetting.Direction == SplitDirection.Vertical && pageSplitSetting.PageOrder == SplitPageOrder.L2R) return "res/settingicons/pagesplitfile-vertical-l2r.png";
            if (pageSplitSetting.Direction == SplitDirection.Vertical && pageSplitSetting.PageOrder == SplitPageOrder.R2L) return "res/settingicons/pagesplitfile-vertical-r2l.png";
            if (pageSplitSetting.Direction == SplitDirection.Horizontal && pageSplitSetting.PageOrder == SplitPageOrder.L2R) return "res/settingicons/pagesplitfile-horizontal-l2r.png";
            if (pageSplitSetting.Direction == SplitDirection.Horizontal && pageSplitSetting.PageOrder == SplitPageOrder.R2L) return "res/settingicons/pagesplitfile-horizontal-r2l.png";
            // Any other combination, such as a page order other than L2R or R2L, falls back to the
            // none icon.
            return "res/settingicons/pagesplitfile-none.png";
        }

        // ConvertBack メソッドは、実装しない
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
