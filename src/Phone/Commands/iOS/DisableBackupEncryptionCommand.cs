/*
 * Turns off backup encryption on an iOS device with go-ios, which needs the backup password. Each
 * output line is parsed as a go-ios JSON message; an error-level one is kept as the error, and
 * success needs the message that encryption is off.
 */
using DalreTix.Os;
using DalreTix.Phone.Base;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.iOS
{
    struct DisableBackupEncryptionResult
    {
        public string Error { get; set; }
        public bool Success { get; set; }
    }
    class DisableBackupEncryptionCommand : Command<DisableBackupEncryptionResult>
    {
        private readonly string deviceId;
        private readonly string password;

        public DisableBackupEncryptionCommand(string deviceId, string password)
        {
            this.deviceId = deviceId;
            this.password = password;
        }

        public override async Task<DisableBackupEncryptionResult> Run()
        {
            ReportProgress(0);
            return await Task.Run(() =>
            {
                string error = "";
                bool success = false;
                Shell.Run(".\\go-ios\\go-ios.exe", $"--udid={deviceId} encryption off --password=\"{password}\"", true, (line) =>
                {
                    var message = GoIosJsonMessage.FromJson(line);
                    if (message.IsError)
                    {
                        Logger.Error(message.msg);
                        error = message.msg;
                    }
                    else if (message.msg.ToLower().Contains("encryption disabled"))
                        success = true;
                });
                ReportProgress(100);
                return new DisableBackupEncryptionResult() { Error = error, Success = success };
            });
        }
    }
}
