/*
 * Final page: the back button is relabeled Close and closes the window, while continue restarts
 * the current route.
 */
using DalreTix.Ui.Views.Models.Generic;
using CommunityToolkit.Mvvm.Input;

namespace DalreTix.Ui.Views.Models.iOS
{
    class SummaryViewModel : DefaultWebViewModel
    {
        public SummaryViewModel(WebViewModelConfig config) : base(config)
        {
            backTitle = "Close";
            backClickCommand = new RelayCommand(this.MainWindow.Close);
            continueClickCommand = new RelayCommand(MainWindow.RestartCurrentRoute);
        }
    }
}
