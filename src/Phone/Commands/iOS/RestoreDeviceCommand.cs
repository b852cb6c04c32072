/*
 * Restores a backup folder to an iOS device with go-ios. Each output line is parsed as a go-ios
 * JSON message; an error-level one is kept as the error, and success needs the message that the
 * restore is complete.
 */
using DalreTix.Os;
using DalreTix.Phone.Base;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.iOS
{
    struct RestoreResult
    {
        public string Error { get; set; }
        public bool Success { get; set; }
    }
    class RestoreDeviceCommand : Command<RestoreResult>
    {
        private readonly string deviceId;
        private readonly string backupPath;

        public RestoreDeviceCommand(string deviceId, string backupPath)
        {
            this.deviceId = deviceId;
            this.backupPath = backupPath;
        }

        public override async Task<RestoreResult> Run()
        {
            ReportProgress(0);
            return await Task.Run(() =>
            {
                string error = "";
                bool success = false;
                Shell.Run(".\\go-ios\\go-ios.exe", $"--udid={deviceId} restore --source=\"{backupPath}\"", true, (line) =>
                {
                    var message = GoIosJsonMessage.FromJson(line);
                    if (message.IsError)
                    {
                        Logger.Error(message.msg);
                        error = message.msg;
                    }
                    else if (message.msg.ToLower().Contains("restore complete"))
                        success = true;
                });
                ReportProgress(100);
                return new RestoreResult() { Error = error, Success = success };
            });
        }
    }
}
