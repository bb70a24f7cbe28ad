/*
 * Turns a System.Drawing rotation setting into its clockwise angle in degrees for a one-way
 * binding, e.g. Rotate270FlipNone gives 270.
 */
using System;
using System.Windows.Data;
using System.Drawing;

namespace SybeVo.Converter
{
    public class RotateFlipTypeConverter : IValueConverter
    {        
        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var flip = (RotateFlipType)value;
            switch (flip)
            {
                case RotateFlipType.RotateNoneFlipNone:
                    return 0;
                case RotateFlipType.Rotate90FlipNone:
                    return 90;
                case RotateFlipType.Rotate180FlipNone:
                    return 180;
                case RotateFlipType.Rotate270FlipNone:
                    return 270;
            }
            // Values that add a flip, such as RotateNoneFlipX, fall back to 0. Aliases that share
            // a value with a listed case match that case, e.g. Rotate180FlipXY equals
            // RotateNoneFlipNone.
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            #region 未実装
            throw new NotSupportedException();
            #endregion
        }

        #endregion
    }
}
