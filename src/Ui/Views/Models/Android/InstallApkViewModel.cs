/*
 * Drives the app-install page: once the view loads it asks for consent, then downloads and
 * installs the package on the selected Android device while feeding a bound progress bar. Outcome
 * text goes into the shared session for the pages that follow.
 */
using System;
using System.Threading.Tasks;
using DalreTix.Os;
using DalreTix.Phone.Commands.Android;
using MahApps.Metro.Controls.Dialogs;

namespace DalreTix.Ui.Views.Models.Android
{
    class InstallApkViewModel : BaseModel, IProgress<Tuple<int, string>>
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
            StartInstalling();
        }
        /// <summary>
        /// Only a Negative answer cancels; it stores a message in the session and installs nothing.
        /// The install result shows in Status on success or in the session error fields on failure.
        /// </summary>
        public async void StartInstalling()
        {
            var answer = await this.ShowYesNoDialog("This will download and install the AppLocker APK.", "App installation");
            if (answer == MessageDialogResult.Negative)
            {
                MainWindow.SessionState.MessageText = "App installation is required to proceed.";
                return;
            }

            Status = "Downloading the app from the TalroNix server...";


            InstallApkResult result = await new InstallApkCommand(MainWindow.SessionState.SelectedDevice.Id, AppEnvironment.AppdataFolderPath) { Progress = this }.Run();

            if (result.Success)
            {
                Status = "Success! We're ready for the next step.";
            }
            else
            {
                reportError("App installation failed", result.Error);
            }
        }



        private void reportError(string summaryText = "", string errorDetails = "")
        {
            MainWindow.SessionState.MessageText = summaryText;
            MainWindow.SessionState.ErrorDetails = errorDetails;
        }



        /// <summary>
        /// Receives progress from the install command; only the number is used, and the text in
        /// each tuple is ignored.
        /// </summary>
        public void Report(Tuple<int, string> value)
        {
            if (value != null)
            {
                Progress = value.Item1;
            }
        }

        /// <summary>
        /// Returns true only when the selected device has no active accounts, read from the device
        /// object already in the session.
        /// </summary>
        public override async Task<bool> OnNextPageClicked()
        {
            if (!MainWindow.SessionState.SelectedDevice.HasActiveAccounts)
            {
                return true;
            }
            return false;
        }
    }
}
