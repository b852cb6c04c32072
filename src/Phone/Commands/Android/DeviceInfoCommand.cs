/*
 * Builds a Device snapshot for one Android device from adb queries run in order on a worker
 * thread. getprop gives the model and manufacturer, dumpsys device_policy sets the supervised
 * flag, and pm path tells whether the locker package is installed. GetAccountsCommand, run
 * synchronously, then tells whether any account is present. The adb serial doubles as the device's
 * serial number.
 */
using DalreTix.Os;
using DalreTix.Phone.Base;
using System;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.Android
{
    class DeviceInfoCommand : Command<Device>
    {
        /// <summary>
        /// Shared with GrantPermissionsCommand and SetDeviceOwnerCommand, which target the same
        /// package.
        /// </summary>
        public const String APK_PACKAGE_NAME = "org.talronix.locker";
        /// <summary>
        /// Keys keep their square brackets because getprop lines are matched on the whole text
        /// before the first colon.
        /// </summary>
        public const String PROP_KEY_DEVICE_NAME = "[ro.product.model]";
        public const String PROP_KEY_DEVICE_MANUFACTURER = "[ro.product.manufacturer]";
        private readonly string deviceId;

        public DeviceInfoCommand(string deviceId)
        {
            this.deviceId = deviceId;
        }

        public override async Task<Device> Run()
        {
            return await Task.Run(() =>
            {
                string name = "";
                string brand = "";
                var isSupervised = false;
                bool isApkInstalled = false;
                bool hasActiveAccounts = false;

                Shell.Run(".\\adb\\adb.exe", $"-s {deviceId} shell getprop", true, (line) =>
                {
                    // Example: "[ro.product.model]: [X100]" gives key [ro.product.model] and value
                    // " [X100]", which the trims reduce to X100; a value containing a colon keeps
                    // only the part before it.
                    var parts = line.Split(':');
                    var key = parts[0];
                    var value = parts.Length > 1 ? parts[1] : "unknown";
                    value = value.TrimStart(' ', '[');
                    value = value.TrimEnd(']');
                    switch (key)
                    {
                        case PROP_KEY_DEVICE_MANUFACTURER:
                        {
                                // Capitalizes the first letter, so example becomes Example.
                                brand = value.Length > 0 ? value[0].ToString().ToUpper() + value.Substring(1) : value;
                                break;
                        }
                        case PROP_KEY_DEVICE_NAME:
                        {
                                name = value;
                                break;
                        }
                    }
                });

                Shell.Run(".\\adb\\adb.exe", $"-s {deviceId} shell dumpsys device_policy", true, (line) =>
                {
                    // Any line containing package= in the device policy dump marks the device
                    // supervised, whichever package it names.
                    if (line.Contains("package="))
                        isSupervised = true;
                });

                Shell.Run(".\\adb\\adb.exe", $"-s {deviceId} shell pm path {APK_PACKAGE_NAME}", true, (line) =>
                {
                    if (line.Contains("package:"))
                        isApkInstalled = true;
                });

                var getAccountsCommand = new GetAccountsCommand(deviceId);
                hasActiveAccounts = getAccountsCommand.Run().GetAwaiter().GetResult().Count > 0;

                return new Device()
                {
                    Id = deviceId,
                    Name = brand + $" ({name})",
                    Type = Device.DeviceType.Android,
                    IsApkInstalled = isApkInstalled,
                    SerialNumber = deviceId,
                    IsFindMyEnabled = false,
                    IsSuperVised = isSupervised,
                    HasActiveAccounts = hasActiveAccounts
                };
            });
        }
    }
}
