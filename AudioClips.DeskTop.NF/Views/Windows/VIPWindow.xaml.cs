/*
 * Purchase window that lists pay items delivered through a static event handler.
 * ProductLoadedEventHandler stores and sorts the products, tags the last one and sets a static
 * loaded flag. Each new window polls that flag on a pool thread once per second. Once the flag is
 * set, it fills the list on the UI thread, or shows an error panel when no products arrived.
 * Closing asks for confirmation, and buying awaits the selected product's purchase request before
 * closing with a true result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;
using Newtonsoft.Json;
using AudioClips.Desktop.Models;

namespace AudioClips.Desktop.Views.Windows
{
    /// <summary>
    /// Interaction logic for VIPWindow.xaml
    /// </summary>
    public partial class VIPWindow : Window
    {
        /// <summary>
        /// Shared by all windows; stays null until the handler runs.
        /// </summary>
        private static List<PayItem> Products = null;

        /// <summary>
        /// Once true it stays true, so windows opened later skip the wait and show the stored list
        /// at once.
        /// </summary>
        public static bool _Loaded = false;
        public static EventHandler<List<PayItem>> ProductLoadedEventHandler = (sender, products) =>
        {
            Products = products;
            if (Products?.Count > 0)
            {
                // After sorting by PayItem's own ordering, the last item gets the popular tag, and
                // it is also the item the window preselects. The flag is set even for a null or
                // empty list, so waiting windows stop polling and show the error panel.
                Products.Sort();
                int index = Products.Count - 1;
                Products[index].TagKey = "VIPWindow_VipPrivilege_Popular_Text";
            }
            _Loaded = true;
        };

        public PayItem CurrentItem { get; set; }

        public VIPWindow()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against the window itself.
            DataContext = this;
            UpdateAsync();
        }

        private async void UpdateAsync()
        {
            await Task.Run(() =>
            {
                while (true)
                {
                    if (_Loaded)
                    {
                        if (Products?.Count > 0)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                VIP_PayItems.ItemsSource = Products;
                                VIP_PayItems.SelectedIndex = Products.Count - 1;
                                Border_Loading.Visibility = Visibility.Hidden;
                            });
                            break;
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Border_Loading.Visibility = Visibility.Hidden;
                                Border_Loading_Error.Visibility = Visibility.Visible;
                            });
                            break;
                        }
                    }
                    else
                    {
                        Thread.Sleep(1000);
                    }
                }
            });
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            LeaveTipBorder.Visibility = Visibility.Visible;
        }

        private void NotLeave_Button_Click(object sender, RoutedEventArgs e)
        {
            LeaveTipBorder.Visibility = Visibility.Hidden;
        }

        private void Leave_Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and returns false to the
            // caller.
            DialogResult = false;
        }

        private async void BuyNow_Button_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentItem != null)
            {
                await CurrentItem.Product.RequestPurchaseAsync();
            }
            // True is returned whether or not an item was selected, whatever the purchase outcome.
            DialogResult = true;
        }
    }
}
