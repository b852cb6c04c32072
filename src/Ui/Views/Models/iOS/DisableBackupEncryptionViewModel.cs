/*
 * Turns off backup encryption on the selected iPhone using a password typed into the web page;
 * continue stays disabled until the page sends a non-empty one. On continue it runs the disable
 * command, rereads the device, and stores the refreshed device in the session only when it reports
 * unencrypted.
 */
using DalreTix.Ui.Views.Models.Generic;
using DalreTix.Phone.Commands.iOS;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace DalreTix.Ui.Views.Models.iOS
{
    internal class DisableBackupEncryptionViewModel : DefaultWebViewModel
    {
        private string password;
        public DisableBackupEncryptionViewModel(WebViewModelConfig config) : base(config)
        {
            ContinueEnabled = false;
        }

        /// <summary>
        /// The page posts JSON; a message without a password key keeps the earlier password, and an
        /// empty password disables continue again.
        /// </summary>
        public override void WebMessageReceived(string message)
        {
            JObject result = JObject.Parse(message);
            if (result["password"] != null)
            {
                password = result["password"].ToString();
            }
            ContinueEnabled = !string.IsNullOrEmpty(password);
            OnPropertyChanged(nameof(ContinueEnabled));
        }
        /// <summary>
        /// On failure it marks the page's device as errored, disables continue and returns true; on
        /// success it returns false.
        /// </summary>
        public override async Task<bool> OnNextPageClicked()
        {
            if (!await DisableEncryption())
            {
                ExecuteScriptAsync("device.setProgress(0);");
                ExecuteScriptAsync("device.setError(1);");
                ContinueEnabled = false;
                return true;
            }
            return false;
        }



        /// <summary>
        /// make backup disable encryption on the device, and set selectedDevice property
        /// </summary>
        public async Task<bool> DisableEncryption()
        {
            {
                ContinueEnabled = false;
                ExecuteScriptAsync("device.setProgress(1);");
                string deviceId = MainWindow.SessionState.SelectedDevice.Id;

                DisableBackupEncryptionCommand disableBackupCommand = new DisableBackupEncryptionCommand(deviceId, password);
                var resultDisabled = await disableBackupCommand.Run();

                if (resultDisabled.Success)
                {
                    //update device status and go to next page
                    var device = await new DeviceInfoCommand(deviceId).Run();

                    // Success from the command is not enough; the fresh device info must also
                    // report no encryption.
                    if (!device.IsEncrypted)
                    {
                        MainWindow.SessionState.SelectedDevice = device;
                        return true;
                    }
                    else
                    {
                        return false;
                    }


                }
                else
                {
                    return false;
                }
            }
        }
    }
}
