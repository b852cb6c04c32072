using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using DalreTix.Api;
using DalreTix.Api.Request;
using DalreTix.Api.Response;
using DalreTix.Os;
using DalreTix.Phone.Base;
using Xunit;

namespace DalreTix.Tests
{
    public class ApiTests
    {
        static readonly TestApiServer api = Stand.Api;

        internal static async Task SignIn() =>
            await ApiClient.Client.PostAsJsonAsync("/api/v1/user/activation/email", new ActivateByEmailRequest { Email = "parent@example.org" });

        [Fact]
        public async Task SignInByEmailThenLogOut()
        {
            await ApiClient.Client.PostAsJsonAsync("/api/v1/user/logouttoken", new BaseRequest());
            Assert.True(await ApiClient.CheckConnection());
            var before = await ApiClient.Client.PostAsJsonAsync("/api/v1/user/checktoken", new BaseRequest());
            Assert.Equal(HttpStatusCode.Unauthorized, before.StatusCode);

            var sent = await ApiClient.Client.PostAsJsonAsync("/api/v1/user/activation/email", new ActivateByEmailRequest { Email = "parent@example.org" });
            Assert.True(sent.IsSuccessStatusCode);
            var token = await (await ApiClient.Client.PostAsJsonAsync("/api/v1/user/checktoken", new BaseRequest())).Content.ReadAsAsync<RetrieveTokenResponse>();
            Assert.Equal("parent@example.org", token.UserEmail);

            await ApiClient.Client.PostAsJsonAsync("/api/v1/user/logouttoken", new BaseRequest());
            Assert.Null(await ApiClient.CheckSubscription());
        }

        [Fact]
        public async Task AppDataIsDownloadedOncePerSha1()
        {
            File.Delete(AppEnvironment.AppdataSha1FilePath);
            Assert.True(await ApiClient.DownloadAppData("first"));
            Assert.True(File.Exists(AppEnvironment.GetHtmlPath("ios_device_list")));

            File.Delete(AppEnvironment.GetHtmlPath("ios_device_list"));
            Assert.True(await ApiClient.DownloadAppData("first"));
            Assert.False(File.Exists(AppEnvironment.GetHtmlPath("ios_device_list")));
        }

        [Fact]
        public async Task DriversDownloadReportsProgressAndCanBeStopped()
        {
            var driver = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "drivers-test.txt");
            File.Delete(driver);
            await Assert.ThrowsAsync<System.OperationCanceledException>(() => ApiClient.DownloadAppDrivers(p => false));
            Assert.False(File.Exists(driver));

            double last = 0;
            await ApiClient.DownloadAppDrivers(p => { last = p; return true; });
            Assert.Equal(1.0, last);
            Assert.True(File.Exists(driver));
        }

        [Fact]
        public async Task SubscriptionFollowsTheAccount()
        {
            await SignIn();
            Assert.True((await ApiClient.CheckSubscription()).NoSubscriptions);
            api.Paid = true;
            Assert.False((await ApiClient.CheckSubscription()).NoSubscriptions);
            api.Paid = false;
        }

        [Fact]
        public async Task SerialNumberIsRegisteredWithTheUsersName()
        {
            await SignIn();
            var device = new Device { SerialNumber = "F2LX1", Name = "Kid's iPhone" };
            Assert.False(await ApiClient.TryPutSerialNumber(device, "", ""));
            Assert.True(await ApiClient.TryPutSerialNumber(device, "Ann", "Lee"));
            Assert.Equal("F2LX1", (string)api.RegisteredDevices[api.RegisteredDevices.Count - 1]["SerialNumber"]);
        }
    }
}
