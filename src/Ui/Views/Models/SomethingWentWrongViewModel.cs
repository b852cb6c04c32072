/*
 * Generic error page. Once its DOM loads it hands the session's message text and error details to
 * the page's script, and its continue button restarts the application.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;

using DalreTix.Ui.Views.Models.Generic;
using DalreTix.Ui.Views.Wizard;
using DalreTix.Os;

namespace DalreTix.Ui.Views.Models
{
    class SomethingWentWrongViewModel : DefaultWebViewModel
    {
        public SomethingWentWrongViewModel(WebViewModelConfig config) : base(config) {
            continueClickCommand = new RelayCommand(MainWindow.RestartApp);
        }

        override public void DOMContentLoaded()
        {
            // SerializeObject turns each string into a quoted JavaScript literal with quotes and
            // backslashes escaped, and a null value becomes null. A message containing a quote
            // mark therefore arrives intact as an argument to setErrorDetails.
            var details = JsonConvert.SerializeObject(MainWindow.SessionState.ErrorDetails);
            var messageText = JsonConvert.SerializeObject(MainWindow.SessionState.MessageText);
            ExecuteScriptAsync($"setErrorDetails({messageText}, {details})");
        }

        public override void OnNavigationFailed(string uri, int httpStatusCode, CoreWebView2WebErrorStatus errorStatus)
        {
            Logger.Error($"Error page failed to load: {uri}, HTTP {httpStatusCode}, {errorStatus}");
            ExecuteScriptAsync("");
        }

    }

}
