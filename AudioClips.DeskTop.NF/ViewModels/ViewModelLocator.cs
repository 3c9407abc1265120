/*
 * Registers the view models and services in SimpleIoc's default container when constructed and
 * exposes them as properties for XAML bindings. Each property asks the container, which builds an
 * object on first request and returns that same one afterwards. SettingService and ConfigViewModel
 * are registered through factories that return their static Instance, so the container shares
 * those existing objects. The navigation service factory maps five page keys to their XAML pages.
 */
using AudioClips.Desktop.Interfaces;
using AudioClips.Desktop.Services;
using AudioClips.DeskTop.NF.ViewModels.PageViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using System;

namespace AudioClips.DeskTop.NF.ViewModels
{
    internal class ViewModelLocator
    {
        public ViewModelLocator()
        {
            SimpleIoc.Default.Register<MainWindowViewModel>();
            SimpleIoc.Default.Register<IndexPageViewModel>();
            SimpleIoc.Default.Register<AudioClipsPageViewModel>();
            SimpleIoc.Default.Register<AudioMergePageViewModel>();
            SimpleIoc.Default.Register<AudioConvertPageViewModel>();
            // MainWindowViewModel's constructor takes a SettingService parameter, and the
            // container fills it with this same static instance.
            SimpleIoc.Default.Register(() => SettingService.Instance);
            SimpleIoc.Default.Register<ProductService>();
            SimpleIoc.Default.Register<LinkService>();
            SimpleIoc.Default.Register<ConfigViewModel>(() => ConfigViewModel.Instance);

            // The factory runs on the first request, which happens when MainWindowViewModel is
            // built and its constructor asks for the navigation service.
            SimpleIoc.Default.Register<IFrameNavigationService>(() =>
            {
                // 利用Mvvm light中的SimpleIOC创建导航服务工厂
                IFrameNavigationService navigationService = new FrameNavigationService();
                // These keys are what NavigateTo accepts; "IndexPage" is the start page chosen in
                // LoadedEvent and "SettingPage" is the key GoBackButtonClicked checks.
                navigationService.Configure("IndexPage", new Uri("../Views/Pages/IndexPage.xaml", UriKind.Relative));
                navigationService.Configure("AudioClipsPage", new Uri("../Views/Pages/AudioClipsPage.xaml", UriKind.Relative));
                navigationService.Configure("AudioMergePage", new Uri("../Views/Pages/AudioMergePage.xaml", UriKind.Relative));
                navigationService.Configure("SettingPage", new Uri("../Views/Pages/SettingPage.xaml", UriKind.Relative));
                navigationService.Configure("AudioConvertPage", new Uri("../Views/Pages/AudioConvertPage.xaml", UriKind.Relative));
                return navigationService;
            });
        }

        /// <summary>
        /// Resolved only when read, so the first binding to this property runs
        /// MainWindowViewModel's constructor, including the login.
        /// </summary>
        public MainWindowViewModel MainWindowViewModel
            => SimpleIoc.Default.GetInstance<MainWindowViewModel>();

        public IndexPageViewModel IndexPageViewModel
            => SimpleIoc.Default.GetInstance<IndexPageViewModel>();

        public AudioClipsPageViewModel AudioClipsPageViewModel
            => SimpleIoc.Default.GetInstance<AudioClipsPageViewModel>();

        public AudioMergePageViewModel AudioMergePageViewModel
            => SimpleIoc.Default.GetInstance<AudioMergePageViewModel>();

        public AudioConvertPageViewModel AudioConvertPageViewModel
            => SimpleIoc.Default.GetInstance<AudioConvertPageViewModel>();

        public SettingService SettingService => SimpleIoc.Default.GetInstance<SettingService>();

        public ProductService ProductService => SimpleIoc.Default.GetInstance<ProductService>();

        public LinkService LinkService => SimpleIoc.Default.GetInstance<LinkService>();

        public ConfigViewModel ConfigViewModel => SimpleIoc.Default.GetInstance<ConfigViewModel>();
    }
}
