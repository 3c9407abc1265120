/*
 * Holds the plan for the payment dialog to bind to; the dialog closes only through CloseCommand
 * and Result stays null.
 */
using System;
using EasyPay.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;

namespace EasyPay.ViewModel
{
    /// <summary>
    /// The dialog that shows the plan being paid for.
    /// </summary>
    public class QRCodeViewModel : ViewModelBase, IDialogResultable<object>
    {
        private PrivilegeItem privilege;
        public PrivilegeItem Privilege
        {
            get { return privilege; }
            // Set raises PropertyChanged only when a different item is assigned.
            set { Set(ref privilege, value); }
        }

        public object Result { get; set; }

        public Action CloseAction { get; set; }

        public RelayCommand CloseCommand { get; }

        public QRCodeViewModel()
        {
            CloseCommand = new RelayCommand(() => CloseAction?.Invoke());
        }
    }
}
