/*
 * Drives the main window: it holds the frame navigation service, the account display state (VIP
 * flag, due date, user name, progress text, login and pay visibility) and three commands. The
 * constructor sets up the UI language, initializes the account library with a channel code mapped
 * from AppDomain data, hooks login and purchase events, starts the login and sends an analytics
 * point. When the window loads it shows the index page if nothing is shown yet and empties the
 * app's temp folder. The back button cleans up the three page view models unless the current page
 * is the settings page.
 */
using AudioClips.Desktop.Interfaces;
using AudioClips.Desktop.Services;
using EasyPay;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GoogleAnalysis.Shared;
using NetPowAnalysis;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;

namespace AudioClips.DeskTop.NF.ViewModels
{
    internal class MainWindowViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private IFrameNavigationService _navigationService;

        public IFrameNavigationService NavigationService
        {
            get { return _navigationService; }
            set
            {
                _navigationService = value;
                RaisePropertyChanged(() => NavigationService);
            }
        }

        private bool _isVIP = false;

        public bool IsVIP
        {
            get { return _isVIP; }
            set
            {
                _isVIP = value;
                RaisePropertyChanged(nameof(IsVIP));
            }
        }

        private DateTime _dueTime = DateTime.Now;

        /// <summary>
        /// Typed as object because the getter returns a string formatted as yyyy-MM-dd, e.g.
        /// "2024-03-01" style text, while the setter takes a DateTime.
        /// </summary>
        public object DueTime
        {
            get { return _dueTime.ToString("yyyy-MM-dd"); }
            set
            {
                // The unboxing cast accepts only a DateTime; any other value, including that
                // formatted string, throws InvalidCastException.
                _dueTime = (DateTime)value;
                RaisePropertyChanged(nameof(DueTime));
            }
        }

        private string _userName = "";

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged(nameof(UserName));
            }
        }

        private string _progressText;

        public string ProgressText
        {
            get { return _progressText; }
            set
            {
                // Invoke runs the assignment on the UI thread and waits for it; when
                // Application.Current is null the whole call is skipped and the value is not
                // stored.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    _progressText = value;
                    RaisePropertyChanged(nameof(ProgressText));
                });
            }
        }

        private Visibility isShowLoginPay;

        public Visibility IsShowLoginPay
        {
            get
            {
                return isShowLoginPay;
            }
            set
            {
                isShowLoginPay = value;
                RaisePropertyChanged(nameof(IsShowLoginPay));
            }
        }

        public RelayCommand LoadedEventCommand { get; private set; }

        public RelayCommand GoBackButtonClickedCommand { get; private set; }

        public RelayCommand<string> NavigationButtonClickedCommand { get; private set; }

        public MainWindowViewModel(IFrameNavigationService navigationService, SettingService service)
        {
            NavigationService = navigationService;

            // The handler is attached before Language is assigned below, so a change event raised
            // by that assignment already reaches it.
            service.LanguageChangedHandler += Service_LanguageChangedHandler;
            // A saved language setting wins; otherwise the system culture name, such as "en-US",
            // is used.
            if (string.IsNullOrWhiteSpace(Properties.Settings.Default.Language))
            {
                service.Language = CultureInfo.CurrentCulture.Name;
            }
            else
            {
                service.Language = Properties.Settings.Default.Language;
            }
            LoadedEventCommand = new RelayCommand(LoadedEvent);
            GoBackButtonClickedCommand = new RelayCommand(GoBackButtonClicked);
            NavigationButtonClickedCommand = new RelayCommand<string>(NavigationButtonClicked);

            #region //用户登录及VIP购买
            // GetData returns object, so this unboxing needs an int stored under "ChannelName"
            // before this constructor runs; a missing entry makes the cast throw.
            int ChannelId = (int)AppDomain.CurrentDomain.GetData("ChannelName");
            // 初始化帐户库
            UserAccountHelper.Initialize(
                "YOUR_WEIXIN_APP_ID",
                "YOUR_WEIXIN_APP_SECRET",
                "YOUR_ALIPAY_APP_ID",
                "YOUR_PAY_APP_ID",
                "YOUR_PAY_APP_SECRET",
                ChangedChannelName(ChannelId),
                Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                AudioClips.Desktop.App.FirstLaunchTime,
                AudioClips.Desktop.App.platform
            );

            // 监听登录状态改变事件
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged += DefaultAccount_CurrentLoginStatusChanged;
            // VIP购买成功事件
            UserAccountHelper.DefaultAccount.VipPurchased += DefaultAccount_VipPurchased;

            // 执行登录
            UserAccountHelper.DefaultAccount.DefaultUserLoginAsync();
            // Sent once each time this view model is built.
            AnalysisServices.SendDataBuriedPoint("首页");
            #endregion
        }

        /// <summary>
        /// Maps the numeric channel id to a two-letter code passed to the account library; e.g. 3
        /// gives "WT", and any id not listed, such as 5, gives an empty string.
        /// </summary>
        private string ChangedChannelName(int channelId)
        {
            switch (channelId)
            {
                case 3:
                    return "WT";
                case 4:
                    return "WL";
                case 2:
                    return "WQ";
                case 1:
                    return "WO";
                case 7:
                    return "WK";
                case 16:
                    return "WH";
                default:
                    return "";
            }
        }

        /// <summary>
        /// 登录状态监听：登录成功设置用户VIP状态；
        /// </summary>
        /// <param name="obj">登录状态</param>
        private void DefaultAccount_CurrentLoginStatusChanged(LoginStatus obj)
        {
            // Only a successful login updates IsVIP; other statuses leave it as it was. Invoke
            // sets it on the UI thread whatever thread raised the event, and a null user counts as
            // not VIP.
            if (obj == LoginStatus.Suc)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsVIP = UserAccountHelper.DefaultAccount.User != null && UserAccountHelper.DefaultAccount.User.IsVIP;
                });
            }
        }

        private void DefaultAccount_VipPurchased(int amount, string unit, int kind, string channel, string orderNo, bool suc)
        {
            // Kind codes 1, 3, 12 and 13 map to year, month, day and forever VIP; any other code,
            // e.g. 2, is reported as Unknown. The report is sent for failed purchases too, with
            // suc passed through.
            var kindEnum = NetPowAnalysis.MsgModels.PurchaseEventParamModel.PurchaseCategory.Unknown;
            if (kind == 1)
                kindEnum = NetPowAnalysis.MsgModels.PurchaseEventParamModel.PurchaseCategory.YearVip;
            else if (kind == 3)
                kindEnum = NetPowAnalysis.MsgModels.PurchaseEventParamModel.PurchaseCategory.MonthVip;
            else if (kind == 12)
                kindEnum = NetPowAnalysis.MsgModels.PurchaseEventParamModel.PurchaseCategory.DayVip;
            else if (kind == 13)
                kindEnum = NetPowAnalysis.MsgModels.PurchaseEventParamModel.PurchaseCategory.ForeverVip;
            NetPowAnalysisManager.ReportPurchase(kindEnum, amount, unit, channel, orderNo, suc);
        }

        #region 语言切换

        /// <summary>
        /// Persists the chosen region first, then repoints the merged language dictionaries so the
        /// UI text switches at once.
        /// </summary>
        private void Service_LanguageChangedHandler(string region)
        {
            AudioClips.DeskTop.NF.Properties.Settings.Default.Language = region;
            AudioClips.DeskTop.NF.Properties.Settings.Default.Save();

            foreach (var resourceDictionary in Application.Current.Resources.MergedDictionaries)
            {
                // For a dictionary whose Source is "/Languages/en-US.xaml" the regioncode group is
                // "en-US"; dictionaries with no Source are matched against an empty string and
                // left alone.
                var match = Regex.Match(resourceDictionary.Source?.OriginalString ?? "", @"(?<namespace>/Languages/)(?<regioncode>\S*-?\S+)\.xaml");
                // Only language dictionaries whose code differs from the new region are replaced,
                // so one already on that region is not reloaded.
                if (match.Groups["regioncode"].Success && !match.Groups["regioncode"].Value.Equals(region))
                    resourceDictionary.Source = new Uri($"/Languages/{region}.xaml", UriKind.Relative);
            }
        }
        #endregion

        private void LoadedEvent()
        {
            // Navigates only when no page is shown yet, so a later Loaded event does not throw the
            // user back to the index page.
            if (string.IsNullOrWhiteSpace(_navigationService.CurrentPageKey))
            {
                _navigationService.NavigateTo("IndexPage");
            }
            #region 检测是否遗留有大量临时文件
            // Empties %TEMP%\AudioClips, where the clip page writes its intermediate cut files, or
            // creates it when missing. Any exception, such as a file still in use, is swallowed:
            // cleanup stops at that entry and loading carries on.
            try
            {
                string tempFilePath = Path.Combine(Path.GetTempPath(), "AudioClips");

                #region 清除临时文件
                if (Directory.Exists(tempFilePath))
                {
                    DirectoryInfo directory = new System.IO.DirectoryInfo(tempFilePath);
                    foreach (FileSystemInfo file in directory.GetFileSystemInfos())
                    {
                        if (file is DirectoryInfo)
                        {
                            DirectoryInfo did = new System.IO.DirectoryInfo(file.FullName);
                            // The true argument deletes the subfolder together with everything
                            // inside it.
                            did.Delete(true);
                        }
                        else
                            File.Delete(file.FullName);
                    }
                }
                else
                {
                    Directory.CreateDirectory(tempFilePath);
                }
                #endregion 清除临时文件
            }
            catch (Exception)
            {
            }
            #endregion
        }

        private void GoBackButtonClicked()
        {
            // Leaving any page other than the settings page resets the three page view models
            // through Cleanup, which for the clip page cancels its token source; GoBack then runs
            // in every case.
            if (_navigationService.CurrentPageKey != "SettingPage")
            {
                SimpleIoc.Default.GetInstance<ViewModels.PageViewModels.AudioClipsPageViewModel>().Cleanup();
                SimpleIoc.Default.GetInstance<ViewModels.PageViewModels.AudioMergePageViewModel>().Cleanup();
                SimpleIoc.Default.GetInstance<ViewModels.PageViewModels.AudioConvertPageViewModel>().Cleanup();
            }
            NavigationService.GoBack();
        }

        private void NavigationButtonClicked(string pageKey)
        {
            // Null or blank keys are ignored; other keys must be one of those configured in
            // ViewModelLocator's navigation factory.
            if (!string.IsNullOrWhiteSpace(pageKey))
            {
                _navigationService.NavigateTo(pageKey);
            }
        }
    }
}
