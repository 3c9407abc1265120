/*
 * Drives the VIP purchase dialog by mirroring the shared default account. On construction it
 * copies the platform, login status and privilege status, then subscribes to the account's change
 * events so later updates arrive; Cleanup removes those subscriptions. When privileges load,
 * GeneratePrivilege turns them into PurchaseItems and marks and selects the first one. Purchasing
 * logs in if needed, matches the selection back to a privilege, and pays through the account on
 * win32 or through a QR code dialog elsewhere. Closing may first offer a retention dialog, and
 * analytics events mark each step.
 */
using EasyPay.Model;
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
    public class BuyVIPViewModel : ViewModelBase, IDialogResultable<object>
    {
        /// <summary>
        /// 是否刚刚开启就购买
        /// </summary>
        private bool isRightNowBuy;
        /// <summary>
        /// Set by the code that opens the dialog. When true, OnLoaded selects the first item and
        /// starts a purchase at once with a non-empty argument, which is reported through the
        /// promotion-window analytics events. The setter raises no change notification.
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
        /// GeneratePrivilege sets this to the first item's parsed price plus 10. For example, a
        /// display price of ￥25 gives 35. It stays unchanged when the price does not parse.
        /// </summary>
        public double PriceBeforeDiscount
        {
            get { return priceBeforeDiscount; }
            set { Set(ref priceBeforeDiscount, value); }
        }

        public bool IsShowReadyBuy
        {
            get
            {
                // True once the logged-in user is already VIP. In that case Purchase skips paying
                // and OnClose closes without the retention dialog. The null check on User keeps a
                // successful login with no user data from throwing.
                return UserLoginStatus == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User != null && UserAccountHelper.DefaultAccount.User.IsVIP;
            }
        }

        private Platform currentPlatfrom;
        public Platform CurrentPlatfrom
        {
            get { return currentPlatfrom; }
            set { currentPlatfrom = value; }
        }

        private LoginStatus loginStatus;
        public LoginStatus UserLoginStatus
        {
            get { return loginStatus; }
            // Only the derived flags are notified. Bindings to UserLoginStatus itself receive no
            // update from this setter.
            set
            {
                loginStatus = value;
                this.RaisePropertyChanged(nameof(IsShowCircleProgress));
                this.RaisePropertyChanged(nameof(IsShowReadyBuy));
            }
        }

        public PrivilegeStatus getPrivilegeStatus;
        public PrivilegeStatus GetPrivilegeStatus
        {
            get { return getPrivilegeStatus; }
            // Refreshes the three flags derived from privilege status: the spinner, the reload
            // prompt and the plan list.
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

        public bool IsShowCircleProgress
        {
            get
            {
                // For example, a Loading login with Suc privileges still shows the spinner, and so
                // does a Refreshing privilege status with any login state.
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
        public bool PurchaseDoubleClickPrevent
        {
            get
            {
                return purchaseDoubleClickPrevent;
            }
            // Re-queries PurchaseCommand so the button disables while a purchase runs and enables
            // again when the flag clears.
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
                // A null selection makes CanPurchase false, so re-querying here disables the
                // command until an item is chosen.
                Set(ref selectedPurchaseItem, value);
                Console.WriteLine(value?.Price);
                PurchaseCommand?.RaiseCanExecuteChanged();
            }
        }

        public object Result { get; set; }

        public Action CloseAction { get; set; }

        public BuyVIPViewModel()
        {

            // Status is read before subscribing and before the commands exist. GetPrivilegeMessage
            // may already run GeneratePrivilege and set SelectedPurchaseItem, whose setter
            // tolerates the still-null PurchaseCommand through its null check.
            this.CurrentPlatfrom = UserAccountHelper.DefaultAccount.CurrentPlatform;
            GetLoginMessage();
            GetPrivilegeMessage();
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged += DefaultAccount_CurrentLoginStatusChanged;
            UserAccountHelper.DefaultAccount.CurrentPrivilegeStatusChanged += DefaultAccount_CurrentPrivilegeStatusChanged;

            PurchaseCommand = new RelayCommand<string>(Purchase, CanPurchase);
            LoadCommand = new RelayCommand(OnLoaded);
            CloseCommand = new RelayCommand(OnClose);
        }

        private async void OnLoaded()
        {
            GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面");
            // On win32 with a discount, it requests this platform's plan ids. Otherwise, if
            // privileges failed to load earlier, it retries fetching all of them. GetItemPriceById
            // is not awaited, so the check below sees whatever items exist at that moment.
            if (IsShowDiscountNative)
            {
                GetItemPriceById();
            }
            else if (this.GetPrivilegeStatus == PrivilegeStatus.Fail)
            {
                await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem();//权益加载不出来，主动请求接口
            }
            // CanPurchase needs a selected item, and GeneratePrivilege sets one whenever the list
            // is not empty.
            if (IsRightNowBuy && CanPurchase(null))
            {
                SelectedPurchaseItem = PurchaseItems[0];
                if (SelectedPurchaseItem != null) { PurchaseCommand.Execute("chuxiao"); }
            }
        }

        /// <summary>
        /// Same platform-to-id mapping as GetItemPriceById, except for the third id in each
        /// platform's set.
        /// </summary>
        private async void GetItemPriceById24Between72()
        {
            string[] ids = { };
            switch (UserAccountHelper.CurrentPlatform)
            {
                case GoogleAnalysis.Shared.DataServicesPlatform.Huawei:
                    ids = new string[] { "0201", "0202", "0204" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Tencent:
                    ids = new string[] { "0205", "0206", "0208" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Lenovo:
                    ids = new string[] { "0209", "0210", "0212" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Put:
                    ids = new string[] { "0213", "0214", "0216" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Qihu360:
                    ids = new string[] { "0217", "0218", "0220" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Kingsoft:
                    ids = new string[] { "0221", "0222", "0224" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Onlinedown:
                    ids = new string[] { "0225", "0226", "0228" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Official:
                    ids = new string[] { "0229", "0230", "0232" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.CNET:
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.DuoTe:
                    break;
                default:
                    break;
            }

            if (ids.Length > 0)
            {
                await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(ids);
            }
        }

        /// <summary>
        /// Maps the current distribution platform to three plan ids. Platforms with an empty case
        /// or no case leave ids empty, so no request is sent for them.
        /// </summary>
        private async void GetItemPriceById()
        {
            string[] ids = { };
            switch (UserAccountHelper.CurrentPlatform)
            {
                case GoogleAnalysis.Shared.DataServicesPlatform.Huawei:
                    ids = new string[] { "0201", "0202", "0203" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Tencent:
                    ids = new string[] { "0205", "0206", "0207" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Lenovo:
                    ids = new string[] { "0209", "0210", "0211" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Put:
                    ids = new string[] { "0213", "0214", "0215" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Qihu360:
                    ids = new string[] { "0217", "0218", "0219" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Kingsoft:
                    ids = new string[] { "0221", "0222", "0223" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Onlinedown:
                    ids = new string[] { "0225", "0226", "0227" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.Official:
                    ids = new string[] { "0229", "0230", "0231" };
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.CNET:
                    break;
                case GoogleAnalysis.Shared.DataServicesPlatform.DuoTe:
                    break;
                default:
                    break;
            }

            if (ids.Length > 0)
            {
                await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(ids);
            }
        }

        /// <summary>
        /// Leaves the shared account's status events when the dialog goes away.
        /// </summary>
        public override void Cleanup()
        {
            // Without removing these handlers, the shared account would keep this instance alive
            // and keep updating it after the dialog closes.
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged -= DefaultAccount_CurrentLoginStatusChanged;
            UserAccountHelper.DefaultAccount.CurrentPrivilegeStatusChanged -= DefaultAccount_CurrentPrivilegeStatusChanged;
            base.Cleanup();
        }

        private void DefaultAccount_CurrentPrivilegeStatusChanged(PrivilegeStatus obj)
        {
            GetPrivilegeMessage();
        }

        private void DefaultAccount_CurrentLoginStatusChanged(LoginStatus obj)
        {
            GetLoginMessage();
        }

        public void GetLoginMessage()
        {
            // Invoke runs the assignment on the UI thread and waits for it. The status and its
            // bound flags therefore change on that thread, even when the account raises the event
            // from another thread.
            Application.Current.Dispatcher.Invoke(() =>
            {

                UserLoginStatus = UserAccountHelper.DefaultAccount.CurrentLoginStatus;
            });
        }

        public void GetPrivilegeMessage()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only Suc rebuilds the item list; Refreshing and Fail keep the current items and
                // leave what is shown to the flags.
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

        public bool IsShowDiscount
        {
            get
            {
                // True on win32, or on other platforms when the first privilege is priced in CNY.
                // Count() > 0 guards the [0] index against an empty list.
                return CurrentPlatfrom == Platform.win32 || (UserAccountHelper.DefaultAccount.Privileges != null && UserAccountHelper.DefaultAccount.Privileges.Count() > 0 && UserAccountHelper.DefaultAccount.Privileges[0].Unit == "CNY");
            }
        }

        public bool IsShowDiscountNative
        {
            get
            {
                // Native and Microsoft split the discount by platform; only Native drives the +10
                // display price in GeneratePrivilege and the plan-id request in OnLoaded.
                return IsShowDiscount && CurrentPlatfrom == Platform.win32;
            }
        }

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
            // With no privileges, the items, selection and discount flags stay as they were.
            if (UserAccountHelper.DefaultAccount.Privileges == null)
            {
                return;
            }
            // The discount flags depend on the privilege list, which has no change notification of
            // its own, so they are raised here.
            this.RaisePropertyChanged(nameof(IsShowDiscount));
            this.RaisePropertyChanged(nameof(IsShowDiscountNative));
            this.RaisePropertyChanged(nameof(IsShowDiscountMicrosoft));
            // Clearing first means repeated Suc events rebuild the list instead of adding
            // duplicates.
            PurchaseItems.Clear();

            foreach (var item in UserAccountHelper.DefaultAccount.Privileges)
            {
                // On win32, the raw title and price are kept. Other platforms prefix ￥ to the
                // price and replace the title with a localized resource for VIP types 1, 3, 7, 12
                // and 13; other types keep the title. A missing resource key makes GetI18NString
                // return null, and that null becomes the name.
                if (CurrentPlatfrom == Platform.win32)
                {
                    PurchaseItems.Add(new PurchaseItem { Price = item.Price, Name = item.Title, StoreID = item.Key, VIPType = item.VIPType });
                }
                else
                {
                    var v = item.Title;
                    if (item.VIPType.HasValue)
                    {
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

                    PurchaseItems.Add(new PurchaseItem { Price = "￥" + item.Price, Name = v, StoreID = item.Key, VIPType = item.VIPType });
                }
            }

            // The first item becomes the recommended one. With the native discount, its display
            // price is raised by 10 to show the pre-discount price: a display price of ￥25 becomes
            // ￥35 and PriceBeforeDiscount becomes 35. A price that does not parse shows ￥35.
            PurchaseItem purchaseItem = PurchaseItems.FirstOrDefault();
            if (purchaseItem != null)
            {
                purchaseItem.IsRecommand = true;
                if (IsShowDiscountNative)
                {
                    if (double.TryParse(purchaseItem.DisplayPrice.Replace("￥", ""), out double price))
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


            // Selects the recommended item, or null when the list is empty, which also refreshes
            // CanPurchase.
            SelectedPurchaseItem = PurchaseItems.FirstOrDefault(v => v.IsRecommand);
        }

        /// <summary>
        /// An empty arg means the main buy button. A non-empty one, as passed by OnLoaded and
        /// OnClose, marks the promotion path for analytics and for SendBuyInfo.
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
            // Blocks the command through CanPurchase while login, plan lookup and payment run.
            PurchaseDoubleClickPrevent = true;
            // Only a failed login triggers a login attempt. On win32 the login dialog is shown and
            // awaited; other platforms call the account's own login. The check below reads
            // UserLoginStatus as the change events have left it, and nothing is bought unless it
            // is Suc.
            if (UserLoginStatus == LoginStatus.Fail)
            {
                if (CurrentPlatfrom == Platform.win32)
                {
                    await Dialog.Show<UserLogin>("BuyVIP").Initialize<UserLoginViewModel>(v => { }).GetResultAsync<bool>();
                }
                else
                {
                    await UserAccountHelper.DefaultAccount.UserLoginAsync();
                }
            }
            if (UserLoginStatus == LoginStatus.Suc && !IsShowReadyBuy)
            {
                // Maps the selection back to a privilege by price with ￥ stripped and by store
                // key. For example, ￥25 matches a privilege priced "25" with the same key; when
                // nothing matches, the result is null.
                PrivilegeItem purchase = UserAccountHelper.DefaultAccount.Privileges.FirstOrDefault(v => v.Price == SelectedPurchaseItem.Price.TrimStart(new char[] { '￥' }) && v.Key == SelectedPurchaseItem.StoreID);
                await DoPurchase(purchase, arg);
            }
            // Cleared on every path that does not throw, so the button enables again whether or
            // not anything was bought.
            PurchaseDoubleClickPrevent = false;
        }

        private async System.Threading.Tasks.Task DoPurchase(PrivilegeItem privilegeItem, string arg)
        {
            // On win32, payment goes through the account and the user is logged in again after a
            // success. Other platforms show the QR dialog, wait for it to close, then reload the
            // user.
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

                // The QR dialog's result is ignored, so success is judged only by IsVIP after the
                // reload; a reload that brings back no user counts as a failed purchase.
                if (UserAccountHelper.DefaultAccount.User?.IsVIP == true)
                {
                    SendBuyInfo(privilegeItem, arg);
                }
                else
                {
                    GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面-购买失败");
                }
            }
        }

        public bool CanPurchase(string arg)
        {
            // arg is ignored; only the selection and the in-progress flag matter.
            return SelectedPurchaseItem != null && !PurchaseDoubleClickPrevent;
        }

        protected string GetI18NString(string i18NKey)
        {
            // Looks the key up in application resources; a blank or unknown key gives null.
            if (!string.IsNullOrWhiteSpace(i18NKey))
            {
                if (Application.Current.Resources.Contains(i18NKey))
                {
                    return Application.Current.Resources[i18NKey].ToString();
                }
            }

            return null;
        }

        public async void OnClose()
        {
            GoogleAnalysis.Shared.AnalysisServices.SendDataBuriedPoint("音频剪辑-VIP页面-关闭");
            // Closes at once when the user is already VIP or privileges have not loaded.
            // Otherwise, when UserAccountHelper.IsDisplayAdvertisement is false, it first shows
            // the retention dialog with the first item's price and display price. A true result
            // from that dialog closes; false starts a promotion purchase of the first item if the
            // command can run.
            if (IsShowReadyBuy || GetPrivilegeStatus != PrivilegeStatus.Suc)
            {
                CloseAction?.Invoke();
            }
            else
            {
                if (!UserAccountHelper.IsDisplayAdvertisement)
                {
                    var leaveWindow = new EasyPay.View.LeaveWindow();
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
        private void SendBuyInfo(PrivilegeItem item, string arg)
        {
            // Sends a per-plan event for VIP types 1, 3, 12 and 13, then one overall success event
            // chosen by arg. Type 7 and other types send only the overall event, and a privilege
            // without a VIPType sends nothing.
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
