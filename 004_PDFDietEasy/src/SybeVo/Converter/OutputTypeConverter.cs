using System;
using System.Globalization;
using System.Windows.Data;
using PDFDiet;

namespace SybeVo.Converter {
	/// <summary>
	/// 出力タイプ用のコンバータです。
	/// </summary>
	public class OutputTypeConverter : IValueConverter {
		/// <summary>
		/// valueで指定された値を文字列、もしくは画像ファイルのファイル名に変換して返します。
		/// </summary>
		/// <param name="value">
		/// 変換する値を指定します。 
		/// 値にはPDFDiet.OutputTypeを使用できます。
		/// </param>
		/// <param name="targetType">
		/// 操作に使われるターゲットバインディングプロパティのタイプを指定します。 
		/// </param>
		/// <param name="parameter">
		/// 処理に使用するコンバータパラメータ値を指定します。
		/// "Text"が指定されれば、出力タイプを文字列に変換して返します。
		/// "Image"が指定されれば、出力タイプを画像ファイルのパスに変換して返します。
		/// </param>
		/// <param name="culture">
		/// 使用する亜カル チャ コード型変換に使われます。
		/// </param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			OutputType enumValue = (OutputType)value;
			if(parameter.Equals("Image")) {
				switch(enumValue) {
					case OutputType.UserSelect:
						return "res/settingicons/User No-Frame.png";
					case OutputType.Same:
						return "res/settingicons/Save.png";
					case OutputType.Fixed:
						return "res/settingicons/Blank Folder.png";
				}
			}
			if(parameter.Equals("Text")) {
				switch(enumValue) {
					case OutputType.UserSelect:
						return PDFDietEasy.Properties.Resources.OutputType_UserSelect;
					case OutputType.Same:
						return PDFDietEasy.Properties.Resources.OutputType_Same;
					case OutputType.Fixed:
						return PDFDietEasy.Properties.Resources.OutputType_Fixed;
				}
			}
			return "";
		}

		/// <summary>
		/// データ バインディングのターゲット値がターゲット データ型から変換され、変換された値がバインディング ソースに返されます。
		/// </summary>
		/// <param name="value">変換する値を指定します。</param>
		/// <param name="targetType">操作に使われるターゲットバインディングプロパティのタイプを指定します。</param>
		/// <param name="parameter">コンバータに渡すパラメータを指定します。</param>
		/// <param name="culture">使用する亜カル チャ コード型変換に使われます。</param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
