/*
 * The app's window: it walks the wizard through its router, hosts the current page's view and
 * keeps the session state the pages share.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using DalreTix.Properties;
using DalreTix.Ui.Views.Models;
using DalreTix.Ui.Views.Wizard;

namespace DalreTix
{
    public partial class MainWindow : MetroWindow
    {
        public WizardRouter Router { get; } = new WizardRouter();
        public SessionState SessionState { get; } = new SessionState();
        public bool IsCloseButtonEnabled { get; private set; } = true;

        private readonly MainViewModel mainViewModel = new MainViewModel();

        public MainWindow()
        {
            InitializeComponent();
            DataContext = mainViewModel;
            Loaded += async (s, e) =>
            {
                ShowPage(Router.NextPage(SessionState));
                mainViewModel.CheckUpdateAvailable();
                await mainViewModel.AskShareLogsAsync();
            };
        }

        private BaseModel CurrentModel => (PageHost.Content as FrameworkElement)?.DataContext as BaseModel;

        /// <summary>
        /// Stays on the page while its model reports errors for the next click.
        /// </summary>
        public async void ShowNextPage()
        {
            if (CurrentModel != null && await CurrentModel.OnNextPageClicked())
                return;
            ShowPage(Router.NextPage(SessionState));
        }

        public void GoBack()
        {
            ShowPage(Router.PreviousPage(SessionState));
        }

        public void ShowErrorPage(PageTags tag)
        {
            ShowPage(Router.ErrorPage(tag));
        }

        public void RestartCurrentRoute()
        {
            Router.RestartCurrentRoute();
            ShowPage(Router.NextPage(SessionState));
        }

        public void RestartApp()
        {
            Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }

        public void RefreshTitle()
        {
            mainViewModel.RefreshTitle();
        }

        public static void OpenMyFiltersPage()
        {
            Process.Start(Settings.Default.ServerUrl + "/myfilters");
        }

        private void ShowPage(WizardPage page)
        {
            if (page == null)
                return;
            PageHost.Content = page.Create();
            IsCloseButtonEnabled = page.NavOptions.CloseButtonEnabled;
            mainViewModel.IsCloseButtonEnabled = IsCloseButtonEnabled;
            TitleBackButton.Visibility = page.NavOptions.TitleBackVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void TitleBack_Click(object sender, RoutedEventArgs e)
        {
            GoBack();
        }
    }
}
