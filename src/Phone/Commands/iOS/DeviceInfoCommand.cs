/*
 * Builds a Device snapshot for one iOS device from several go-ios queries run in order on a worker
 * thread. The cloudconfig query sets the supervision flag and organization name, and info is then
 * parsed as JSON. The Find My and backup-encryption lockdown queries run only when the device
 * counts as paired and info parsed. Otherwise the device is returned with the name Unknown and
 * default fields. IsPaired starts true and turns false only on one specific StartSession failure
 * line.
 */
using DalreTix.Os;
using DalreTix.Phone.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace DalreTix.Phone.Commands.iOS
{
    class DeviceInfoCommand : Command<Device>
    {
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
                bool isSupervised = false;
                Device.DeviceType type = Device.DeviceType.iPhone;
                string serialNumber = "";
                bool isFindMyEnabled = false;

                string osVersion = "";
                bool isPaired = true;
                string error = "";
                string supervisedOrganization = "";
                bool isEncrypted = false;

                Shell.Run(".\\go-ios\\go-ios.exe", $"--udid={this.deviceId} prepare cloudconfig", true, (isSupervisedOutput) =>
                {
                    // Both values are reassigned on every line the callback gets, and the check
                    // needs the exact compact text "IsSupervised":true, including its trailing
                    // comma.
                    isSupervised = isSupervisedOutput.Contains("\"IsSupervised\":true,");
                    var organizationSearchString = "\"OrganizationName\":";
                    // Takes the text after "OrganizationName": up to the next comma and trims
                    // quotes and spaces, so ..."OrganizationName":"Example Org","x":1 yields
                    // Example Org; a name containing a comma is cut at it.
                    supervisedOrganization = isSupervisedOutput.Contains(organizationSearchString) == true ? 
                    isSupervisedOutput.Substring(isSupervisedOutput.IndexOf(organizationSearchString) + organizationSearchString.Length).Split(',')[0].Trim('"', ' ') 
                    : "";
                });

                JObject deviceInfo = null;
                
                Shell.Run(".\\go-ios\\go-ios.exe", $"--udid={deviceId} info", true, (deviceClassOutput) =>
                {
                    // This exact failure text marks the device unpaired, and returning here leaves
                    // deviceInfo null, so the later queries are skipped.
                    if (deviceClassOutput.Contains("StartSession failed: {EnableSessionSSL:false Request: SessionID: Error:}"))
                    {
                        isPaired = false;
                        return;
                    }
                    // Lines with uppercase ERROR are ignored; a line that carries DeviceClass is
                    // parsed as the info JSON.
                    if (deviceClassOutput.Contains("ERROR") == false && deviceClassOutput.Contains("\"DeviceClass\""))
                        deviceInfo = JObject.Parse(deviceClassOutput);
                });

                if (isPaired == true && deviceInfo != null)
                {
                    // Any DeviceClass without "phone" in it is treated as iPad; the default set
                    // above is iPhone.
                    if (deviceInfo["DeviceClass"].ToString().ToLower().Contains("phone") == false)
                        type = Device.DeviceType.iPad;

                    name = deviceInfo["DeviceName"].ToString();
                    serialNumber = deviceInfo["SerialNumber"].ToString();

                    Shell.Run(".\\go-ios\\go-ios.exe", $"--udid={deviceId} lockdown get IsAssociated --domain com.apple.fmip", true, (isFindMyOutput) =>
                    {
                        // Output with WARNING: leaves the flag as it was; otherwise the flag
                        // follows whether the line contains true in any case.
                        if (isFindMyOutput.Contains("WARNING:") == false)
                            isFindMyEnabled = isFindMyOutput.ToLower().Contains("true");
                    });

                    osVersion = deviceInfo["ProductVersion"].ToString();

                    Shell.Run(".\\go-ios\\go-ios.exe", $"--udid={deviceId} lockdown get WillEncrypt --domain com.apple.mobile.backup", true, (isEncryptedOutput) =>
                    {
                        if (isEncryptedOutput.Contains("WARNING:") == false)
                            isEncrypted = isEncryptedOutput.ToLower().Contains("true");
                    });


                }
                else
                {
                    // An unpaired or unreadable device still gets an entry, with Id, IsPaired and
                    // the cloudconfig results filled in.
                    name = "Unknown";
                }


                return new Device()
                {
                    Id = deviceId,
                    Name = name,
                    Type = type,
                    IsSuperVised = isSupervised,
                    SerialNumber = serialNumber,
                    IsFindMyEnabled = isFindMyEnabled,
                    OsVersion = osVersion,
                    IsPaired = isPaired,
                    IsEncrypted = isEncrypted,
                    Error = error,
                    OrganizationName = supervisedOrganization
                };
            });
        }
    }
}
