/*
 * Drives the e-mail sign-in page. On first load it checks the connection and posts one token
 * check; if the server returns a result, it downloads app data and moves to the iOS route.
 * Otherwise the user submits an address, the server mails an authorization message, and a
 * ten-second timer repeats the token check until one returns a result. Progress flags are toggled
 * around each request, and polling stops on unload or success.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using CommunityToolkit.Mvvm.Input;

using DalreTix.Api;
using DalreTix.Api.Response;
using DalreTix.Os;
using DalreTix.Ui.Views.Models.Generic;
using DalreTix.Ui.Views.Wizard;
using System.Net.Http;

using DalreTix.Api.Request;

namespace DalreTix.Ui.Views.Models
{
    class LoginViewModel : BaseModel
    {

        ICommand authenticateWithEmailCommand;
        public ICommand AuthenticateWithEmailCommand
        {
            get
            {
                if (authenticateWithEmailCommand == null)
                    authenticateWithEmailCommand = new AsyncRelayCommand(DoEmailLogin);
                return authenticateWithEmailCommand;
            }
        }


        readonly DispatcherTimer timer = new DispatcherTimer();

        public string Email { get; set; } = "";

        String message;
        public String Message
        {
            get { return message; }
            set { message = value; OnPropertyChanged("Message"); }
        }

        String error;
        public String Error
        {
            get { return error; }
            set { error = value; OnPropertyChanged("Error"); }
        }

        bool isTosAccepted;
        public bool IsTosAccepted
        {
            get { return isTosAccepted; }
            set { isTosAccepted = value; OnPropertyChanged("IsTosAccepted"); }
        }

        private Visibility progressVisibility = Visibility.Collapsed;
        public Visibility ProgressVisibility
        {
            get { return progressVisibility; }
            set { progressVisibility = value; OnPropertyChanged("ProgressVisibility"); }
        }

        public bool SigninEnabled { get; set; } = true;


        public void Reset()
        {
            Message = "";
            Error = "";
            IsTosAccepted = false;
        }

        protected override void OnViewLoadedInternal()
        {
            // Not awaited, so the load handler returns at once while the connection and token
            // check carry on.
            RetrieveTokenOnceAsync();
        }
        protected override void OnViewUnLoadedInternal()
        {
            // Stops polling when the view leaves the tree, so a page that is no longer shown does
            // not keep posting token checks.
            StopWatchingForToken();
        }

        async private Task<bool> DoEmailLogin()
        {
            if (!Validate())
            {
                return false;
            }

            // On success the progress stays visible while the timer polls. TryRetrieveToken hides
            // it when a result arrives, and the failure path below hides it directly.
            ShowProgress();

            var request = new ActivateByEmailRequest() {
                Email = this.Email.Trim()
            };
            // Asks the server to send the authorization mail. Only the status code is checked, and a
            // request that throws counts as an error status; the response body is not read.
            HttpResponseMessage response = null;
            try
            {
                response = await ApiClient.Client.PostAsJsonAsync("/api/v1/user/activation/email", request);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            if (response != null && response.IsSuccessStatusCode)
            {
                Message = "Authorization message sent. Check your e-mail.";
                StartWatchingForToken();
                return true;
            }
            HideProgress();
            Error = "Authentication error.";
            return false;
        }

        private bool Validate()
        {
            // Checks run in a fixed order, and the first failure sets Error and stops. For
            // example, a blank Email with the terms box unticked reports the address, not the
            // terms.
            if (Email == "")
            {
                Error = "Please enter an E-Mail address";
                return false;
            }
            if (!IsTosAccepted)
            {
                Error = "You have to accept Terms Of Service and Privacy Policy";
                return false;
            }
            // The empty check above compares the raw text, so an address made only of spaces gets
            // past it and then fails the format check here once trimmed.
            var trimmedEmail = Email.Trim();
            var emailValidator = new EmailAddressAttribute();
            if (!emailValidator.IsValid(trimmedEmail))
            {
                Error = "Please enter a valid E-Mail address";
                return false;
            }
            if (AppEnvironment.DeviceId.Length == 0)
            {
                Error = "Can't generate Device ID. Please contact support team.";
                return false;
            }

            Error = "";
            return true;
        }

        public void StartWatchingForToken()
        {
            // Returns early while already polling, so a second submit does not attach Timer_Tick
            // twice, which would post two checks per tick.
            if (timer.IsEnabled)
            {
                return;
            }
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Interval = new TimeSpan(0, 0, 10);
            timer.Start();
        }

        public void StopWatchingForToken()
        {
            timer.Tick -= new EventHandler(Timer_Tick);
            timer.Stop();
        }

        private async void Timer_Tick(object sender, EventArgs e)
        {
            // Each tick posts one check. A null result (error status or empty body), a failed
            // request or a failed app data download just waits for the next tick ten seconds later.
            try
            {
                var result = await TryRetrieveToken();
                if (result != null)
                {
                    if (await ApiClient.DownloadAppData(result.AppSha1))
                        OnSuccessfulLogin();
                    else
                        Error = "Failed to download app data. Please check your internet connection.";
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public async Task RetrieveTokenOnceAsync()
        {
            ShowProgress();
            if (!await ApiClient.CheckConnection())
            {
                Error = "No internet connection available.";
                HideProgress();
                MainWindow.ShowErrorPage(PageTags.ERROR_NO_INTERNET_CONNECTION);
                return;
            }
            var result = await TryRetrieveToken();
            if (result != null)
            {
                if (!await ApiClient.DownloadAppData(result.AppSha1))
                {
                    Error = "Failed to download app data. Please check your internet connection.";
                    HideProgress();
                    return;
                } 
                OnSuccessfulLogin();
            }
            else if (AppEnvironment.DeviceId.Length == 0)
            {
                Error = "Can't generate Device ID. Please contact support team.";
            }
            
            HideProgress();
        }

        private void OnSuccessfulLogin()
        {
            StopWatchingForToken();
            // SwitchRoute must come before ShowNextPage because it resets the index to -1, so the
            // next page is the first applicable Ios step. In the other order the router would look
            // for a second Common step and return null.
            MainWindow.Router.SwitchRoute(Routes.Ios);
            MainWindow.ShowNextPage();
            MainWindow.RefreshTitle();
        }

        private void ShowProgress()
        {
            SigninEnabled = false;
            ProgressVisibility = Visibility.Visible;
        }

        private void HideProgress()
        {
            SigninEnabled = true;
            ProgressVisibility = Visibility.Collapsed;
        }

        async private Task<RetrieveTokenResponse> TryRetrieveToken()
        {
            // Posts an empty base request. Returns null unless the status is a success and the
            // body deserializes to a non-null response.
            var response = await ApiClient.Client.PostAsJsonAsync("/api/v1/user/checktoken", new BaseRequest());
            if (response.IsSuccessStatusCode)
            {
                RetrieveTokenResponse data = await response.Content.ReadAsAsync<RetrieveTokenResponse>();
                if (data != null)
                {
                    HideProgress();
                    MainWindow.SessionState.Email = data.UserEmail;
                    return data;
                }
            }
            return null;
        }
    }
}
