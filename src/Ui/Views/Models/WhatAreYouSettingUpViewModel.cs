/*
 * A web-page view model that overrides the handler for messages posted by its HTML page and
 * switches on the message text, with cases for android and ios.
 */
using CommunityToolkit.Mvvm.Input;

using DalreTix.Ui.Views.Models.Generic;
using DalreTix.Ui.Views.Wizard;

namespace DalreTix.Ui.Views.Models
{
    class WhatAreYouSettingUpViewModel: DefaultWebViewModel
    {
        public WhatAreYouSettingUpViewModel(WebViewModelConfig config) : base(config) {
        }

        public override void WebMessageReceived(string message)
        {
            switch (message) {
                case "android":
                    break;
                case "ios":
                    break;
            }
        }

    }
}
