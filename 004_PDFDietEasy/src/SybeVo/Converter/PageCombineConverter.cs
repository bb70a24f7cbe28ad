using System;
using System.Globalization;
using System.Windows.Data;
using PDFDiet.Filter;
using PDFDietEasy.classes;

namespace SybeVo.Converter {
	/// <summary>
	/// ページ結合用のコンバータです。
	/// </summary>
	public class PageCombineConverter : IValueConverter {
		/// <summary>
		/// ページ結合情報を画像のパスに変換して返します。
		/// </summary>
		/// <param name="value">
		/// 変換する値を指定します。 
		/// 値にはPDFDietEasy.classes.PageCombineSettingを使用できます。
		/// </param>
		/// <param name="targetType">
		/// 操作に使われるターゲットバインディングプロパティのタイプを指定します。 
		/// </param>
		/// <param name="parameter">
		/// 処理に使用するコンバータパラメータ値を指定します。
		/// nullを指定してください。
		/// </param>
		/// <param name="culture">
		/// 使用する亜カル チャ コード型変換に使われます。
		/// </param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			PageCombineSetting combine = (PageCombineSetting)value;
			if(combine.Direction == CombineDirection.None) {
				return "res/settingicons/pagecombinefile-none.png";
			} else if(combine.Direction == CombineDirection.Vertical
				&& combine.PageOrder == CombinePageOrder.First) {

				return "res/settingicons/pagecombinefile-vertical-l2r.png";
			} else if(combine.Direction == CombineDirection.Vertical
				&& combine.PageOrder == CombinePageOrder.Last) {

				return "res/settingicons/pagecombinefile-vertical-r2l.png";
			} else if(combine.Direction == CombineDirection.Horizontal
				&& combine.PageOrder == CombinePageOrder.First) {

				return "res/settingicons/pagecombinefile-horizontal-l2r.png";
			} else if(combine.Direction == CombineDirection.Horizontal
				&& combine.PageOrder == CombinePageOrder.Last) {

				return "res/settingicons/pagecombinefile-horizontal-r2l.png";
			}
			return "res/settingicons/pagecombinefile-none.png";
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
