/*
 * Error page for an account with no subscription. Continue opens the My Filters page, and the back
 * button, titled Try Again, restarts the current route from its first applicable step.
 */
using CommunityToolkit.Mvvm.Input;

using DalreTix.Api;
using DalreTix.Api.Request;
using DalreTix.Api.Response;
using DalreTix.Ui.Views.Models.Generic;
using DalreTix.Ui.Views.Wizard;
using System.Windows;
using Microsoft.Web.WebView2.Wpf;
using System.Net.Http;
using Newtonsoft.Json;
using Microsoft.Web.WebView2.Core;
using DalreTix.Os;

namespace DalreTix.Ui.Views.Models
{
    class NoSubscriptionsViewModel : DefaultWebViewModel
    {

        public NoSubscriptionsViewModel(WebViewModelConfig config) : base(config)
        {
            backTitle = "Try Again";
            continueClickCommand = new RelayCommand(MainWindow.OpenMyFiltersPage);
            backClickCommand = new RelayCommand(MainWindow.RestartCurrentRoute);
        }

    }

}
