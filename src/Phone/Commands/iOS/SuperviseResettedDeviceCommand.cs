/*
 * Supervises a freshly erased iOS device by running go-ios twice on a worker thread. First it asks
 * go-ios to create a supervision certificate. Then it runs prepare against the device with a long
 * list of setup panes to skip, the certificate file .\supervision-cert.der and an organization
 * name. Both runs get the app-data folder as baseDir, so the create-cert step and the prepare step
 * that reads the certificate share one folder. Lines containing error in any case are logged and
 * collected from both runs, while success comes only from the second run.
 */
using DalreTix.Os;
using System;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.iOS
{
    struct SuperviseResettedDeviceCommandResult
    {
        public string Error { get; set; }
        public bool Success { get; set; }
    }
    class SuperviseResettedDeviceCommand : Command<SuperviseResettedDeviceCommandResult>
    {
        public string DeviceId { get; }
        public SuperviseResettedDeviceCommand(string deviceId)
        {
            DeviceId = deviceId;
        }

        public override async Task<SuperviseResettedDeviceCommandResult> Run()
        {
            ReportProgress(0);
            return await Task.Run(() => 
            {
                string error = "";
                bool success = false;

                // go-ios is located beside the entry assembly rather than through the working
                // directory, so the path holds whatever folder the process was started from.
                var executableDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);

                // create-cert runs first; an error line here is collected but does not stop the
                // prepare run below.
                Shell.Run(executableDir+"\\go-ios\\go-ios.exe", "prepare create-cert", true, (line) => {
                    if (line.ToLower().Contains("error")) {
                        Logger.Error(line);
                        error += line + "\n";
                    }
                }, baseDir: AppEnvironment.AppdataFolderPath);

                // A line containing "ok" in quotes sets success, and a later error line does not
                // clear it, so the result can carry both an error text and Success true.
                Shell.Run(executableDir + "\\go-ios\\go-ios.exe", $"--udid={DeviceId} prepare --skip=Accessibility --skip=AccessibilityAppearance --skip=ActionButton --skip=AgeAssurance --skip=AgeBasedSafetySettings --skip=Android --skip=Appearance --skip=AppStore --skip=Avatar --skip=CameraButton --skip=CloudStorage --skip=DeviceProtection --skip=DeviceToDeviceMigration --skip=Diagnostics --skip=Display --skip=EnableLockdownMode --skip=ExpressLanguage --skip=FileVault --skip=iCloudDiagnostics --skip=iCloudStorage --skip=iMessageAndFaceTime --skip=IntendedUser --skip=Intelligence --skip=Keyboard --skip=Language --skip=LanguageAndLocale --skip=Location --skip=LockdownMode --skip=MessagingActivationUsingPhoneNumber --skip=Multitasking --skip=OSShowCase --skip=PreferredLanguage --skip=Privacy --skip=Region --skip=Registration --skip=RestoreCompleted --skip=Safety --skip=SafetyAndHandling --skip=ScreenSaver --skip=ScreenTime --skip=SIMSetup --skip=Siri --skip=SoftwareUpdate --skip=SpokenLanguage --skip=TapToSetup --skip=TermsOfAddress --skip=Tips --skip=Tone --skip=TOS --skip=TouchID --skip=TrueToneDisplay --skip=TVHomeScreenSync --skip=TVProviderSignIn --skip=TVRoom --skip=UnlockWithWatch --skip=UpdateCompleted --skip=Wallpaper --skip=WatchMigration --skip=WebContentFiltering --skip=Welcome --skip=DisplayTone --skip=HomeButtonSensitivity --skip=OnBoarding --skip=Zoom --certfile=.\\supervision-cert.der --orgname=\"TalroNix\"", true, (line) => {
                    var lowered = line.ToLower();
                    if (lowered.Contains("error"))
                    {
                        Logger.Error(line);
                        error += line + "\n";
                    }
                    else if (lowered.Contains("\"ok\""))
                    {
                        success = true;
                    }
                }, baseDir: AppEnvironment.AppdataFolderPath);

                ReportProgress(100);

                return new SuperviseResettedDeviceCommandResult() { Error = error, Success = success };
            });
        }
    }
}
