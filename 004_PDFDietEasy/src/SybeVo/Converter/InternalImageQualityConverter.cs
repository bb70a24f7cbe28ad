/*
 * Converts InternalImageQuality values to and from localized display strings for WPF binding. With
 * the parameter "list", an enumerable of qualities becomes a List<string> of their names.
 * Otherwise a single value becomes its name. ConvertBack matches the Medium and Low names and
 * falls back to High, which agrees with Convert's default for unknown values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using PDFDiet;

namespace SybeVo.Converter {
	/// <summary>
	/// 内部画像品質用のコンバータです。
	/// </summary>
	public class InternalImageQualityConverter : IValueConverter {
		/// <summary>
		/// 内部画像品質を文字列に変換して返します。
		/// 内部画像品質にはPDFDiet.InternalImageQualityを使用できます。
		/// valueにIEnumerable&lt;InternalImageQuality&gt;を設定し、
		/// parameterにlistを指定した場合、
		/// List&lt;string&gt;にて内部画像品質を文字列に変換して返します。
		/// </summary>
		/// <param name="value">
		/// 変換する値を指定します。 
		/// 内部画像品質にはPDFDiet.InternalImageQualityを使用できます。
		/// </param>
		/// <param name="targetType">
		/// 操作に使われるターゲットバインディングプロパティのタイプを指定します。
		/// </param>
		/// <param name="parameter">
		/// 処理に使用するコンバータパラメータ値を指定します。
		/// "list"が指定されれば、
		/// valueをList&lt;string&gt;として内部画像品質を変換して返します。
		/// </param>
		/// <param name="culture">
		/// 使用する亜カル チャ コード型変換に使われます。
		/// </param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// The comparison is exact and case-sensitive. A null parameter or any other parameter
			// takes the single-value branch.
			if("list".Equals(parameter)) {
				// A value that is not an enumerable of InternalImageQuality yields null rather
				// than an empty list.
				IEnumerable<PDFDiet.InternalImageQuality> list = value as IEnumerable<PDFDiet.InternalImageQuality>;
				if(list == null) {
					return null;
				}
				List<string> result = new List<string>();
				// Values other than High, Medium and Low are skipped. For example, [High, Low]
				// yields two strings in the same order.
				foreach(var l in list) {
					if(l == InternalImageQuality.High) {
						result.Add(PDFDietEasy.Properties.Resources.InternalImageQuality_High);
					} else if(l == InternalImageQuality.Medium) {
						result.Add(PDFDietEasy.Properties.Resources.InternalImageQuality_Medium);
					} else if(l == InternalImageQuality.Low) {
						result.Add(PDFDietEasy.Properties.Resources.InternalImageQuality_Low);
					}
				}
				return result;
			} else {
				// The value must be a boxed InternalImageQuality, because this unboxing cast
				// throws for null or any other type.
				InternalImageQuality iiq = (InternalImageQuality)value;
				switch(iiq) {
					case InternalImageQuality.High:
						return PDFDietEasy.Properties.Resources.InternalImageQuality_High;
					case InternalImageQuality.Medium:
						return PDFDietEasy.Properties.Resources.InternalImageQuality_Medium;
					case InternalImageQuality.Low:
						return PDFDietEasy.Properties.Resources.InternalImageQuality_Low;
					// Unknown enum values are shown with the High label.
					default:
						return PDFDietEasy.Properties.Resources.InternalImageQuality_High;
				}
			}
		}

		/// <summary>
		/// 文字列を内部画像品質に変換して返します。
		/// </summary>
		/// <param name="value">変換する値を指定します。</param>
		/// <param name="targetType">操作に使われるターゲットバインディングプロパティのタイプを指定します。</param>
		/// <param name="parameter">コンバータに渡すパラメータを指定します。</param>
		/// <param name="culture">使用する亜カル チャ コード型変換に使われます。</param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			// A value that is not a string, or that matches neither the Medium nor the Low name,
			// converts to High.
			if(PDFDietEasy.Properties.Resources.InternalImageQuality_Medium.Equals(value)) {
				return InternalImageQuality.Medium;
			}
			if(PDFDietEasy.Properties.Resources.InternalImageQuality_Low.Equals(value)) {
				return InternalImageQuality.Low;
			}
			return InternalImageQuality.High;
		}
	}
}
