/*
 * Shared base for iOS supervision pages: loading the view starts the subclass's process, steps go
 * to the page as setStep calls, a polling helper waits for the phone to respond after restore or
 * reset, and one exit helper picks the error page or the next page.
 */
using System;
using DalreTix.Api;
using DalreTix.Phone.Commands.iOS;
using DalreTix.Ui.Views.Models.Generic;
using System.Threading.Tasks;
using NLog;

using DalreTix.Os;
using DalreTix.Ui.Views.Wizard;

namespace DalreTix.Ui.Views.Models.iOS
{
    abstract class BaseIosSupervisingProgressViewModel : DefaultWebViewModel
    {
        public BaseIosSupervisingProgressViewModel(WebViewModelConfig config) : base(config)
        {
        }

        protected override void OnViewLoadedInternal()
        {
            StartSupervising();
        }
        protected  void ReportStep(int step)
        {
            ExecuteScriptAsync($"setStep('{step}');");
        }
        /// <summary>
        /// Waits 10 s, runs the command, then retries every 10 s while it fails and the counter is
        /// at least zero: maxAttempts 1 allows 3 runs over about 30 s, the default 100 allows 102
        /// runs over about 17 minutes.
        /// </summary>
        protected async Task<bool> WaitOnline(ActivateVerb verb, int maxAttempts=100)
        {
            await Task.Delay(TimeSpan.FromSeconds(10));
            int attempts = maxAttempts;
            ActivateDeviceCommand activateCommand = new ActivateDeviceCommand(MainWindow.SessionState.SelectedDevice.Id, verb);
            ActivateDeviceCommandResult activateResult = await activateCommand.Run();

            while (!activateResult.Success && attempts >= 0)
            {
                await Task.Delay(TimeSpan.FromSeconds(10));
                activateResult = await activateCommand.Run();
                attempts--;
            }

            return activateResult.Success;
        }
        /// <summary>
        /// A non-empty summary means failure and shows the error page; an empty one moves on.
        /// </summary>
        protected async void ReportErrorAndGoNext(string summaryText = "", string errorDetails = "")
        {

            if (summaryText != "")
            {
                MainWindow.SessionState.MessageText = summaryText;
                MainWindow.SessionState.ErrorDetails = errorDetails;
                MainWindow.ShowErrorPage(PageTags.ERROR_SOMETHING_WRONG);

            }
            else
            {
                MainWindow.SessionState.MessageText = summaryText;
                MainWindow.SessionState.ErrorDetails = errorDetails;
                MainWindow.ShowNextPage();
            }
        }

        public abstract void StartSupervising();
    }
}
