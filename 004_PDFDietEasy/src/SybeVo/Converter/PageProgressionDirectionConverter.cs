/*
 * Maps page reading directions to localized labels for WPF bindings and maps them back. With the
 * parameter "list" it converts a sequence of directions for a choice list. Otherwise it converts
 * the single bound value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;

namespace SybeVo.Converter
{
    public class PageProgressionDirectionConverter : IValueConverter
    {
        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ("list".Equals(parameter))
            {
                var source = value as IEnumerable<PDFDiet.PageProgressionDirection>;
                // A value that is not a direction sequence yields null.
                if (source == null) return null;
                var list = new List<string>();
                // Directions other than the two known ones are left out of the list.
                foreach (var item in source)
                {
                    if (item == PDFDiet.PageProgressionDirection.LeftToRight)
                    {
                        list.Add(PDFDietEasy.Properties.Resources.PageProgressionDirection_LTR);
                    }
                    else if (item == PDFDiet.PageProgressionDirection.RightToLeft)
                    {
                        list.Add(PDFDietEasy.Properties.Resources.PageProgressionDirection_RTL);
                    }
                }
                return list;
            }
            var direction = (PDFDiet.PageProgressionDirection)value;
            switch (direction)
            {
                case PDFDiet.PageProgressionDirection.RightToLeft:
                    return PDFDietEasy.Properties.Resources.PageProgressionDirection_RTL;
                case PDFDiet.PageProgressionDirection.LeftToRight:
                // Any value not matched above shows the left-to-right label.
                default:
                    return PDFDietEasy.Properties.Resources.PageProgressionDirection_LTR;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the exact left-to-right label maps to LeftToRight. Any other value, null
            // included, becomes RightToLeft.
            if (PDFDietEasy.Properties.Resources.PageProgressionDirection_LTR.Equals(value))
            {
                return PDFDiet.PageProgressionDirection.LeftToRight;
            }
            else
            {
                return PDFDiet.PageProgressionDirection.RightToLeft;
            }
        }

        #endregion
    }
}
