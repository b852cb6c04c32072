/*
 * Erases an iOS device with go-ios erase --force on a worker thread and reports whether go-ios
 * announced the reboot. Each output line is parsed as a go-ios JSON message. An error-level
 * message is logged and kept as the result's error, and success needs a message containing the
 * rebooting text.
 */
using DalreTix.Os;
using DalreTix.Phone.Base;
using System;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.iOS
{

    struct ResetDeviceResult
    {
        public string Error { get; set; }
        public bool Success { get; set; }
    }
    class ResetDeviceCommand : Command<ResetDeviceResult>
    {
        public string DeviceId { get; }

        public ResetDeviceCommand(string deviceId)
        {
            DeviceId = deviceId;
        }

        public override async Task<ResetDeviceResult> Run()
        {
            ReportProgress(0);
            return await Task.Run(() =>
            {
                ReportProgress(40);
                string error = "";
                bool success = false;

                // The executable path here is relative to the current working directory, while the
                // supervise command builds its path from the entry assembly's folder.
                Shell.Run(".\\go-ios\\go-ios", $"erase --force --udid=\"{DeviceId}\"", true, (line) =>
                {
                    var message = GoIosJsonMessage.FromJson(line);
                    if (message.IsError)
                    {
                        Logger.Error(message.msg);
                        // Only the latest error message is kept; each new one replaces the
                        // previous.
                        error = message.msg;
                        return;
                    }

                    if (message.msg.ToLower().Contains("device should be rebooting now"))
                        success = true;
                });
                ReportProgress(100);

                return new ResetDeviceResult() { Error = error, Success = success };
            });
        }
    }
}
