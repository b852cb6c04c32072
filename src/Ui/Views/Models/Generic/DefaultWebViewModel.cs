/*
 * Base for wizard pages rendered in WebView2: a config supplies the page source, the continue
 * caption and whether a back button shows, and the view hands over its WebView2 control once
 * created. Subclasses override the message and DOM-loaded hooks and push data into the page
 * through script calls. By default continue goes to the next wizard page and back to the previous
 * one, and a failed page load routes to the generic error page.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DalreTix.Os;
using DalreTix.Ui.Views.Wizard;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalreTix.Ui.Views.Models.Generic
{
    public sealed class WebViewModelConfig {
		public string PageSource { get; set; }
		public string ContinueTitle { get; set; } = "Continue";
		public bool BackButtonVisible { get; set; }
    }
	public class DefaultWebViewModel : BaseModel
    {
		public bool ContinueEnabled { get; protected set; } = true;
		public string pageSource;
		protected WebView2 webView2;
		protected ICommand continueClickCommand;
		public ICommand ContinueClickCommand => continueClickCommand ??= new RelayCommand(MainWindow.ShowNextPage);
		private string continueTitle;
		public string ContinueTitle => continueTitle;
		protected ICommand backClickCommand;
		protected string backTitle = "Go back";
		public string BackTitle => backTitle;
		public string PageSource => pageSource;
		/// <summary>
		/// A null or empty caption hides the continue button, so a page can drop it by passing an
		/// empty ContinueTitle.
		/// </summary>
		public  Visibility ContinueVisibility => (continueTitle != null && continueTitle.Length > 0) ? Visibility.Visible: Visibility.Collapsed;
		public Visibility BackVisibility { get; private set; } = Visibility.Collapsed;
		public ICommand BackClickCommand => backClickCommand ??= new RelayCommand(MainWindow.GoBack);
		public DefaultWebViewModel(WebViewModelConfig config)
		{
			pageSource = config.PageSource;
			continueTitle = config.ContinueTitle;
			if (config.BackButtonVisible) {
				BackVisibility = Visibility.Visible;
			} else {
				BackVisibility = Visibility.Collapsed;
			}
		}

        public void SetWebView(WebView2 webView)
        {
            webView2 = webView;
        }

        public virtual void WebMessageReceived(string message) {
		}

		public virtual void DOMContentLoaded()
        {
		}

        /// <summary>
        /// Returns the script's JSON result, or an empty string when no WebView2 is attached yet or
        /// the call throws, so callers get no exception from here.
        /// </summary>
        protected async Task<string> ExecuteScriptAsync(string script) {
			try {
                //prevent crashes with "Unhandled Win32 exception Error code 1 -2147467259 this can happen if disposing of browser while executing script"
                if (webView2 != null) {
                    return await webView2.ExecuteScriptAsync(script);
                }
			}
			catch (Exception ex) { 
				Logger.Error("ExecuteScriptAsync error " + ex.Message);
			}
			return "";
		}
        public virtual void OnNavigationFailed(string uri, int httpStatusCode, CoreWebView2WebErrorStatus errorStatus)
        {
			Logger.Error($"Page load failed: {uri}, HTTP {httpStatusCode}, {errorStatus}");
			// The cached file at AppdataSha1FilePath is deleted before the error texts are set.
			File.Delete(AppEnvironment.AppdataSha1FilePath);


			MainWindow.SessionState.MessageText = "Something went wrong";
			MainWindow.SessionState.ErrorDetails = "Error occurred while rendering the page. Please check your internet connection and restart the app.";

			// The page switch is queued on the UI dispatcher rather than run inside the navigation
			// callback.
			Application.Current.Dispatcher.BeginInvoke(new Action(() => {
				MainWindow.ShowErrorPage(PageTags.ERROR_SOMETHING_WRONG);
			}));
		}
	}
}
