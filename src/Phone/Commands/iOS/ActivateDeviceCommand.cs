/*
 * Pairs or activates an iOS device with one go-ios run chosen by the verb, on a worker thread.
 * Lines containing error in any case are logged and appended to the error text. A line with one of
 * three success phrases sets success. The two are tracked separately, so one run can set both.
 */
using DalreTix.Os;
using System;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.iOS
{
    enum ActivateVerb
    {
        Pair, Activate
    }
    struct ActivateDeviceCommandResult
    {
        public string Error { get; set; }
        public bool Success { get; set; }
    }
    class ActivateDeviceCommand : Command<ActivateDeviceCommandResult>
    {
        static string PAIR_DEVICE_COMMAND = "pair";
        static string ACTIVATE_DEVICE_COMMAND = "activate";
        public string DeviceId { get; }
        public ActivateVerb Verb { get; }

        public ActivateDeviceCommand(string deviceId, ActivateVerb verb)
        {
            DeviceId = deviceId;
            Verb = verb;
        }

        public override async Task<ActivateDeviceCommandResult> Run()
        {
            ReportProgress(0);
            return await Task.Run(() =>
            {
                string error = "";
                bool success = false;

                // Pair maps to the pair subcommand, and every other ActivateVerb value maps to
                // activate.
                string command = Verb == ActivateVerb.Pair ? PAIR_DEVICE_COMMAND : ACTIVATE_DEVICE_COMMAND;

                Shell.Run(".\\go-ios\\go-ios.exe", $"--udid={DeviceId} {command}", true, (line) =>
                {
                    string lowerCaseLine = line.ToLower();
                    // Error is tested first, so a line that contains both error and a success
                    // phrase counts only as an error.
                    if (lowerCaseLine.Contains("error"))
                    {
                        Logger.Error(line);
                        error += line + "\n";
                    }
                    else if(lowerCaseLine.Contains("device successfully activated") || lowerCaseLine.Contains("the device is already activated") || lowerCaseLine.Contains("successfully paired"))
                    {
                        success = true;
                    }


                });

                ReportProgress(100);

                return new ActivateDeviceCommandResult() {Error = error, Success = success};
            });
        }
    }
}
