/*
 * Downloads a configuration profile into the given folder as config.mobileconfig and installs it
 * on an iOS device with go-ios profile add, all on a worker thread. A blocking Wait makes the
 * download finish before the install starts. Install output is scanned for failure phrases. An
 * exception from the download or install is returned as the error rather than thrown.
 */
using DalreTix.Os;
using DalreTix.Phone.Base;
using System;
using System.Net;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.iOS
{
    struct InstallMobileConfigResult
    {
        public string Error { get; set; }
        public bool Success{ get; set; }
    }
    class InstallMobileConfigCommand : Command<InstallMobileConfigResult>
    {
        private readonly string deviceId;
        private readonly string folderPath;

        public InstallMobileConfigCommand(string deviceId, string folderPath)
        {
            this.deviceId = deviceId;
            this.folderPath = folderPath;
        }

        public override async Task<InstallMobileConfigResult> Run()
        {
            return await Task.Run(() =>
            {
                try
                {
                    var configPath = folderPath + $"\\config.mobileconfig";

                    using (var webClient = new WebClient())
                    {
                        webClient.Proxy = WebRequest.DefaultWebProxy;

                        webClient.Headers.Add("User-Agent", "SuperVisor-Win");
                        // Wait blocks the worker thread until the file is written; a failed
                        // download arrives as an AggregateException, so the catch below returns
                        // that wrapper's message.
                        webClient.DownloadFileTaskAsync(Properties.Settings.Default.ServerUrl + "/mdm/AirWatch-BusinessProxy-iOS.mobileconfig", configPath).Wait();
                    }

                    string errorText = "";
                    Shell.Run(".\\go-ios\\go-ios.exe", $"--udid={deviceId} profile add \"{configPath}\"", true, (installProfileOutput) =>
                    {
                        // Three phrases, compared lowercase, count as failure and set one fixed
                        // error text; Success is then derived from that text being empty.
                        if (installProfileOutput.ToLower().Contains("could not") || installProfileOutput.ToLower().Contains("no device found") || installProfileOutput.ToLower().Contains("failed adding profile"))
                        {
                            errorText = "Failed adding profile";
                        }
                    });
                    return new InstallMobileConfigResult() { Error = errorText, Success = errorText.Length == 0 };
                }
                catch (Exception e)
                {
                    return new InstallMobileConfigResult() { Error = e.Message, Success = false };
                }
            });
        }
    }
}
