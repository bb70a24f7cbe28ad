/*
 * Maps compression modes to localized labels for WPF bindings and maps them back. With the
 * parameter "list" it converts a whole sequence, for filling a choice list. Otherwise it converts
 * the single bound value, and ConvertBack turns the chosen label back into a mode. Both directions
 * compare against the same three resource strings, so they stay in step when a label text changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;
   
namespace SybeVo.Converter
{
    public class CompressTypeConverter : IValueConverter
    {
        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The literal is compared against the parameter, so a null or non-string parameter
            // takes the single-value path instead of throwing.
            if ("list".Equals(parameter))
            {
                var source = value as IEnumerable<PDFDiet.CompressType>;
                // A value that is not a CompressType sequence yields null rather than an empty
                // list.
                if (source == null) return null;
                var list = new List<string>();
                // Members other than the three known ones are skipped, so the list can be shorter
                // than the source.
                foreach (var item in source)
                {
                    if (item == PDFDiet.CompressType.None)
                    {
                        list.Add(PDFDietEasy.Properties.Resources.CompressType_None);
                    }
                    else if (item == PDFDiet.CompressType.CompressStream)
                    {
                        list.Add(PDFDietEasy.Properties.Resources.CompressType_Compress);
                    }
                    else if (item == PDFDiet.CompressType.SkipWhiteSpace)
                    {
                        list.Add(PDFDietEasy.Properties.Resources.CompressType_RemoveWhiteSpace);
                    }
                }
                return list;
            }
            var type = (PDFDiet.CompressType)value;
            switch (type)
            {
                case PDFDiet.CompressType.None:
                    return PDFDietEasy.Properties.Resources.CompressType_None;
                case PDFDiet.CompressType.CompressStream:
                    return PDFDietEasy.Properties.Resources.CompressType_Compress;
                // Any value other than None and CompressStream, SkipWhiteSpace included, shows the
                // whitespace-removal label.
                default:
                    return PDFDietEasy.Properties.Resources.CompressType_RemoveWhiteSpace;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Labels are matched by exact string equality with the current resources. A null or
            // unknown label falls through to SkipWhiteSpace.
            if (PDFDietEasy.Properties.Resources.CompressType_None.Equals(value))
            {
                return PDFDiet.CompressType.None;
            }
            else if (PDFDietEasy.Properties.Resources.CompressType_Compress.Equals(value))
            {
                return PDFDiet.CompressType.CompressStream;
            }
            else if (PDFDietEasy.Properties.Resources.CompressType_RemoveWhiteSpace.Equals(value))
            {
                return PDFDiet.CompressType.SkipWhiteSpace;
            }
            return PDFDiet.CompressType.SkipWhiteSpace;
        }

        #endregion
    }
}
