/*
 * Login awaits the account's login, turns its final status into the boolean Result and closes the
 * dialog; CloseCommand closes without touching Result, which then stays false.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;

namespace EasyPay.ViewModel
{
    /// <summary>
    /// The login dialog: its answer is whether the user is now signed in.
    /// </summary>
    public class UserLoginViewModel : ViewModelBase, IDialogResultable<bool>
    {
        public bool Result { get; set; }

        public Action CloseAction { get; set; }

        public RelayCommand LoginCommand { get; }

        public RelayCommand CloseCommand { get; }

        public UserLoginViewModel()
        {
            LoginCommand = new RelayCommand(Login);
            CloseCommand = new RelayCommand(() => CloseAction?.Invoke());
        }

        /// <summary>
        /// An exception from UserLoginAsync is not caught here, so CloseAction is then skipped.
        /// </summary>
        private async void Login()
        {
            await UserAccountHelper.DefaultAccount.UserLoginAsync();
            // Only LoginStatus.Suc counts as signed in; Loading or Fail both give false.
            Result = UserAccountHelper.DefaultAccount.CurrentLoginStatus == LoginStatus.Suc;
            CloseAction?.Invoke();
        }
    }
}
