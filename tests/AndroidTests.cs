using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DalreTix.Phone.Commands.Android;
using Xunit;

namespace DalreTix.Tests
{
    public class AndroidTests
    {
        static readonly TestApiServer api = Stand.Api;
        static readonly string tool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "adb");
        static readonly object account = new { Name = "kid@example.org", Type = "com.google" };

        static void Phone(object[] accounts, params string[] packages) =>
            Stand.Devices(tool, new[] { new { Serial = "R58M", Model = "SM-A515F", Manufacturer = "samsung", Accounts = accounts, Packages = packages } });

        [Fact]
        public async Task DeviceListFillsWithWhatEachDeviceReports()
        {
            Phone(new[] { account });
            var device = (await new DeviceListCommand().Run()).Single();
            Assert.Equal(("R58M", "Samsung (SM-A515F)", "R58M", true, false, false),
                (device.Id, device.Name, device.SerialNumber, device.HasActiveAccounts, device.IsApkInstalled, device.IsSuperVised));
        }

        [Fact]
        public async Task AccountsAreReportedUntilRemoved()
        {
            Phone(new[] { account });
            var found = (await new GetAccountsCommand("R58M").Run()).Single();
            Assert.Equal(("kid@example.org", "com.google"), (found.Name.Trim(), found.Type));

            Phone(new object[0]);
            Assert.Empty(await new GetAccountsCommand("R58M").Run());
        }

        [Fact]
        public async Task ApkDownloadsFromTheApiAndInstalls()
        {
            Phone(new object[0]);
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dalretix-apk")).FullName;
            var result = await new InstallApkCommand("R58M", folder).Run();
            Assert.True(result.Success, result.Error);
            Assert.True((await new DeviceInfoCommand("R58M").Run()).IsApkInstalled);

            Assert.False((await new InstallApkCommand("GONE", folder).Run()).Success);
        }

        [Fact]
        public async Task PermissionsAreGrantedOnlyWhenTheAppIsThere()
        {
            Phone(new object[0]);
            Assert.False((await new GrantPermissionsCommand("R58M").Run()).Success);

            Phone(new object[0], DeviceInfoCommand.APK_PACKAGE_NAME);
            Assert.True((await new GrantPermissionsCommand("R58M").Run()).Success);
            Assert.Equal("org.talronix.locker android.permission.SYSTEM_ALERT_WINDOW", (string)Stand.Read(tool)[0]["Permissions"][0]);
        }

        [Fact]
        public async Task DeviceOwnerIsRefusedWhileAccountsRemainThenSet()
        {
            Phone(new[] { account }, DeviceInfoCommand.APK_PACKAGE_NAME);
            var refused = await new SetDeviceOwnerCommand("R58M").Run();
            Assert.False(refused.Success);
            Assert.Equal(" Not allowed to set the device owner because there are already some accounts on the device", refused.Error);

            Phone(new object[0], DeviceInfoCommand.APK_PACKAGE_NAME);
            Assert.True((await new SetDeviceOwnerCommand("R58M").Run()).Success);
            Assert.True((await new DeviceInfoCommand("R58M").Run()).IsSuperVised);
        }
    }
}
