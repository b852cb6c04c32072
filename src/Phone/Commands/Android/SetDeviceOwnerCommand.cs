/*
 * Makes an admin receiver the device owner through adb dpm set-device-owner on a worker thread.
 * Output lines before a line with Success: are collected in Details, and lines after it are
 * ignored. The Error property extracts the text after Exception: up to the next line break, so
 * callers get a one-line reason while Details keeps the full output.
 */
using DalreTix.Os;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.Android
{
    struct SetDeviceOwnerResult
    {
        public string Error
        {
            get
            {
                if (Details.Contains("Exception:"))
                {
                    // Example: Details "java.lang.IllegalStateException: Not allowed\n..." gives "
                    // Not allowed", keeping the leading space.
                    var errorStart = Details.IndexOf("Exception:") + "Exception:".Length;
                    var errorCharLast = Details.IndexOf("\n", errorStart);
                    return Details.Substring(errorStart, errorCharLast - errorStart);
                }
                else
                    return Details;
            }
        }
        public string Details { get; set; }
        public bool Success{ get; set; }
    }
    class SetDeviceOwnerCommand : Command<SetDeviceOwnerResult>
    {
        /// <summary>
        /// The package constant and the receiver class joined by a slash, the component form dpm
        /// takes.
        /// </summary>
        public const string DEFAULT_COMPONENT_NAME = DeviceInfoCommand.APK_PACKAGE_NAME + "/net.mobifilter.mobilocker.admin.MLDeviceAdminReceiver";
        private readonly string deviceId;
        private readonly string componentName;

        public SetDeviceOwnerCommand(string deviceId) : this(deviceId, DEFAULT_COMPONENT_NAME)
        {
        }

        public SetDeviceOwnerCommand(string deviceId, string componentName)
        {
            this.deviceId = deviceId;
            this.componentName = componentName;
        }

        public override async Task<SetDeviceOwnerResult> Run()
        {
            ReportProgress(0);
            return await Task.Run(() =>
            {
                ReportProgress(40);
                // result is a struct, but the lambda captures the variable itself, so its writes
                // to Success and Details are visible after Shell.Run returns.
                var result = new SetDeviceOwnerResult() { Success = false };
                Shell.Run(".\\adb\\adb.exe", $"-s {deviceId} shell dpm set-device-owner {componentName}", true, (line) =>
                {
                    if (line.Contains("Success:"))
                    {
                        result.Success = true;
                        return;
                    }
                    else if(result.Success == false)
                        result.Details += line + "\n";
                });

                if (result.Success == false)
                {
                    Logger.Error("Can't supervise the device.");
                    Logger.Error(result.Details);
                }
                ReportProgress(100);
                return result;
            });
        }
    }
}
