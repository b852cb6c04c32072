/*
 * Asks the user to turn off Find My on the selected iPhone. On continue it rereads the device and
 * moves on only when Find My reports off, storing the refreshed device in the session.
 */
using DalreTix.Ui.Views.Models.Generic;
using DalreTix.Phone.Commands.iOS;
using System.Threading.Tasks;

namespace DalreTix.Ui.Views.Models.iOS
{
    internal class DisableFindMyIPhoneViewModel : DefaultWebViewModel
    {
        public DisableFindMyIPhoneViewModel(WebViewModelConfig config) : base(config)
        {
        }

        public override async Task<bool> HasErrors()
        {
            var device = await new DeviceInfoCommand(MainWindow.SessionState.SelectedDevice.Id).Run();
            if (device.IsFindMyEnabled)
                return true;
            MainWindow.SessionState.SelectedDevice = device;
            return false;
        }

        public override void ShowErrorMessage()
        {
            ShowAlert("Find My is still on. Turn it off in Settings and try again.", "Find My");
        }
    }
}
