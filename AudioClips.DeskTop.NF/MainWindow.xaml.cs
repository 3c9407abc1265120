/*
 * Main shell window, reachable through the static Instance set in its constructor. On Loaded it
 * registers with the MVVM Light messenger for (target, operation, payload) tuples and runs the
 * view model's loaded command; on Unloaded it unregisters. A MsgWindow message addressed to
 * "MainWindow" or to no one opens a modal message dialog on the UI thread. The remaining handlers
 * drag the borderless window, minimize it, exit, open a store review link, and open login or
 * purchase views after logging an analytics point.
 */
using System;
using System.Windows;
using System.Windows.Input;
using AudioClips.Desktop.Enums;
using AudioClips.Desktop.Services;
using AudioClips.Desktop.Views.Windows;
using EasyPay;
using GalaSoft.MvvmLight.Messaging;
// ReSharper disable StringLiteralTypo

namespace AudioClips.Desktop
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public static MainWindow Instance { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
            Instance = this;
            Loaded += MainWindow_Loaded;
            Unloaded += MainWindow_Unloaded;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Registration happens on Loaded, so messages sent before the window loads reach no
            // handler here.
            Messenger.Default.Register<(string, OperationType, object)>(this, MainWindowMessageAction);
            (DataContext as AudioClips.DeskTop.NF.ViewModels.MainWindowViewModel)?.LoadedEventCommand.Execute(null);
        }

        private void MainWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }

        private void MainWindowMessageAction((string, OperationType, object) param)
        {
            // An empty or blank target acts as a broadcast that this window also handles.
            if (string.IsNullOrWhiteSpace(param.Item1) || param.Item1.Equals("MainWindow"))
            {
                switch (param.Item2)
                {
                    case OperationType.MsgWindow:
                        // Invoke is synchronous, so the sender waits until the dialog is closed.
                        Application.Current?.Dispatcher.Invoke(() =>
                        {
                            // A null payload shows an empty message.
                            MsgWindow msgWindow = new(param.Item3?.ToString() ?? "");
                            msgWindow.Owner = Application.Current.MainWindow;
                            msgWindow.ShowDialog();
                        });
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Write-only switch for the loading overlay; Collapsed also removes it from layout.
        /// </summary>
        public bool Loading { set { Border_Loading.Visibility = value ? Visibility.Visible : Visibility.Collapsed; } }

        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            // 鼠标左键按下
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is valid only while the left button is down, which is why the button
                // state is checked first.
                DragMove();
                e.Handled = true;
            }
            base.OnPreviewMouseMove(e);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole process at once rather than closing the window.
            Environment.Exit(0);
        }

        private void MinimumButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void SvgButton_Click(object sender, RoutedEventArgs e)
        {
            var linkService = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<LinkService>();
            linkService.Link("ms-windows-store://review/?ProductId=YOUR_PRODUCT_ID");
        }

        private void UserButton_Click(object sender, RoutedEventArgs e)
        {
            GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("首页-个人中心");
            UserAccountHelper.DefaultAccount.ShowLoginView();
        }

        private void VIPIcon_Click_Button(object sender, RoutedEventArgs e)
        {
            GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("首页-VIP");
            UserAccountHelper.DefaultAccount.ShowPurchaseView();
        }
    }
}
