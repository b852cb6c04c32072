/*
 * Error page shown when the sign-in view's connection check fails. Its continue button restarts
 * the current route to try again.
 */
using CommunityToolkit.Mvvm.Input;

using DalreTix.Ui.Views.Models.Generic;
using DalreTix.Ui.Views.Wizard;

namespace DalreTix.Ui.Views.Models
{
    class NoInternetConnectionViewModel : DefaultWebViewModel
    {

        public NoInternetConnectionViewModel(WebViewModelConfig config) : base(config) {
            continueClickCommand = new RelayCommand(MainWindow.RestartCurrentRoute);
        }
    }
}
