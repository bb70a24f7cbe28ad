/*
 * Posts property-change notifications through an assigned Dispatcher and exposes a lazily created
 * command that does nothing. Callers must set Dispatcher after construction, because until then
 * OnPropertyChanged sends nothing.
 */
using System;
using System.Windows.Navigation;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Input;

namespace SybeVo.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        #region プロパティ
        /// <summary> ナビゲーションサービス </summary>
        public NavigationService NavigationService;

        /// <summary> ディスパッチャ </summary>
        public Dispatcher Dispatcher;
        #endregion

        #region コマンド

        private ICommand _TestCommand;

        #endregion

        #region イベント・デリゲート

        /// <summary>
        /// プロパティ変更通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 指定プロパティ名の値更新を通知
        /// </summary>
        /// <param name="propertyName">更新されたプロパティを表す文字列</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            // Handlers run later on the dispatcher's thread through BeginInvoke, not inside the
            // caller. With no subscribers or no Dispatcher, the notification is dropped.
            if (handler != null)
                if (Dispatcher != null) Dispatcher.BeginInvoke((Action)(() => handler(this, new PropertyChangedEventArgs(propertyName))));
        }

        #endregion

        #region プロパティ

        public bool IsInDesignMode
        {
            // This is always false, whatever host is running the code.
            get { return false; }
        }

        public ICommand TestCommand
        {
            get
            {
                // The command is built on first read and then reused. Its action is empty, and it
                // can always execute.
                return _TestCommand ?? (_TestCommand = new RelayCommand<object>(
                    parameter => { },
                    parameter => true
                    ));
            }
        }
        #endregion

    }
}
