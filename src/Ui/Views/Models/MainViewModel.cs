/*
 * Backs the main window's shell: it exposes the name, version and signed-in email for binding,
 * wraps window actions in commands created on first use, and handles the log-sharing choice,
 * logout and the update check. Most members read or drive the shared MainWindow, whose
 * SessionState carries the selected device, messages and user identity between wizard pages. The
 * log-sharing choice is stored in application settings and applied to remote logging each time it
 * changes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using DalreTix.Api;
using DalreTix.Api.Request;
using DalreTix.Api.Response;
using DalreTix.Os;
using DalreTix.Phone.Base;
using DalreTix.Ui.Views.Wizard;
using MahApps.Metro.Controls.Dialogs;
using CommunityToolkit.Mvvm.Input;
using NLog;
using Logger = DalreTix.Os.Logger;
using DalreTix.Properties;
using Microsoft.Web.WebView2.Core;

namespace DalreTix.Ui.Views.Models
{
    class MainViewModel : BaseModel
    {
        public string AppName { get => "SuperVisor"; }
        public string AppVersion { get => "v" + AppEnvironment.Version; }
        public string UserName { get => MainWindow.SessionState.Email; }
        /// <summary>
        /// Setting the flag saves it to user settings at once, notifies the view, then turns remote
        /// log shipping on or off to match, so the checkbox and the logging stay in step.
        /// </summary>
        public bool ShareLogGranted
        {
            get => Settings.Default.ShareLogs;
            set
            {
                Settings.Default.ShareLogs = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(ShareLogGranted));
                App.EnableGrayLogLogging(ShareLogGranted);
            }
        }
        /// <summary>
        /// The getter reads the window's flag; assigning any value stores nothing and only raises
        /// PropertyChanged, which makes bindings re-read MainWindow.IsCloseButtonEnabled.
        /// </summary>
        public bool IsCloseButtonEnabled { get => MainWindow.IsCloseButtonEnabled; 
            set => OnPropertyChanged(nameof(IsCloseButtonEnabled)); }

        private ICommand showNextPageCommand;
        public ICommand ShowNextPageCommand => showNextPageCommand ??= new RelayCommand(ShowNextPage);
        private ICommand closeAppCommand;
        public ICommand CloseAppCommand => closeAppCommand ??= new RelayCommand(MainWindow.Close);
        private ICommand logoutCommand;
        public ICommand LogoutCommand => logoutCommand ??= new AsyncRelayCommand(Logout);
        public void ShowNextPage()
        {
            MainWindow.ShowNextPage();
        }

        /// <summary>
        /// Tells the server to drop the token, then resets local state whatever status comes back;
        /// the status is only logged. If the POST throws, the exception leaves before the route
        /// switch and session reset run.
        /// </summary>
        public async Task<bool> Logout()
        {
            HttpResponseMessage response = await ApiClient.Client.PostAsJsonAsync("/api/v1/user/logouttoken", new BaseRequest());
            MainWindow.Router.SwitchRoute(Routes.Common);
            MainWindow.SessionState.Reset();
            RefreshTitle();
            MainWindow.RestartCurrentRoute();
            Logger.Info($"Logout server result {response.StatusCode} {response.ReasonPhrase}");
            return true;
        }

        private ICommand showLogsFolderCommand;
        public ICommand ShowLogsFolderCommand => showLogsFolderCommand ??= new RelayCommand(ShowLogsFolder);
        /// <summary>
        /// Opens the logs folder under roaming application data through the shell; a missing folder
        /// or a shell failure is logged instead of thrown.
        /// </summary>
        public void ShowLogsFolder()
        {
            Logger.Info("Showing log folder");
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            try
            {
                Process.Start($@"{appDataFolder}\DalreTix\logs");
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Asks only once per settings store: the asked flag is saved before the dialog opens, so
        /// closing the app mid-dialog still counts as asked. Later runs just reapply the stored
        /// choice to remote logging.
        /// </summary>
        public async Task AskShareLogsAsync()
        {
            if (!Settings.Default.ShareLogsAsked)
            {
                Settings.Default.ShareLogsAsked = true;
                Settings.Default.Save();

                //if this is the first time, ask user to share logs
                var result = await this.ShowYesNoDialog("Do you want to share the app logs with TalroNix?", "Share Logs");
                if (result == MessageDialogResult.Affirmative)
                {
                    ShareLogGranted = true;
                    App.EnableGrayLogLogging(true);
                }
            }
            else
            {
                App.EnableGrayLogLogging(ShareLogGranted);
            }

        }
        private ICommand openMyFiltersCommand;
        public ICommand OpenMyFiltersCommand => openMyFiltersCommand ??= new RelayCommand(DalreTix.MainWindow.OpenMyFiltersPage);

        internal void RefreshTitle()
        {
            OnPropertyChanged(nameof(UserName));
        }

        //check if updated version of app is available 
        public async void CheckUpdateAvailable()
        {
            // Runs as async void, so this catch is where a network, JSON or version-parse failure
            // ends up; it is logged and no dialog appears.
            try
            {
                var response = await ApiClient.Client.GetAsync("/api/v1/ios-supervisor/version/latest");
                if (response.IsSuccessStatusCode)
                {
                    var lastVersionResponse = await response.Content.ReadAsAsync<GetLastVersionResponse>();
                    var version = lastVersionResponse.Version;
                    // Version.Parse needs at least major.minor, so a bare "3" becomes "3.0".
                    if (!lastVersionResponse.Version.Contains("."))
                    {
                        version += ".0";
                    }
                    if (Version.Parse(version).CompareTo(Assembly.GetExecutingAssembly().GetName().Version) > 0)
                    {
                        var answer = await this.MainWindow.ShowMessageAsync("Update available!", "New app version is available. Download now?",
                            MessageDialogStyle.AffirmativeAndNegative);
                        if (answer == MessageDialogResult.Affirmative)
                        {
                            Process.Start("https://manage.example/ios-supervisor/download/latest");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Log(LogLevel.Error, exception);
            }
        }
    }

    /// <summary>
    /// Mutable state the wizard pages share through MainWindow: the selected device, the texts a
    /// result or error page shows, and the user's identity.
    /// </summary>
    public class SessionState
    {
        public Device SelectedDevice { get; set; }
        public string MessageText { get; set; }
        public string ErrorDetails { get; set; }
        public string Email { get; set; }
        public string FirstName { get; internal set; }
        public string LastName { get; internal set; }

        /// <summary>
        /// Clears text and identity fields to empty strings; SelectedDevice keeps its value.
        /// </summary>
        public void Reset()
        {
            MessageText = "";
            ErrorDetails = "";
            Email = "";
            FirstName = "";
            LastName = "";
        }

    }
}
