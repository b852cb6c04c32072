/*
 * Shows a wizard page's HTML in WebView2 and passes the page's messages, DOM-loaded event and load
 * failures to its view model.
 */
using System;
using System.Windows.Controls;
using DalreTix.Ui.Views.Models.Generic;

namespace DalreTix.Ui.Views.Base
{
    public partial class DefaultWebView : UserControl
    {
        public DefaultWebView(DefaultWebViewModel model)
        {
            InitializeComponent();
            DataContext = model;
            model.SetWebView(WebView);
            Loaded += model.OnViewLoaded;
            Unloaded += model.OnViewUnLoaded;
            WebView.CoreWebView2InitializationCompleted += (s, e) =>
            {
                WebView.CoreWebView2.DOMContentLoaded += (o, a) => model.DOMContentLoaded();
                WebView.CoreWebView2.WebMessageReceived += (o, a) => model.WebMessageReceived(a.TryGetWebMessageAsString());
            };
            WebView.NavigationCompleted += (s, e) =>
            {
                if (!e.IsSuccess)
                    model.OnNavigationFailed(WebView.Source?.ToString(), e.HttpStatusCode, e.WebErrorStatus);
            };
            WebView.Source = new Uri(model.PageSource);
        }
    }
}
