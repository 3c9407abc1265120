using GalaSoft.MvvmLight;

namespace EasyPay.ViewModel
{
    /// <summary>
    /// The signed-in user's VIP state.
    /// </summary>
    public class UserInfoViewModel : ViewModelBase
    {
        public string UserName => UserAccountHelper.DefaultAccount.User?.Name;

        public bool IsVIP => UserAccountHelper.DefaultAccount.User?.IsVIP ?? false;
    }
}
