/*
 * Stand-in for adb, which talks to a real Android phone that these machines lack. It answers the
 * calls the app makes from a device state kept in devices.json beside it, and changes that state as
 * a phone would: installing, granting and setting the device owner change what the next calls
 * report, and set-device-owner fails while accounts remain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

class AndroidAccount
{
    public string Name, Type;
}

class AndroidDevice
{
    public string Serial, Model, Manufacturer, DeviceOwner = "";
    public List<AndroidAccount> Accounts = new List<AndroidAccount>();
    public List<string> Packages = new List<string>();
    public List<string> Permissions = new List<string>();
}

static class Program
{
    static readonly string statePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.json");

    static int Main(string[] args)
    {
        var devices = File.Exists(statePath) ? JsonConvert.DeserializeObject<List<AndroidDevice>>(File.ReadAllText(statePath)) : new List<AndroidDevice>();
        if (args[0] == "devices")
        {
            Console.WriteLine("List of devices attached");
            foreach (var d in devices)
                Console.WriteLine(d.Serial + "\tdevice");
            Console.WriteLine();
            return 0;
        }
        var device = args[0] == "-s" ? devices.FirstOrDefault(d => d.Serial == args[1]) : null;
        if (device == null)
        {
            Console.Error.WriteLine("adb: device not found");
            return 1;
        }
        var command = string.Join(" ", args.Skip(2));
        string package = DeviceOwnerPackage(args.Last());
        if (command == "shell getprop")
        {
            Console.WriteLine($"[ro.product.manufacturer]: [{device.Manufacturer}]");
            Console.WriteLine($"[ro.product.model]: [{device.Model}]");
        }
        else if (command == "shell dumpsys device_policy")
        {
            Console.WriteLine("Current Device Policy Manager state:");
            if (device.DeviceOwner.Length > 0)
            {
                Console.WriteLine("  Device Owner:");
                Console.WriteLine($"    admin=ComponentInfo{{{device.DeviceOwner}}}");
                Console.WriteLine($"    package={DeviceOwnerPackage(device.DeviceOwner)}");
            }
        }
        else if (command.StartsWith("shell pm path "))
        {
            if (device.Packages.Contains(package))
                Console.WriteLine($"package:/data/app/{package}/base.apk");
        }
        else if (command == "shell dumpsys account")
        {
            Console.WriteLine($"Accounts: {device.Accounts.Count}");
            foreach (var a in device.Accounts)
                Console.WriteLine($"    Account {{name={a.Name}, type={a.Type}}}");
        }
        else if (command.StartsWith("shell dpm set-device-owner "))
        {
            if (!device.Packages.Contains(package))
                return Fail($"java.lang.IllegalArgumentException: Unknown admin: ComponentInfo{{{args.Last()}}}");
            if (device.Accounts.Count > 0)
                return Fail("java.lang.IllegalStateException: Not allowed to set the device owner because there are already some accounts on the device");
            if (device.DeviceOwner.Length > 0)
                return Fail("java.lang.IllegalStateException: Trying to set the device owner, but device owner is already set.");
            device.DeviceOwner = args.Last();
            Console.WriteLine($"Success: Device owner set to package ComponentInfo{{{device.DeviceOwner}}}");
            Console.WriteLine($"Active admin set to component {{{device.DeviceOwner}}}");
        }
        else if (command.StartsWith("shell pm grant "))
        {
            package = args[args.Length - 2];
            if (!device.Packages.Contains(package))
                return Fail("java.lang.IllegalArgumentException: Unknown package: " + package);
            device.Permissions.Add(package + " " + args.Last());
        }
        else if (args[2] == "install")
        {
            var apk = args.Last().Trim('"');
            apk = File.Exists(apk) ? apk : apk.Replace('\\', Path.DirectorySeparatorChar);
            Console.WriteLine("Performing Streamed Install");
            try
            {
                using (var archive = ZipFile.OpenRead(apk))
                using (var manifest = new StreamReader(archive.GetEntry("AndroidManifest.xml").Open()))
                    device.Packages.Add(Regex.Match(manifest.ReadToEnd(), "package=\"([^\"]+)\"").Groups[1].Value);
            }
            catch (Exception)
            {
                return Fail($"adb: failed to install {apk}: Failure [INSTALL_PARSE_FAILED_NOT_APK]");
            }
            Console.WriteLine("Success");
        }
        else
            return Fail("unknown command: " + command);
        File.WriteAllText(statePath, JsonConvert.SerializeObject(devices, Formatting.Indented));
        return 0;
    }

    static string DeviceOwnerPackage(string component) => component.Split('/')[0];

    static int Fail(string message)
    {
        Console.Error.WriteLine(message);
        Console.Error.WriteLine("\tat com.android.server.devicepolicy.DevicePolicyManagerService.enforceCanSetDeviceOwnerLocked");
        return 255;
    }
}
