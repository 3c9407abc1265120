using EasyPay.Model;
using EasyPay.Utils;
using EasyPay.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace EasyPay.ViewModel
{
    /// <summary>
    /// View model for the store dialog. Plans, login state and the purchase flow read
    /// UserAccountHelper.DefaultAccount; the dialog host sets CloseAction.
    /// </summary>
    public class BuyVIPViewModel : ViewModelBase, IDialogResultable<object>
    {
        /// <summary>
        /// 是否刚刚开启就购买
        /// </summary>
        private bool isRightNowBuy;
        /// <summary>
        /// When true, OnLoaded buys the first plan as a promotion. No change is raised, so it must
        /// be set before the page loads.
        /// </summary>
        public bool IsRightNowBuy
        {
            get { return isRightNowBuy; }
            set { isRightNowBuy = value; }
        }

        /// <summary>
        /// 倒计时显示
        /// </summary>
        private TimeSpan countDownTimeSpan;
        public TimeSpan CountDownTimeSpan
        {
            get { return countDownTimeSpan; }
            set { Set(ref countDownTimeSpan, value); }
        }

        public event Action<TimeSpan> SendTimeSpan;

        private bool isDispalyCountDown;
        public bool IsDispalyCountDown
        {
            get { return isDispalyCountDown; }
            set { Set(ref isDispalyCountDown, value); }
        }

        /// <summary>
        /// Read against the local clock on every get, and never re-notified when the cutoff passes.
        /// </summary>
        public bool IsDisplayDoubleEleven
        {
            get
            {
                return DateTime.Now < DateTime.Parse("2021/12/01 00:00:00");
            }
        }


        /// <summary>
        /// 折扣前价格，折扣价 = 价格 - 10
        /// </summary>
        private double priceBeforeDiscount;
        /// <summary>
        /// Written only by GeneratePrivilege as the first plan's price plus 10; for example, 25
        /// becomes 35.
        /// </summary>
        public double PriceBeforeDiscount
        {
            get { return priceBeforeDiscount; }
            set { Set(ref priceBeforeDiscount, value); }
        }

        /// <summary>
        /// True for a logged-in VIP, which makes Purchase skip buying and OnClose close directly.
        /// </summary>
        public bool IsShowReadyBuy
        {
            get
            {
                return UserLoginStatus == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User != null && UserAccountHelper.DefaultAccount.User.IsVIP;
            }
        }

        /// <summary>
        /// Read once in the constructor; a later platform change is not seen.
        /// </summary>
        private Platform currentPlatfrom;
        public Platform CurrentPlatfrom
        {
            get { return currentPlatfrom; }
            set { currentPlatfrom = value; }
        }

        private LoginStatus loginStatus;
        /// <summary>
        /// The setter notifies the derived flags only, keeping spinner and VIP bindings current.
        /// </summary>
        public LoginStatus UserLoginStatus
        {
            get { return loginStatus; }
            set
            {
                loginStatus = value;
                this.RaisePropertyChanged(nameof(IsShowCircleProgress));
                this.RaisePropertyChanged(nameof(IsShowReadyBuy));
            }
        }

        public PrivilegeStatus getPrivilegeStatus;
        /// <summary>
        /// These three notifications keep the spinner, the reload prompt and the plan panel
        /// matching privilege status.
        /// </summary>
        public PrivilegeStatus GetPrivilegeStatus
        {
            get { return getPrivilegeStatus; }
            set
            {
                getPrivilegeStatus = value;
                this.RaisePropertyChanged(nameof(IsShowCircleProgress));
                this.RaisePropertyChanged(nameof(IsShowReloading));
                this.RaisePropertyChanged(nameof(IsShowVIPPrivilege));
            }
        }

        public RelayCommand LoadCommand { get; set; }
        public RelayCommand CloseCommand { get; set; }

        /// <summary>
        /// The spinner covers both a privilege refresh and a login in progress.
        /// </summary>
        public bool IsShowCircleProgress
        {
            get
            {
                return GetPrivilegeStatus == PrivilegeStatus.Refreshing || UserLoginStatus == LoginStatus.Loading;
            }
        }

        public bool IsShowReloading
        {
            get
            {
                return GetPrivilegeStatus == PrivilegeStatus.Fail;
            }
        }

        public bool IsShowVIPPrivilege
        {
            get
            {
                return GetPrivilegeStatus == PrivilegeStatus.Suc;
            }
        }

        public bool IsShowSubcribe
        {
            get
            {
                return CurrentPlatfrom == Platform.win32;
            }
        }

        /// <summary>
        /// 购买双击阻止
        /// </summary>
        private bool purchaseDoubleClickPrevent;
        /// <summary>
        /// When true, CanPurchase is false; re-querying the command greys out the buy button
        /// immediately.
        /// </summary>
        public bool PurchaseDoubleClickPrevent
        {
            get
            {
                return purchaseDoubleClickPrevent;
            }
            set
            {
                purchaseDoubleClickPrevent = value;
                PurchaseCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// 购买命令
        /// </summary>
        public RelayCommand<string> PurchaseCommand { get; set; }

        public ObservableCollection<PurchaseItem> PurchaseItems { get; set; } = new ObservableCollection<PurchaseItem>();

        private PurchaseItem selectedPurchaseItem;
        /// <summary>
        /// 当前的购买项目
        /// </summary>
        public PurchaseItem SelectedPurchaseItem
        {
            get
            {
                return selectedPurchaseItem;
            }
            set
            {
                Set(ref selectedPurchaseItem, value);
                Console.WriteLine(value?.Price);
                // Uses ?. because GeneratePrivilege may set the selection during construction,
                // before PurchaseCommand is assigned.
                PurchaseCommand?.RaiseCanExecuteChanged();
            }
        }

        public object Result { get; set; }

        public Action CloseAction { get; set; }

        public BuyVIPViewModel()
        {

            // The statuses are read before subscribing, so the current state shows without waiting
            // for an event. PurchaseCommand is built last, which is why the setters check it for
            // null.
            this.CurrentPlatfrom = UserAccountHelper.DefaultAccount.CurrentPlatform;
            GetLoginMessage();
            GetPrivilegeMessage();
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged += DefaultAccount_CurrentLoginStatusChanged;
            UserAccountHelper.DefaultAccount.CurrentPrivilegeStatusChanged += DefaultAccount_CurrentPrivilegeStatusChanged;

            PurchaseCommand = new RelayCommand<string>(Purchase, CanPurchase);
            LoadCommand = new RelayCommand(OnLoaded);
            CloseCommand = new RelayCommand(OnClose);
        }

        /// <summary>
        /// Runs on page load. Win32 requests the channel's plan ids; other platforms re-request all
        /// plans only if the last load failed.
        /// </summary>
        private async void OnLoaded()
        {
            GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面");
            if (IsShowDiscountNative)
            {
                GetItemPriceById();
            }
            else if (this.GetPrivilegeStatus == PrivilegeStatus.Fail)
            {
                await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem();//权益加载不出来，主动请求接口
            }
            // Requires a selected plan and no purchase in progress. The non-empty "chuxiao"
            // argument sends the promotion-window analytics events.
            if (IsRightNowBuy && CanPurchase(null))
            {
                SelectedPurchaseItem = PurchaseItems[0];
                if (SelectedPurchaseItem != null) { PurchaseCommand.Execute("chuxiao"); }
            }
        }

        /// <summary>
        /// The same channel table as GetItemPriceById except for each channel's third id.
        /// </summary>
        private async void GetItemPriceById24Between72()
        {
            switch (UserAccountHelper.CurrentPlatform)
            {
                case GoogleAnalysis.Shared.DataServicesPlatform.Huawei:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0201", "0202", "0204" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Tencent:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0205", "0206", "0208" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Lenovo:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0209", "0210", "0212" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Put:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0213", "0214", "0216" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Qihu360:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0217", "0218", "0220" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Kingsoft:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0221", "0222", "0224" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Onlinedown:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0225", "0226", "0228" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Official:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0229", "0230", "0232" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.CNET:
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.DuoTe:
                    break;
                default:
                    break;
            }
        }

        private async void GetItemPriceById()
        {
            // Each channel requests its own three plan ids. Unlisted channels make no request, and
            // the awaited result is not read; the list is rebuilt in GeneratePrivilege when status
            // turns Suc.
            switch (UserAccountHelper.CurrentPlatform)
            {
                case GoogleAnalysis.Shared.DataServicesPlatform.Huawei:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0201", "0202", "0203" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Tencent:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0205", "0206", "0207" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Lenovo:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0209", "0210", "0211" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Put:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0213", "0214", "0215" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Qihu360:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0217", "0218", "0219" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Kingsoft:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0221", "0222", "0223" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Onlinedown:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0225", "0226", "0227" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Official:
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(new string[] { "0229", "0230", "0231" });
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.CNET:
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.DuoTe:
                    break;
                default:
                    break;
            }
        }

        private void DefaultAccount_CurrentPrivilegeStatusChanged(PrivilegeStatus obj)
        {
            GetPrivilegeMessage();
        }

        private void DefaultAccount_CurrentLoginStatusChanged(LoginStatus obj)
        {
            GetLoginMessage();
        }

        /// <summary>
        /// Invoke blocks until the lambda runs on the UI thread, so status events from background
        /// work update bound properties on that thread.
        /// </summary>
        public void GetLoginMessage()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {

                UserLoginStatus = UserAccountHelper.DefaultAccount.CurrentLoginStatus;
            });
        }

        public void GetPrivilegeMessage()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only Suc rebuilds the plans; Refreshing and Fail keep whatever list is already
                // shown.
                GetPrivilegeStatus = UserAccountHelper.DefaultAccount.CurrentLPrivilegeStatus;
                switch (this.GetPrivilegeStatus)
                {
                    case PrivilegeStatus.Refreshing:
                        break;
                    case PrivilegeStatus.Suc:
                        GeneratePrivilege();
                        break;
                    case PrivilegeStatus.Fail:
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Always true on win32. On other platforms it needs a non-empty list whose first plan has
        /// Unit "CNY".
        /// </summary>
        public bool IsShowDiscount
        {
            get
            {
                return CurrentPlatfrom == Platform.win32 || (UserAccountHelper.DefaultAccount.Privileges != null && UserAccountHelper.DefaultAccount.Privileges.Count() > 0 && UserAccountHelper.DefaultAccount.Privileges[0].Unit == "CNY");
            }
        }

        /// <summary>
        /// Equivalent to "platform is win32", because IsShowDiscount is always true there.
        /// </summary>
        public bool IsShowDiscountNative
        {
            get
            {
                return IsShowDiscount && CurrentPlatfrom == Platform.win32;
            }
        }

        /// <summary>
        /// True on uwp when the first plan is priced in CNY.
        /// </summary>
        public bool IsShowDiscountMicrosoft
        {
            get
            {
                return IsShowDiscount && CurrentPlatfrom == Platform.uwp;
            }
        }


        /// <summary>
        /// 生成扩展
        /// </summary>
        public void GeneratePrivilege()
        {
            // A null plan list returns early, leaving the items and selection as they were.
            if (UserAccountHelper.DefaultAccount.Privileges == null)
            {
                return;
            }
            // Privileges raises no notification to this class, so the flags that depend on it are
            // re-raised here.
            this.RaisePropertyChanged(nameof(IsShowDiscount));
            this.RaisePropertyChanged(nameof(IsShowDiscountNative));
            this.RaisePropertyChanged(nameof(IsShowDiscountMicrosoft));
            // Clearing first keeps repeated Suc events from adding the same plans twice.
            PurchaseItems.Clear();

            foreach (var item in UserAccountHelper.DefaultAccount.Privileges)
            {
                // Win32 uses the server title and a bare price. Other platforms add ￥ and pick a
                // localized name by VIPType.
                if (CurrentPlatfrom == Platform.win32)
                {
                    PurchaseItems.Add(new PurchaseItem { Price = item.Price, Name = item.Title, StoreID = item.Key,VIPType = item.VIPType });
                }
                else
                {
                    var v = item.Title;
                    if (item.VIPType.HasValue)
                    {
                        // VIPType 1, 3, 7, 12 and 13 select the Month, Quarter, Week, Year and
                        // Fever resources; other values keep the title. A missing resource leaves
                        // the name null.
                        switch (item.VIPType.Value)
                        {
                            case 1:
                                v = this.GetI18NString("VIP_Month");
                                break;
                            case 3:
                                v = GetI18NString("VIP_Quarter");
                                break;
                            case 7:
                                v = GetI18NString("VIP_Week");
                                break;
                            case 12:
                                v = GetI18NString("VIP_Year");
                                break;
                            case 13:
                                v = GetI18NString("VIP_Fever");
                                break;
                            default:
                                break;
                        }
                    }

                    // Purchase strips this ￥ again so the price matches the original
                    // PrivilegeItem.
                    PurchaseItems.Add(new PurchaseItem { Price ="￥"+ item.Price, Name = v, StoreID = item.Key, VIPType = item.VIPType });
                }
            }

            // The first plan is always recommended and selected. The leave window and the
            // promotional purchase also take index 0.
            PurchaseItem purchaseItem= PurchaseItems.FirstOrDefault();
            if (purchaseItem != null)
            {
                purchaseItem.IsRecommand = true;
                if (IsShowDiscountNative)
                {
                    // Raises the first plan's shown price: "￥25" becomes "￥35", and
                    // PriceBeforeDiscount becomes 35. An unparseable price shows "￥35" and leaves
                    // PriceBeforeDiscount unchanged.
                    if (double.TryParse(purchaseItem.DisplayPrice.Replace("￥",""),out double price))
                    {
                        purchaseItem.DisplayPrice = $"￥{price + 10}";
                        this.PriceBeforeDiscount = price + 10;
                    }
                    else
                    {
                        purchaseItem.DisplayPrice = $"￥35";
                    }
                }
            }


            SelectedPurchaseItem = PurchaseItems.FirstOrDefault(v => v.IsRecommand);
        }

        /// <summary>
        /// An empty argument comes from the page's buy button; any other value comes from the
        /// promotion window. Only the analytics events differ.
        /// </summary>
        public async void Purchase(string arg)
        {
            if (string.IsNullOrEmpty(arg))
            {
                GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面-立即购买");
            }
            else
            {
                GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-促销窗-立即购买");
            }
            // Disables the buy command while login and plan lookup are underway.
            PurchaseDoubleClickPrevent = true;
            if (UserLoginStatus == LoginStatus.Fail)
            {
                // A user who is not logged in gets the login dialog on win32 and the account's own
                // login elsewhere. The status is checked again next, so a login that does not
                // succeed buys nothing.
                if (CurrentPlatfrom == Platform.win32)
                {
                    await Dialog.Show<UserLogin>("BuyVIP").Initialize<UserLoginViewModel>(v => { }).GetResultAsync<bool>();
                }
                else
                {
                    await UserAccountHelper.DefaultAccount.UserLoginAsync();
                }
            }
            // Existing VIPs are not offered another purchase.
            if (UserLoginStatus == LoginStatus.Suc && !IsShowReadyBuy)
            {
                // Finds the plan by trimmed price and store key; the result is null when no plan
                // matches.
                PrivilegeItem purchase = UserAccountHelper.DefaultAccount.Privileges.FirstOrDefault(v => v.Price == SelectedPurchaseItem.Price.TrimStart(new char[] { '￥' }) && v.Key == SelectedPurchaseItem.StoreID);
                DoPurchase(purchase, arg);
            }
            PurchaseDoubleClickPrevent = false;
        }

        /// <summary>
        /// Win32 pays directly and logs in again to refresh VIP state. Elsewhere the QR dialog is
        /// shown and awaited until it closes, then the user is reloaded.
        /// </summary>
        private async void DoPurchase(PrivilegeItem privilegeItem, string arg)
        {
            if (UserAccountHelper.DefaultAccount.CurrentPlatform == Platform.win32)
            {
                //先登陆再购买
                var reuslt = await UserAccountHelper.DefaultAccount.Purchase(privilegeItem);
                if (reuslt.IsSuccess)
                {
                    SendBuyInfo(privilegeItem, arg);

                    //购买成功重新登陆一下
                    await UserAccountHelper.DefaultAccount.UserLoginAsync();
                }
                else
                {
                    GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面-购买失败");
                }
            }
            else
            {

                await Dialog.Show<QRCode>("BuyVIP").Initialize<QRCodeViewModel>(v =>
                {
                    v.Privilege = privilegeItem;
                }).GetResultAsync<object>();

                await UserAccountHelper.DefaultAccount.DefaultUserLoginAsync(false);

                // The QR dialog's result is discarded, so whether the purchase worked depends only
                // on IsVIP after the reload.
                if (UserAccountHelper.DefaultAccount.User.IsVIP)
                {
                    SendBuyInfo(privilegeItem, arg);
                }
                else
                {
                    GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面-购买失败");
                }
            }
        }

        /// <summary>
        /// The argument is unused; RelayCommand&lt;string&gt; requires the parameter.
        /// </summary>
        public bool CanPurchase(string arg)
        {
            return SelectedPurchaseItem != null && !PurchaseDoubleClickPrevent;
        }

        /// <summary>
        /// Gives null for a blank key or one not in application resources.
        /// </summary>
        protected string GetI18NString(string i18NKey)
        {
            if (!string.IsNullOrWhiteSpace(i18NKey))
            {
                if (Application.Current.Resources.Contains(i18NKey))
                {
                    return Application.Current.Resources[i18NKey].ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// VIP users, and pages whose plans have not loaded, close immediately. Otherwise, unless
        /// IsDisplayAdvertisement is set, the leave window decides: true closes, and false buys the
        /// first plan as a promotion.
        /// </summary>
        public async void OnClose()
        {
            GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面-关闭");
            if (IsShowReadyBuy || GetPrivilegeStatus != PrivilegeStatus.Suc)
            {
                CloseAction?.Invoke();
            }
            else
            {
                if (!UserAccountHelper.IsDisplayAdvertisement)
                {
                    var leaveWindow = new EasyPay.View.LeaveWindow();
                    // Without plans, the leave window keeps its defaults. Otherwise it receives
                    // the first plan's Price and DisplayPrice.
                    if (PurchaseItems.Count > 0)
                    {
                        (leaveWindow.DataContext as LeaveViewModel).PermanentMember = PurchaseItems[0].Price;
                        (leaveWindow.DataContext as LeaveViewModel).DiscountPrice = PurchaseItems[0].DisplayPrice;
                    }

                    if (await Dialog.Show(leaveWindow, "BuyVIP").GetResultAsync<bool>())
                    {
                        CloseAction?.Invoke();
                    }
                    else
                    {
                        // CanPurchase keeps this from overlapping a purchase already in progress.
                        if (CanPurchase(null))
                        {
                            SelectedPurchaseItem = PurchaseItems[0];
                            PurchaseCommand.Execute("chuxiao");
                        }
                    }
                }
                else
                {
                    CloseAction?.Invoke();
                }
            }
        }
        /// <summary>
        /// Nothing is sent if VIPType is null. Types 1, 3, 12 and 13 send a plan-specific event
        /// (type 7 sends none). Then the argument picks the promotion or page success event.
        /// </summary>
        private void SendBuyInfo(PrivilegeItem item, string arg)
        {
            if (item.VIPType.HasValue)
            {
                switch (item.VIPType.Value)
                {
                    case 1:
                        GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面-月购买成功");
                        break;
                    case 3:
                        GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面-季度购买成功");
                        break;
                    case 12:
                        GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面-年度购买成功");
                        break;
                    case 13:
                        GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面-永久购买成功");
                        break;
                    default:
                        break;
                }

                if (!string.IsNullOrEmpty(arg))
                {
                    GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-促销窗-购买成功");
                }
                else
                {
                    GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面-购买成功");
                }
            }
        }
    }
}
