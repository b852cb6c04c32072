/*
 * Lists iOS devices attached over USB and builds a Device for each, on a worker thread. go-ios
 * list prints lines in which the first space-separated field is taken as the id and the last as
 * the connection type. Each USB id is then queried in turn with the iOS DeviceInfoCommand, run
 * synchronously. A failure for one device is logged and skipped, so the others still appear.
 */
using DalreTix.Os;
using DalreTix.Phone.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.iOS
{
    class DeviceListCommand : Command<List<Device>>
    {
        private const String CONNECTION_TYPE_USB = "USB";


        public override async Task<List<Device>> Run()
        {
            ReportProgress(0);
            return await Task.Run(() =>
            {
                ReportProgress(40);
                List<Device> deviceList = new List<Device>();
                List<string> deviceIds = new List<string>();

                //get device list
                Shell.Run(".\\go-ios\\go-ios", $"list --nojson --details", true, (line) =>
                {
                    if (line.Contains("ERROR"))
                        Logger.Error(line);
                    else if (line.Contains("WARN"))
                    {
                        //no devices found
                    }
                    else
                    {
                        var parts = line.Split(' ');
                        var id = parts[0];
                        // Example: for "abc123 iPhone 17.0 USB" the id is abc123 and the type USB;
                        // a one-field line gets unknown and is dropped.
                        var connectionType = parts.Length > 1 ? parts[parts.Length-1] : "unknown";
                        if (connectionType.Contains(CONNECTION_TYPE_USB))
                            deviceIds.Add(id);
                    }
                });

                //get device info
                foreach (var deviceId in deviceIds)
                {
                    var getDeviceInfoCommand = new DeviceInfoCommand(deviceId);
                    try
                    {
                        var device = getDeviceInfoCommand.Run().GetAwaiter().GetResult();
                        // Devices whose name contains error: in any case are left out of the list.
                        if (device.Name.ToLower().Contains("error: ") == false)
                            deviceList.Add(device);
                    }
                    catch(Exception e)
                    {
                        Logger.Error($"Error retrieving device info for device {deviceId}: " + e.Message);
                    }
                }
                ReportProgress(100);
                return deviceList;
            });
        }
    }
}
