/*
 * Shows a titled message window that lists text lines and a set of named buttons, with the window
 * itself as the binding source. The private constructor wires up the command, the
 * collection-change notifications and the buttons. The public constructor chains to it, marks the
 * content as text and adds the lines. ConfirmButtonClickedCommand passes its string argument to
 * the caller's callback, and the window closes only through CloseButtonClicked.
 */
using Common.ControlLibrary.ICommands;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Common.ControlLibrary.Windows
{
    /// <summary>
    /// 文本提示窗口
    /// </summary>
    public partial class MsgWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Set once in the private constructor and never replaced.
        /// </summary>
        public RelayCommand<string> ConfirmButtonClickedCommand { get; private set; }
        /// <summary>
        /// 按钮单击回调
        /// </summary>
        public event EventHandler<string> ButtonClickedEventHandler;

        private ContentTypes _contentType;
        public ContentTypes ContentType
        {
            get
            {
                return _contentType;
            }

            set
            {
                _contentType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 按钮容器
        /// </summary>
        public ObservableCollection<string> ButtonsObservableCollection = new ObservableCollection<string>();
        /// <summary>
        /// 内容器
        /// </summary>
        public ObservableCollection<object> ContentObservableCollection = new ObservableCollection<object>();
        /// <summary>
        /// The handlers are attached before the buttons are added, so each added button raises
        /// PropertyChanged. A null buttons array leaves the collection empty.
        /// </summary>
        private MsgWindow(string title, EventHandler<string> buttonClickCallBack, params string[] buttons)
        {
            InitializeComponent();
            Title = title;
            // The window is its own DataContext, so bindings resolve against these members.
            DataContext = this;
            ButtonClickedEventHandler = buttonClickCallBack;
            ConfirmButtonClickedCommand = new RelayCommand<string>(ConfirmButtonClicked);
            ContentObservableCollection.CollectionChanged += ContentObservableCollection_CollectionChanged;
            ButtonsObservableCollection.CollectionChanged += ButtonsObservableCollection_CollectionChanged;
            if (buttons != null)
            {
                foreach (var button in buttons)
                {
                    ButtonsObservableCollection.Add(button);
                }
            }
        }

        /// <summary>
        /// contents must not be null, since the loop reads it without a check; each line is added
        /// as a separate entry.
        /// </summary>
        public MsgWindow(string title, string[] contents, EventHandler<string> buttonClickCallBack, params string[] buttons) : this(title, buttonClickCallBack, buttons)
        {
            ContentType = ContentTypes.Text;
            foreach (var content in contents)
            {
                ContentObservableCollection.Add(content);
            }
        }

        private void ButtonsObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raises a change for the collection name on every add or remove, so bound views
            // refresh.
            OnPropertyChanged(nameof(ButtonsObservableCollection));
        }

        private void ContentObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ContentObservableCollection));
        }

        private void ConfirmButtonClicked(string param)
        {
            // The callback gets the window as sender and the clicked button's string. The window
            // stays open, so closing it is left to the callback or to CloseButtonClicked.
            ButtonClickedEventHandler?.Invoke(this, param);
        }
        /// <summary>
        /// 通知界面更新
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, as the ContentType setter relies
        /// on.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
