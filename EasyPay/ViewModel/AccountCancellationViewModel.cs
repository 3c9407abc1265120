/*
 * Backs the account cancellation dialog. The cancel button enables only when the user types the
 * localized phrase stored under AccountCancellationContent14. Confirming posts the default
 * account's access token to the cancellation endpoint, and a successful answer logs that shared
 * account out. A second confirmation panel is shown and hidden through ConfirmVisibility. The
 * dialog closes through CloseAction, which whatever shows the dialog sets through
 * IDialogResultable.
 */
using EasyPay.JsonModel;
using EasyPay.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Windows;

namespace EasyPay.ViewModel
{
    public class AccountCancellationViewModel : ViewModelBase, IDialogResultable<object>
    {
        /// <summary>
        /// One client with a 30000 ms (30-second) timeout serves every request from this view
        /// model. Post is synchronous, so the calling thread waits until the server answers or the
        /// timeout ends.
        /// </summary>
        protected RestClient restClient = new RestClient { Timeout = 30000 };

        private string inputContent;
        public string InputContent
        {
            get { return inputContent; }
            set
            {
                Set(ref inputContent, value);
                // Re-checking on every set keeps the button in step with the text. Only an exact,
                // case-sensitive match enables it, so a phrase with an extra space or different
                // case leaves it disabled.
                if (value == LanguageHelper.GetValue("AccountCancellationContent14"))
                {
                    BtnDoCancellationIsEnabled = true;
                }
                else
                {
                    BtnDoCancellationIsEnabled = false;
                }
            }
        }
        private bool btnDoCancellationIsEnabled;
        public bool BtnDoCancellationIsEnabled
        {
            get
            {
                return btnDoCancellationIsEnabled;
            }
            set { Set(ref btnDoCancellationIsEnabled, value); }
        }
        private Visibility confirmVisibility = Visibility.Collapsed;
        public Visibility ConfirmVisibility
        {
            get
            {
                return confirmVisibility;
            }
            set { Set(ref confirmVisibility, value); }
        }

        public object Result { get; set; }
        public Action CloseAction { get; set; }
        public RelayCommand CancellationCommand { get; set; }
        public RelayCommand DisplayAccountCancellationCommand { get; set; }
        public RelayCommand CloseConfirmCommand { get; set; }
        public RelayCommand CloseCommand { get; set; }

        public AccountCancellationViewModel()
        {
            CancellationCommand = new RelayCommand(Cancellation);
            DisplayAccountCancellationCommand = new RelayCommand(DisplayAccountCancellation);
            CloseConfirmCommand = new RelayCommand(CloseConfirm);
            CloseCommand = new RelayCommand(Close);
        }

        private void Cancellation()
        {
            // The phrase is checked again here instead of relying on the button state. The default
            // account must also be a NationUserAccount, because the accessToken is read from that
            // type. If either check fails, the command does nothing and the dialog stays open.
            if (UserAccountHelper.DefaultAccount is NationUserAccount _defaultAccount &&
                InputContent == LanguageHelper.GetValue("AccountCancellationContent14"))
            {
                //开始请求服务器
                try
                {
                    LantanexJsonModel account = new LantanexJsonModel
                    {
                        accessToken = _defaultAccount.accessToken
                    };
                    // 提交
                    string ss = JsonConvert.SerializeObject(account);

                    RestRequest restRequest = new RestRequest("https://pay.vendorapps.example/appPay/api/user/info/theCancellation", Method.POST);
                    restRequest.AddJsonBody(account);
                    // The response body is deserialized as LantanexWrapPrivilegeJsonModel.
                    // IsResultOK on the account decides success, and a rejected result skips the
                    // logout.
                    IRestResponse<LantanexWrapPrivilegeJsonModel> txt = restClient.Post<LantanexWrapPrivilegeJsonModel>(restRequest);

                    if (_defaultAccount.IsResultOK(txt))
                    {
                        //注销成功
                        UserAccountHelper.DefaultAccount.UserLogoutAsync();
                    }
                }
                catch (Exception ex)
                {
                    // The account was not cancelled: the user is told and the dialog stays open.
                    MessageBox.Show(ex.Message);
                    return;
                }

                // Reached after success or a rejected result, so once the request is answered the
                // dialog closes.
                CloseAction?.Invoke();
            }
        }

        private void DisplayAccountCancellation()
        {
            // Shows the second-step confirmation; CloseConfirm hides it again and leaves the typed
            // text and button state as they are.
            ConfirmVisibility = Visibility.Visible;
        }

        private void CloseConfirm()
        {
            ConfirmVisibility = Visibility.Collapsed;
        }

        private void Close()
        {
            // Closes without sending any request, whatever text was typed.
            CloseAction?.Invoke();
        }
    }
}
