using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DalreTix.Api;
using DalreTix.Phone.Commands.iOS;
using Xunit;

namespace DalreTix.Tests
{
    public class IosTests
    {
        static readonly string tool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "go-ios");

        public IosTests()
        {
            Stand.Devices(tool, new object[]
            {
                new { Udid = "a1", DeviceName = "Kid's iPhone", SerialNumber = "F2LX1", ProductVersion = "27.0", FindMy = true },
                new { Udid = "b2", DeviceName = "Old iPad", DeviceClass = "iPad", SerialNumber = "DMPQ2", ProductVersion = "26.1", WillEncrypt = true, BackupPassword = "1234", Supervised = true, OrganizationName = "School" },
                new { Udid = "c3", DeviceName = "Locked", ProductVersion = "26.1", Paired = false },
            });
        }

        static Task<Phone.Base.Device> Info(string id) => new DeviceInfoCommand(id).Run();

        [Fact]
        public async Task DeviceListFillsWithWhatEachDeviceReports()
        {
            var devices = await new DeviceListCommand().Run();
            Assert.Equal(new[] { "a1", "b2", "c3" }, devices.Select(d => d.Id));

            var phone = devices.Find(d => d.Id == "a1");
            Assert.Equal(("Kid's iPhone", Phone.Base.Device.DeviceType.iPhone, "F2LX1", "27.0", true, false, false),
                (phone.Name, phone.Type, phone.SerialNumber, phone.OsVersion, phone.IsFindMyEnabled, phone.IsEncrypted, phone.IsSuperVised));
            var tablet = devices[1];
            Assert.Equal((Phone.Base.Device.DeviceType.iPad, true, true, "School"), (tablet.Type, tablet.IsEncrypted, tablet.IsSuperVised, tablet.OrganizationName));
            Assert.Equal(("Unknown", false), (devices[2].Name, devices[2].IsPaired));
        }

        [Fact]
        public async Task BackupEncryptionTurnsOffOnlyWithItsPassword()
        {
            var wrong = await new DisableBackupEncryptionCommand("b2", "0000").Run();
            Assert.Equal((false, "wrong backup password"), (wrong.Success, wrong.Error));
            Assert.True((await Info("b2")).IsEncrypted);

            Assert.True((await new DisableBackupEncryptionCommand("b2", "1234").Run()).Success);
            Assert.False((await Info("b2")).IsEncrypted);
        }

        [Fact]
        public async Task Ios27ResetRouteSupervisesTheDevice()
        {
            await ApiTests.SignIn();
            Stand.Api.Paid = true;
            Assert.False((await ApiClient.CheckSubscription()).NoSubscriptions);
            Stand.Api.Paid = false;
            var device = await Info("a1");
            Assert.True(await ApiClient.TryPutSerialNumber(device, "Ann", "Lee"));

            Assert.True((await new ResetDeviceCommand("a1").Run()).Success);
            Assert.Equal("iPhone", (await Info("a1")).Name);
            Assert.False((await new SuperviseResettedDeviceCommand("a1").Run()).Success);
            Assert.True((await new ActivateDeviceCommand("a1", ActivateVerb.Activate).Run()).Success);
            var supervise = await new SuperviseResettedDeviceCommand("a1").Run();
            Assert.True(supervise.Success, supervise.Error);

            device = await Info("a1");
            Assert.Equal((true, "TalroNix", false), (device.IsSuperVised, device.OrganizationName, device.IsFindMyEnabled));
        }

        [Fact]
        public async Task Ios26BackupRouteRestoresAPatchedBackup()
        {
            Stand.Devices(tool, new[] { new { Udid = "d4", DeviceName = "iPhone", SerialNumber = "G7", ProductVersion = "26.1" } });
            var backup = await new BackupDeviceCommand("d4").Run();
            Assert.True(backup.Success, backup.Error);
            Assert.True(await new PatchBackupCommand(backup.BackupPath, true).Run());
            var restore = await new RestoreDeviceCommand("d4", backup.BackupPath).Run();
            Assert.True(restore.Success, restore.Error);

            Assert.False((await Info("d4")).IsPaired);
            Assert.True((await new ActivateDeviceCommand("d4", ActivateVerb.Pair).Run()).Success);
            Assert.True((await new ActivateDeviceCommand("d4", ActivateVerb.Activate).Run()).Success);
            Assert.True((await Info("d4")).IsSuperVised);
        }

        [Fact]
        public async Task PatchFailsWithoutTheCloudConfigurationFile()
        {
            var empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dalretix-empty-backup")).FullName;
            Assert.False(await new PatchBackupCommand(empty, true).Run());
        }

        [Fact]
        public async Task FilteringProfileInstallsOnTheDevice()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dalretix-profile")).FullName;
            var result = await new InstallMobileConfigCommand("a1", folder).Run();
            Assert.True(result.Success, result.Error);
            Assert.Single(Stand.Read(tool)[0]["Profiles"]);

            Assert.Equal("Failed adding profile", (await new InstallMobileConfigCommand("zz", folder).Run()).Error);
        }
    }
}
