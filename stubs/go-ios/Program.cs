/*
 * Stand-in for the go-ios tool, which talks to a real iPhone that these machines lack. It answers
 * the calls the app makes from a device state kept in devices.json beside it, and changes that
 * state as a phone would: erase, restore, prepare and encryption off change what list and info
 * report next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;

class IosDevice
{
    public string Udid, DeviceName, DeviceClass = "iPhone", SerialNumber, ProductVersion, OrganizationName = "", BackupPassword = "";
    public bool Paired = true, Activated = true, SetupDone = true, Supervised, FindMy, WillEncrypt;
    public List<string> Profiles = new List<string>();
}

static class Program
{
    const string CLOUD_CONFIGURATION_FILE = "SysSharedContainerDomain-systemgroup.com.apple.configurationprofiles-Library/ConfigurationProfiles/CloudConfigurationDetails.plist";
    static readonly string statePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.json");

    static void Log(string level, string msg) => Console.WriteLine(JsonConvert.SerializeObject(new { level, msg }));

    static string LocalPath(string path) => path.Replace('\\', Path.DirectorySeparatorChar);

    static string FileId(string name)
    {
        using (var sha1 = SHA1.Create())
            return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(name)).Select(b => b.ToString("x2")));
    }

    static void CreateCertificate()
    {
        using (var rsa = RSA.Create(2048))
        {
            var request = new CertificateRequest("CN=Supervision", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var cert = request.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddYears(10));
            File.WriteAllBytes("supervision-cert.der", cert.Export(X509ContentType.Cert));
            File.WriteAllBytes("supervision-private-key.pfx", cert.Export(X509ContentType.Pfx));
        }
    }

    static int Main(string[] args)
    {
        var options = new Dictionary<string, string>();
        foreach (var a in args.Where(a => a.StartsWith("--") && a.Contains("=")))
            options[a.Substring(2, a.IndexOf('=') - 2)] = a.Substring(a.IndexOf('=') + 1).Trim('"');
        var words = args.Where(a => !a.StartsWith("--")).ToList();
        var command = string.Join(" ", words.Take(2));
        var devices = File.Exists(statePath) ? JsonConvert.DeserializeObject<List<IosDevice>>(File.ReadAllText(statePath)) : new List<IosDevice>();

        if (command == "list")
        {
            if (devices.Count == 0)
                Console.WriteLine("WARN no devices found");
            foreach (var d in devices)
                Console.WriteLine($"{d.Udid} {d.DeviceName} {d.ProductVersion} USB");
            return 0;
        }
        if (command == "tunnel start")
        {
            Console.WriteLine("tunnel started");
            Console.In.ReadToEnd();
            return 0;
        }
        if (command == "prepare create-cert")
        {
            try
            {
                CreateCertificate();
            }
            catch (TypeLoadException)
            {
                // Mono has no CertificateRequest; openssl makes the same self-signed certificate.
                System.Diagnostics.Process.Start("openssl", "req -x509 -newkey rsa:2048 -nodes -subj /CN=Supervision -keyout supervision-private-key.pem -outform der -out supervision-cert.der").WaitForExit();
            }
            Log("info", "certificate created");
            return 0;
        }

        options.TryGetValue("udid", out var udid);
        var device = devices.FirstOrDefault(d => d.Udid == udid);
        if (device == null)
        {
            Log("error", "no device found: " + udid);
            return 1;
        }
        switch (words.FirstOrDefault())
        {
            case "info":
                if (!device.Paired)
                {
                    Console.WriteLine("StartSession failed: {EnableSessionSSL:false Request: SessionID: Error:}");
                    return 1;
                }
                if (!device.Activated)
                    Console.WriteLine("WARN device is not activated");
                Console.WriteLine(JsonConvert.SerializeObject(new { device.DeviceClass, device.DeviceName, device.SerialNumber, device.ProductVersion, UniqueDeviceID = device.Udid }));
                return 0;
            case "lockdown":
                Console.WriteLine(words[2] == "IsAssociated" ? (device.FindMy ? "true" : "false") : (device.WillEncrypt ? "true" : "false"));
                return 0;
            case "pair":
                device.Paired = true;
                Log("info", "successfully paired");
                break;
            case "activate":
                Log("info", device.Activated ? "the device is already activated" : "device successfully activated");
                device.Activated = true;
                break;
            case "erase":
                devices[devices.IndexOf(device)] = new IosDevice { Udid = device.Udid, DeviceName = "iPhone", DeviceClass = device.DeviceClass, SerialNumber = device.SerialNumber, ProductVersion = device.ProductVersion, Activated = false, SetupDone = false };
                Log("info", "device should be rebooting now. You can check the status by running 'ios info'");
                break;
            case "prepare":
                if (words.Count > 1 && words[1] == "cloudconfig")
                {
                    Console.WriteLine(JsonConvert.SerializeObject(new { IsSupervised = device.Supervised, device.OrganizationName, ConfigurationWasApplied = device.Supervised }));
                    return 0;
                }
                if (device.SetupDone || !device.Activated)
                {
                    Log("error", "device is not waiting in the setup assistant");
                    return 1;
                }
                if (!File.Exists(LocalPath(options["certfile"])))
                {
                    Log("error", "certificate file not found");
                    return 1;
                }
                device.Supervised = true;
                device.OrganizationName = options["orgname"];
                device.SetupDone = true;
                Log("info", "ok");
                break;
            case "encryption":
                if (!options.TryGetValue("password", out var password) || password != device.BackupPassword)
                {
                    Log("error", "wrong backup password");
                    return 1;
                }
                device.WillEncrypt = false;
                Log("info", "backup encryption disabled");
                break;
            case "backup":
                if (device.WillEncrypt)
                {
                    Log("error", "backup encryption is on");
                    return 1;
                }
                var id = FileId(CLOUD_CONFIGURATION_FILE);
                var folder = Path.Combine(LocalPath(options["target"]), device.Udid, id.Substring(0, 2));
                Directory.CreateDirectory(folder);
                new XDocument(new XElement("plist", new XElement("dict",
                    new XElement("key", "IsSupervised"), new XElement(device.Supervised ? "true" : "false"),
                    new XElement("key", "OrganizationName"), new XElement("string", device.OrganizationName)))).Save(Path.Combine(folder, id));
                Log("info", "backup complete");
                break;
            case "restore":
                var file = Directory.GetFiles(LocalPath(options["source"]), FileId(CLOUD_CONFIGURATION_FILE), SearchOption.AllDirectories).FirstOrDefault();
                if (file == null)
                {
                    Log("error", "backup not found");
                    return 1;
                }
                var values = XDocument.Load(file).Root.Element("dict").Elements("key").ToDictionary(k => k.Value, k => (XElement)k.NextNode);
                device.Supervised = values["IsSupervised"].Name == "true";
                device.OrganizationName = values["OrganizationName"].Value;
                device.Paired = false;
                device.Activated = false;
                Log("info", "restore complete, device is rebooting");
                break;
            case "profile":
                var profile = File.Exists(words[2]) ? words[2] : LocalPath(words[2]);
                if (!File.Exists(profile))
                {
                    Console.WriteLine("could not read profile " + profile);
                    return 1;
                }
                device.Profiles.Add(XDocument.Load(File.OpenRead(profile)).Descendants("string").First().Value);
                Log("info", "profile installed");
                break;
            default:
                Log("error", "unknown command " + string.Join(" ", args));
                return 1;
        }
        File.WriteAllText(statePath, JsonConvert.SerializeObject(devices, Formatting.Indented));
        return 0;
    }
}
