/*
 * Shows the selected device on the already-supervised page by passing it as JSON to setDevice once
 * the page's DOM has loaded.
 */
using DalreTix.Ui.Views.Models.Generic;
using Newtonsoft.Json;

namespace DalreTix.Ui.Views.Models.iOS
{
    class AlreadySupervisedViewModel : DefaultWebViewModel
    {
        public AlreadySupervisedViewModel(WebViewModelConfig config) : base(config)
        {
        }

        public override void DOMContentLoaded()
        {
          string json = JsonConvert.SerializeObject(MainWindow.SessionState.SelectedDevice);
            ExecuteScriptAsync("setDevice(" + json + ")");
        }
    }
}
