/*
 * Lists connected iPhones in the web page and lets the user pick one: while the view is loaded it
 * loads the list right away and then every 5 seconds, passing it as JSON to setDeviceList. The
 * page replies with the chosen device's Id, which sets the session's selected device and enables
 * continue.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;
using DalreTix.Phone.Base;
using DalreTix.Phone.Commands.iOS;
using DalreTix.Ui.Views.Models.Generic;
using Newtonsoft.Json;

namespace DalreTix.Ui.Views.Models.iOS
{
    class DeviceListViewModelIOS : DefaultWebViewModel
    {
        private readonly DispatcherTimer timer = new DispatcherTimer();
        private List<Device> deviceList;
        public DeviceListViewModelIOS(WebViewModelConfig config) : base(config)
        {
            ContinueEnabled = false;
        }

        protected override void OnViewLoadedInternal()
        {
            StartWatchingForDeviceList();
        }



        protected override void OnViewUnLoadedInternal()
        {
            StopWatchingForDeviceList();
        }


        public async Task StartWatchingForDeviceList()
        {
            LoadDeviceList();
            timer.Tick += Timer_Tick;
            timer.Interval = new System.TimeSpan(0, 0, 5);
            timer.Start();
        }
        public void StopWatchingForDeviceList()
        {
            // Removing the handler on unload lets the next load add it once instead of stacking a
            // second subscription.
            timer.Tick -= Timer_Tick;
            timer.Stop();
        }

        private void Timer_Tick(object sender, System.EventArgs e)
        {
            LoadDeviceList();
        }


        private async void LoadDeviceList()
        {
            deviceList = await new DeviceListCommand().Run();
            string json = JsonConvert.SerializeObject(deviceList);
            if (webView2 != null) {
                await ExecuteScriptAsync("setDeviceList(" + json + ")");
            }
        }

        public override void WebMessageReceived(string message)
        {
            // An Id not in the latest list clears the selection and disables continue.
            Device device = deviceList?.Find(d => d.Id == message);

            MainWindow.SessionState.SelectedDevice = device;
            ContinueEnabled = (device?.Id != null);
            OnPropertyChanged(nameof(ContinueEnabled));
        }
    }
}
