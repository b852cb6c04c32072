/*
 * Runs the Android supervision step when its view loads: it confirms the account has a
 * subscription, runs the set-device-owner command on the selected phone while showing progress,
 * then grants permissions. Results go into the shared session, and on success the wizard moves to
 * the next page.
 */
using System;
using DalreTix.Api;
using DalreTix.Api.Response;
using DalreTix.Os;
using DalreTix.Phone.Commands.Android;
using DalreTix.Ui.Views.Wizard;

namespace DalreTix.Ui.Views.Models.Android
{
    class SupervisingProgressViewModel : BaseModel, IProgress<Tuple<int, string>>
    {
        private int progress;
        public int Progress
        {
            get => progress;
            set
            {
                progress = value;
                OnPropertyChanged("Progress");
            }
        }

        private string status = "";
        public string Status
        {
            get => status;
            set
            {
                status = value;
                OnPropertyChanged("Status");
            }
        }

        protected override void OnViewLoadedInternal()
        {
            StartSupervising();
        }

        /// <summary>
        /// Only the number from each progress tuple is shown; the text is dropped.
        /// </summary>
        public void Report(Tuple<int, string> value)
        {
            if (value != null)
            {
                Progress = value.Item1;
            }
        }

        public async void StartSupervising()
        {
            Logger.Info("Supervising device: " + MainWindow.SessionState.SelectedDevice.Id + " (" + MainWindow.SessionState.SelectedDevice.Name +")");

            Status = "Registering device on the server..";
            { //Device registration 

                RetrieveTokenResponse retrieveTokenResponse = await ApiClient.CheckSubscription();
                // No subscriptions stops the process before anything is run on the phone.
                if (retrieveTokenResponse.NoSubscriptions)
                {
                    Logger.Error("Server return no subscriptions, aborting the process " + MainWindow.SessionState.SelectedDevice.SerialNumber);
                    MainWindow.ShowErrorPage(PageTags.ERROR_NO_SUBSCRIPTIONS);
                    return;
                }
            }


            Status = "Supervising the device...";

           
            { //Supervise the device
                var command = new SetDeviceOwnerCommand(MainWindow.SessionState.SelectedDevice.Id);
                command.Progress = this;
                SetDeviceOwnerResult result = await command.Run();
                if (result.Success)
                {
                    // Permissions are granted only after device owner is set; the grant's result
                    // is not checked before moving on.
                    await new GrantPermissionsCommand(MainWindow.SessionState.SelectedDevice.Id).Run();
                    reportErrorAndGoNext("Success! You're ready to go.", "");
                }
                else
                {
                    Status = "Error supervising device.";
                    reportErrorAndGoNext(Status, result.Error);
                }
            }
        }

        /// <summary>
        /// Both session fields are written each time, but navigation happens only when the details
        /// are exactly an empty string; a non-empty or null error keeps the user on this page.
        /// </summary>
        private void reportErrorAndGoNext(string summaryText = "", string errorDetails = "")
        {
            MainWindow.SessionState.MessageText = summaryText;
            MainWindow.SessionState.ErrorDetails = errorDetails;
            if (errorDetails == "")
            {
                MainWindow.ShowNextPage();
            }
        }




    }
}
