/*
 * Lists Android devices from adb devices on a worker thread and builds a Device for each with the
 * Android DeviceInfoCommand. The queries run synchronously, one after another. The header and
 * empty lines are skipped. Every other line with exactly two tab-separated fields contributes its
 * first field as the id, whatever state the second shows.
 */
using DalreTix.Os;
using DalreTix.Phone.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.Android
{
    class DeviceListCommand : Command<List<Device>>
    {

        public override async Task<List<Device>> Run()
        {
            ReportProgress(0);
            return await Task.Run(() =>
            {
                ReportProgress(40);
                List<Device> deviceList = new List<Device>();
                List<string> deviceIds = new List<string>();
                Shell.Run(".\\adb\\adb.exe", "devices", true, (line) =>
                {
                    if (line.Contains("List of devices attached") || line.Length == 0)
                        return;

                    var parts = line.Split('\t');
                    if (parts.Length == 2)
                    {
                        var id = parts[0];
                        deviceIds.Add(id);
                    }
                });

                foreach (var deviceId in deviceIds)
                {
                    // Each device's query finishes before the next one starts.
                    var device = new DeviceInfoCommand(deviceId).Run().GetAwaiter().GetResult();
                    Logger.Info("Device found: " + device.Name);
                    deviceList.Add(device);
                }
                ReportProgress(100);
                return deviceList;
            });
        }
    }
}
