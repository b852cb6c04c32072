/*
 * Downloads the locker APK into the given folder as cloudlocker.apk and installs it on an Android
 * device with adb install -r, on a worker thread. Download progress is forwarded to the command's
 * progress report, and the download completes before adb runs. Exceptions are logged and returned
 * as the error rather than thrown.
 */
using DalreTix.Api;
using DalreTix.Os;
using DalreTix.Phone.Base;
using System;
using System.Net;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.Android
{
    struct InstallApkResult
    {
        public string Error { get; set; }
        public bool Success{ get; set; }
    }
    class InstallApkCommand : Command<InstallApkResult>
    {
        private readonly string deviceId;
        private readonly string folderPath;

        public InstallApkCommand(string deviceId, string folderPath)
        {
            this.deviceId = deviceId;
            this.folderPath = folderPath;
        }

        public override async Task<InstallApkResult> Run()
        {
            return await Task.Run(() =>
            {
                try
                {
                    var apkPath = folderPath + $"\\cloudlocker.apk";

                    using (var webClient = new WebClient())
                    {
                        webClient.Proxy = WebRequest.DefaultWebProxy;

                        // The User-Agent comes from ApiClient, while the iOS profile download
                        // sends a fixed string.
                        webClient.Headers.Add("User-Agent", ApiClient.GetUserAgent());
                        webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
                        webClient.DownloadFileTaskAsync(Properties.Settings.Default.ServerUrl + "/cloudlocker/download", apkPath).Wait();
                    }

                    string errorText = "";
                    // -r lets adb replace an already installed copy of the app while keeping its
                    // data.
                    Shell.Run(".\\adb\\adb.exe", $"-s {deviceId} install -r \"{apkPath}\"", true, (line) =>
                    {
                        if (line.Contains("Failure") || line.StartsWith("adb: "))
                            errorText += line + "\n";
                    });
                    return new InstallApkResult() { Error = errorText, Success = errorText.Length == 0 };
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    return new InstallApkResult() { Error = e.Message, Success = false };
                }
            });
        }
        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // The download percentage, 0 to 100, is reported directly, so progress reaches 100
            // when the file is downloaded, before adb install runs.
            ReportProgress(e.ProgressPercentage);
        }
    }
}
