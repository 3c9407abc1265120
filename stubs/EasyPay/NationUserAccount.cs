// Stand-in for the vendor's sign-in and billing service behind EasyPay's account, compiled into
// EasyPay. It signs nobody in, loads no plans and answers every purchase unpaid, raising the
// status events as its state changes.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EasyPay.Model;
using EasyPay.View;
using HandyControl.Controls;
using HandyControl.Tools.Extension;

namespace EasyPay
{
    public class NationUserAccount
    {
        private readonly string _channel;

        public NationUserAccount(string channel)
        {
            _channel = channel;
        }

        public Platform CurrentPlatform => Platform.win32;

        public LoginStatus CurrentLoginStatus { get; private set; } = LoginStatus.Fail;

        public PrivilegeStatus CurrentLPrivilegeStatus { get; private set; } = PrivilegeStatus.Fail;

        public event Action<LoginStatus> CurrentLoginStatusChanged;

        public event Action<PrivilegeStatus> CurrentPrivilegeStatusChanged;

        public event Action<int, string, int, string, string, bool> VipPurchased;

        public List<PrivilegeItem> Privileges { get; private set; }

        public User User { get; private set; }

        /// <summary>
        /// Asks for the plans with these ids, or for all plans; none are ever loaded.
        /// </summary>
        public Task GetAllPrivilegeItem(string[] ids = null)
        {
            SetPrivilegeStatus(PrivilegeStatus.Refreshing);
            SetPrivilegeStatus(PrivilegeStatus.Fail);
            return Task.CompletedTask;
        }

        public Task UserLoginAsync()
        {
            SetLoginStatus(LoginStatus.Loading);
            SetLoginStatus(LoginStatus.Fail);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Signs in with the stored account; there is none.
        /// </summary>
        public Task DefaultUserLoginAsync(bool showLogin = true) => UserLoginAsync();

        public Task<PurchaseResult> Purchase(PrivilegeItem item)
        {
            VipPurchased?.Invoke(0, item?.Unit, item?.VIPType ?? 0, _channel, "", false);
            return Task.FromResult(new PurchaseResult { IsSuccess = false });
        }

        /// <summary>
        /// Opens the login dialog, or the user's details when someone is signed in.
        /// </summary>
        public void ShowLoginView()
        {
            if (CurrentLoginStatus == LoginStatus.Suc)
            {
                Dialog.Show<UserInfo>("Main");
            }
            else
            {
                Dialog.Show<UserLogin>("Main").GetResultAsync<bool>();
            }
        }

        public void ShowPurchaseView()
        {
            Dialog.Show<BuyVIP>("Main").GetResultAsync<object>();
        }

        private void SetLoginStatus(LoginStatus status)
        {
            CurrentLoginStatus = status;
            CurrentLoginStatusChanged?.Invoke(status);
        }

        private void SetPrivilegeStatus(PrivilegeStatus status)
        {
            CurrentLPrivilegeStatus = status;
            CurrentPrivilegeStatusChanged?.Invoke(status);
        }
    }
}
