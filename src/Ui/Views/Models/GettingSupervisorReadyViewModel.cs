/*
 * Starts once the HTML page's DOM has loaded. It downloads the device tools while pushing progress
 * into the page through script, starts the iOS tunnel watchdog, then moves the wizard on. Any
 * exception along the way sends the user to the generic error page instead.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.Input;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Web.WebView2.Core;

using DalreTix.Api;
using DalreTix.Api.Request;
using DalreTix.Api.Response;
using DalreTix.Os;
using DalreTix.Phone.Commands.iOS;
using DalreTix.Ui.Views.Models.Generic;
using DalreTix.Ui.Views.Wizard;

namespace DalreTix.Ui.Views.Models
{
    class GettingSupervisorReadyViewModel : DefaultWebViewModel
    {
        public GettingSupervisorReadyViewModel(WebViewModelConfig config) : base(config) {
        }

        public override void DOMContentLoaded()
        {
            LoadAppData();
        }

        async private Task<bool> LoadAppData()
        {
            try {

            // load tools
            await ApiClient.DownloadAppDrivers(progress => {
                // The download reports a fraction, so a report of 0.42 becomes setProgress(42).
                SetProgress((int)(100.0 * progress));
                return true;
            });
            // Forces a full bar even when the last reported fraction fell short of 1.0.
            SetProgress(100);

            // start the watchdog
            GoIosTunnelWatchdog.Start();

            await Task.Delay(1000); // add a small delay so progress can be displayed
            } catch (Exception) {
                // Set before the page is shown, because that page's view model reads ErrorDetails
                // when its DOM loads.
                MainWindow.SessionState.ErrorDetails = "Can't contact TalroNix servers. Check your internet connection.";
                MainWindow.ShowErrorPage(PageTags.ERROR_SOMETHING_WRONG);
                return false;
            }

            // go to the next page
            MainWindow.ShowNextPage();

            return true;
        }

        private void SetProgress(int progress)
        {
            ExecuteScriptAsync($"setProgress({progress});");
        }
    }
}
