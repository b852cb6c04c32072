/*
 * Grants the locker package the SYSTEM_ALERT_WINDOW permission through adb pm grant on a worker
 * thread. Success is derived from the error text being empty. An exception is logged and returned
 * as the error rather than thrown.
 */
using DalreTix.Os;
using DalreTix.Phone.Base;
using System;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.Android
{
    struct GrantPermissionsResult
    {
        public string Error { get; set; }
        public bool Success{ get; set; }
    }
    class GrantPermissionsCommand : Command<GrantPermissionsResult>
    {
        private readonly string deviceId;

        public GrantPermissionsCommand(string deviceId)
        {
            this.deviceId = deviceId;
        }

        public override async Task<GrantPermissionsResult> Run()
        {
            return await Task.Run(() =>
            {
                try
                {
                    string errorText = "";
                    // The package name comes from the Android DeviceInfoCommand constant, so
                    // changing it there changes the package granted here.
                    Shell.Run(".\\adb\\adb.exe", $"-s {deviceId} shell pm grant {DeviceInfoCommand.APK_PACKAGE_NAME} android.permission.SYSTEM_ALERT_WINDOW", true, (line) =>
                    {
                        errorText += line + "\n";
                    });
                    return new GrantPermissionsResult() { Error = errorText, Success = errorText.Length == 0 };
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    return new GrantPermissionsResult() { Error = e.Message, Success = false };
                }
            });
        }
    }
}
