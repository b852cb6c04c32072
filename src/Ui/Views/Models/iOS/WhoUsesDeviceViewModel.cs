/*
 * Asks who uses the device: the page posts JSON with the first and last name, which go into the
 * session for the device registration; continue stays disabled until both are filled in.
 */
using DalreTix.Ui.Views.Models.Generic;
using Newtonsoft.Json.Linq;

namespace DalreTix.Ui.Views.Models.iOS
{
    internal class WhoUsesDeviceViewModel : DefaultWebViewModel
    {
        public WhoUsesDeviceViewModel(WebViewModelConfig config) : base(config)
        {
            ContinueEnabled = false;
        }

        public override void WebMessageReceived(string message)
        {
            JObject result = JObject.Parse(message);
            MainWindow.SessionState.FirstName = result["firstName"]?.ToString() ?? "";
            MainWindow.SessionState.LastName = result["lastName"]?.ToString() ?? "";
            ContinueEnabled = MainWindow.SessionState.FirstName.Length > 0 && MainWindow.SessionState.LastName.Length > 0;
            OnPropertyChanged(nameof(ContinueEnabled));
        }
    }
}
