/*
 * Supervises an iOS phone by the reset route: after the connectivity, subscription and
 * registration checks, it resets the phone, waits for it to activate, then runs the supervise
 * command on the reset device. Each stage advances the web page's step marker, and a failure leads
 * to the error page with a message.
 */
using DalreTix.Api;
using DalreTix.Api.Response;
using DalreTix.Os;
using DalreTix.Phone.Commands.iOS;
using DalreTix.Ui.Views.Wizard;

namespace DalreTix.Ui.Views.Models.iOS
{
    class SupervisingIos27ProgressViewModel : BaseIosSupervisingProgressViewModel
    {
        /// <summary>
        /// Steps of the process, starting at 0th index. Zero-base index referrer used in JavaScript to update "device-list" web-component
        /// </summary>
        private enum Steps
        {
            RegisterDevice,
            ResetDevice,
            SuperviseDevice
        };

        public SupervisingIos27ProgressViewModel(Generic.WebViewModelConfig config) : base(config)
        {
        }

        public override async void StartSupervising()
        {

            Logger.Info("Supervising device: " + MainWindow.SessionState.SelectedDevice.Id + " (" + MainWindow.SessionState.SelectedDevice.Name + ")");


            ReportStep((int)Steps.RegisterDevice);

            if (!await ApiClient.CheckConnection())
            {
                MainWindow.ShowErrorPage(PageTags.ERROR_NO_INTERNET_CONNECTION);
                return;
            }


            RetrieveTokenResponse retrieveTokenResponse = await ApiClient.CheckSubscription();
            // A null response means the subscription check itself failed, not that the account
            // lacks one.
            if (retrieveTokenResponse == null)
            {
                ReportErrorAndGoNext("Couldn't check subscription status.", "Please check your internet connection and try again.");
                return;
            }
            if (retrieveTokenResponse.NoSubscriptions)
            {
                MainWindow.ShowErrorPage(PageTags.ERROR_NO_SUBSCRIPTIONS);
                return;
            }
            bool successPutSerialNumberResult = await ApiClient.TryPutSerialNumber(MainWindow.SessionState.SelectedDevice, MainWindow.SessionState.FirstName, MainWindow.SessionState.LastName);
            // Registration must succeed before the reset, the first step that changes the phone.
            if (successPutSerialNumberResult == false)
            {
                ReportErrorAndGoNext("Couldn't register the device.", "The device wasn't added to this account, so supervision didn't start.");
                return;
            }

            ReportStep((int)Steps.ResetDevice);
            ResetDeviceCommand resetCommand = new ResetDeviceCommand(MainWindow.SessionState.SelectedDevice.Id);
            ResetDeviceResult resetResult = await resetCommand.Run();
            if (!resetResult.Success)
            {
                ReportErrorAndGoNext("Error resetting device. Check your device connection and pairing.", resetResult.Error);
                return;
            }
            else
            {
                // The default 100 attempts means waiting up to about 17 minutes, 102 tries 10 s
                // apart, for the reset phone to activate.
                bool online = await WaitOnline(ActivateVerb.Activate);
                if (!online)
                {
                    ReportErrorAndGoNext("Device is not active. Please check your device connection and pairing.", "Device is not active.");
                    return;
                }
                // The supervise step is marked only after activation succeeded.
                ReportStep((int)Steps.SuperviseDevice);
                SuperviseResettedDeviceCommand superviseCommand = new SuperviseResettedDeviceCommand(MainWindow.SessionState.SelectedDevice.Id);
                SuperviseResettedDeviceCommandResult result = await superviseCommand.Run();
                if (!result.Success)
                {
                    ReportErrorAndGoNext("Error supervising device. Check your device connection and pairing.", result.Error);
                }
                else
                {
                    // Empty summary and details signal success and move to the next page.
                    ReportErrorAndGoNext("", "");
                }
            }

        }
    }
}
