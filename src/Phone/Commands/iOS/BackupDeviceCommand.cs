/*
 * Makes a full backup of an iOS device with go-ios into a fresh folder under the app-data folder.
 * Each output line is parsed as a go-ios JSON message; an error-level one is kept as the error, and
 * success needs the message that the backup is complete.
 */
using DalreTix.Os;
using DalreTix.Phone.Base;
using System.IO;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.iOS
{
    struct BackupResult
    {
        public string Error { get; set; }
        public bool Success { get; set; }
        public string BackupPath { get; set; }
    }
    class BackupDeviceCommand : Command<BackupResult>
    {
        private readonly string deviceId;

        public BackupDeviceCommand(string deviceId)
        {
            this.deviceId = deviceId;
        }

        public override async Task<BackupResult> Run()
        {
            ReportProgress(0);
            return await Task.Run(() =>
            {
                string error = "";
                bool success = false;
                var backupPath = Path.Combine(AppEnvironment.AppdataFolderPath, "backup");
                if (Directory.Exists(backupPath))
                    Directory.Delete(backupPath, true);
                Directory.CreateDirectory(backupPath);

                Shell.Run(".\\go-ios\\go-ios.exe", $"--udid={deviceId} backup --full --target=\"{backupPath}\"", true, (line) =>
                {
                    var message = GoIosJsonMessage.FromJson(line);
                    if (message.IsError)
                    {
                        Logger.Error(message.msg);
                        error = message.msg;
                    }
                    else if (message.msg.ToLower().Contains("backup complete"))
                        success = true;
                });
                ReportProgress(100);
                return new BackupResult() { Error = error, Success = success, BackupPath = backupPath };
            });
        }
    }
}
