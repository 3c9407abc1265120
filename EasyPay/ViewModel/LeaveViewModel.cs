/*
 * Both commands go through Answer, which stores the choice in Result and only then calls
 * CloseAction. PermanentMember and DiscountPrice are bindable texts that raise change
 * notifications through Set.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;

namespace EasyPay.ViewModel
{
    /// <summary>
    /// Asks a user who closes the store whether to leave: true to leave, false to stay and buy.
    /// </summary>
    public class LeaveViewModel : ViewModelBase, IDialogResultable<bool>
    {
        private string permanentMember;
        public string PermanentMember
        {
            get { return permanentMember; }
            set { Set(ref permanentMember, value); }
        }

        private string discountPrice;
        public string DiscountPrice
        {
            get { return discountPrice; }
            set { Set(ref discountPrice, value); }
        }

        /// <summary>
        /// False until a command runs, so a prompt closed any other way reads as staying.
        /// </summary>
        public bool Result { get; set; }

        public Action CloseAction { get; set; }

        public RelayCommand LeaveCommand { get; }

        public RelayCommand StayCommand { get; }

        public LeaveViewModel()
        {
            LeaveCommand = new RelayCommand(() => Answer(true));
            StayCommand = new RelayCommand(() => Answer(false));
        }

        private void Answer(bool leave)
        {
            // Written before closing so that whoever handles the close sees the choice; with no
            // CloseAction the choice is kept but nothing closes.
            Result = leave;
            CloseAction?.Invoke();
        }
    }
}
