/*
 * Maps an output format either to the path of its settings icon, when the parameter is "Image", or
 * to a short display name, when it is "Text". The binding is one way.
 */
using System;
using System.Windows.Data;

namespace SybeVo.Converter
{
    public class BookMakerTypeConverter : IValueConverter
    {
        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var bookmaker = (PDFDiet.BookMakerType)value;
            // The parameter must be set, because Equals is called on it. Only "Image" and "Text"
            // give a non-empty result.
            if (parameter.Equals("Image"))
            {

                switch (bookmaker)
                {
                    case PDFDiet.BookMakerType.PDF:
                        return "res/settingicons/Adobe Acrobat Reader.png";
                    case PDFDiet.BookMakerType.Zip:
                        return "res/settingicons/Blank Drive.png";
                    case PDFDiet.BookMakerType.ePub:
                        return "res/settingicons/Entourage alt 2.png";
                    case PDFDiet.BookMakerType.Mobi:
                        return "res/settingicons/Mobi.png";
                    case PDFDiet.BookMakerType.Folder:
                        return "res/settingicons/Blank Folder.png";
                }
            }
            else if (parameter.Equals("Text"))
            {
                switch (bookmaker)
                {
                    case PDFDiet.BookMakerType.PDF:
                        return "PDF";
                    case PDFDiet.BookMakerType.Zip:
                        return "ZIP";
                    case PDFDiet.BookMakerType.ePub:
                        return "ePub";
                    case PDFDiet.BookMakerType.Mobi:
                        return "Mobi";
                    case PDFDiet.BookMakerType.Folder:
                        return "Folder";
                }
            }
            // Reached for any other parameter, or for a format with no case above.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            #region 未実装
            // The converter is one way, so a binding that writes back through it throws here.
            throw new NotSupportedException();
            #endregion
        }

        #endregion
    }
}
