/*
 * Supervises an iOS phone by the backup route: it checks connectivity, subscription and
 * registration with the account, makes a backup, patches it, restores it to the phone and then
 * waits for pairing and activation. Each stage moves the web page's step marker, and a failure
 * sends the user to the error page with a message. The backup folder is deleted once the patch and
 * restore attempt ends, whatever the outcome.
 */
using DalreTix.Api;
using DalreTix.Api.Response;
using DalreTix.Os;
using DalreTix.Phone.Commands.iOS;
using DalreTix.Ui.Views.Models.Generic;
using DalreTix.Ui.Views.Wizard;
using System.IO;

namespace DalreTix.Ui.Views.Models.iOS
{
    class SupervisingIos26ProgressViewModel : BaseIosSupervisingProgressViewModel
    {
        /// <summary>
        /// Steps of the process, starting at 0th index. Zero-base index referer used in JavaScript to update "device-list" web-component
        /// </summary>
        private enum Steps
        {
            RegisterDevice,
            Backup,
            SuperviseAndRestore
        };

        public SupervisingIos26ProgressViewModel(WebViewModelConfig config) : base(config)
        {
        }

        public override async void StartSupervising()
        {

            Logger.Info("Supervising device: " + MainWindow.SessionState.SelectedDevice.Id + " (" + MainWindow.SessionState.SelectedDevice.Name + ")");


            ReportStep((int)Steps.RegisterDevice);

            // Connectivity is checked before any server call so an offline machine gets the
            // dedicated no-connection page.
            if (!await ApiClient.CheckConnection())
            {
                MainWindow.ShowErrorPage(PageTags.ERROR_NO_INTERNET_CONNECTION);
                return;
            }


            RetrieveTokenResponse retrieveTokenResponse = await ApiClient.CheckSubscription();
            // A null response means the check itself failed, as distinct from an account without
            // subscriptions.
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
            // Registration must succeed before the backup, so nothing is done to a phone that
            // wasn't added to the account.
            bool successPutSerialNumberResult = await ApiClient.TryPutSerialNumber(MainWindow.SessionState.SelectedDevice, MainWindow.SessionState.FirstName, MainWindow.SessionState.LastName);
            if (successPutSerialNumberResult == false)
            {
                ReportErrorAndGoNext("Couldn't register the device.", "The device wasn't added to this account, so supervision didn't start.");
                return;
            }

            ReportStep((int)Steps.Backup);
            BackupDeviceCommand backupCommand = new BackupDeviceCommand(MainWindow.SessionState.SelectedDevice.Id);
            BackupResult backupResult = await backupCommand.Run();
            if (!backupResult.Success)
            {
                ReportErrorAndGoNext("Error making backup. Check your device connection and pairing.", backupResult.Error);
                return;
            }
            if (backupResult.Success)
            {
                // The try covers patch and restore, so the finally deletes the backup folder on
                // success, on failure and on an exception.
                try
                {
                    ReportStep((int)Steps.SuperviseAndRestore);
                    Logger.Info("Backup is created in " + backupResult.BackupPath);
                    // The restore below reads from the same path, so it sends the files as this
                    // patch left them.
                    PatchBackupCommand patchCommand = new PatchBackupCommand(backupResult.BackupPath, true);
                    bool patchResult = await patchCommand.Run();
                    Logger.Info("Patch result is " + patchResult.ToString());
                    if (patchResult)
                    {
                        RestoreDeviceCommand restoreCommand = new RestoreDeviceCommand(MainWindow.SessionState.SelectedDevice.Id, backupResult.BackupPath);
                        RestoreResult restoreResult = await restoreCommand.Run();
                        Logger.Info("Restore result is " + restoreResult.Success + " err: " + restoreResult.Error);
                        if (restoreResult.Success)
                        {
                            // With maxAttempts 1, each wait allows up to 3 tries over about 30 s;
                            // activation's result is ignored, and the wizard moves on even when
                            // pairing fails.
                            bool paired = await WaitOnline(ActivateVerb.Pair, 1);
                            if (paired)
                            {
                                await WaitOnline(ActivateVerb.Activate, 1);
                            }
                            ReportErrorAndGoNext("", "");
                        }
                        else
                        {
                            ReportErrorAndGoNext("Couldn't restore the device.", restoreResult.Error);
                        }
                    }
                    else
                    {
                        ReportErrorAndGoNext("Couldn't supervise the device.", "Can't patch backup files");
                    }
                }
                finally
                {
                    //file cleanup
                    CleanBackupFolder(backupResult.BackupPath);
                }
            }
        }

        private void CleanBackupFolder(string path)
        {
           
            // Recursive delete removes the whole backup tree; an error here propagates out of the
            // finally.
            Directory.Delete(path, true);
        }
    }
}
