using System.Collections.Generic;
using DalreTix.Phone.Base;
using DalreTix.Ui.Views.Models;
using DalreTix.Ui.Views.Wizard;
using Xunit;

namespace DalreTix.Tests
{
    public class RouterTests
    {
        static List<int> Walk(Device device)
        {
            var router = new WizardRouter();
            router.SwitchRoute(Routes.Ios);
            var session = new SessionState { SelectedDevice = device };
            var steps = new List<int>();
            for (var page = router.NextPage(session); page != null; page = router.NextPage(session))
                steps.Add(Routes.Ios.Steps.IndexOf(page));
            return steps;
        }

        [Fact]
        public void IosRouteTakesThePathOfTheDevice()
        {
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 7, 8, 9, 10, 12, 15, 16, 17 },
                Walk(new Device { Type = Device.DeviceType.iPhone, OsVersion = "27.0", IsFindMyEnabled = true }));
            Assert.Equal(new[] { 0, 1, 5, 6, 8, 11, 13, 15, 16, 17 },
                Walk(new Device { Type = Device.DeviceType.iPhone, OsVersion = "26.1", IsEncrypted = true }));
            Assert.Equal(new[] { 0, 1, 14, 15, 16, 17 },
                Walk(new Device { Type = Device.DeviceType.iPad, OsVersion = "26.1", IsSuperVised = true }));
        }

        [Fact]
        public void BackSkipsPagesThatDontApplyAndRestartBeginsAgain()
        {
            var router = new WizardRouter();
            var session = new SessionState { SelectedDevice = new Device { Type = Device.DeviceType.iPhone, OsVersion = "26.1" } };
            Assert.Same(Routes.Common.Steps[0], router.NextPage(session));
            Assert.Null(router.NextPage(session));

            router.SwitchRoute(Routes.Ios);
            for (var i = 0; i < 3; i++)
                router.NextPage(session);
            Assert.Same(Routes.Ios.Steps[8], router.NextPage(session));
            Assert.Same(Routes.Ios.Steps[5], router.PreviousPage(session));
            Assert.Same(Routes.Ios.Steps[1], router.PreviousPage(session));
            Assert.Same(Routes.Ios.Steps[0], router.PreviousPage(session));
            Assert.Null(router.PreviousPage(session));

            router.RestartCurrentRoute();
            Assert.Same(Routes.Ios.Steps[0], router.NextPage(session));
        }

        [Fact]
        public void ErrorPagesAreFoundByTag()
        {
            var router = new WizardRouter();
            Assert.Same(Routes.ErrorPages[2], router.ErrorPage(PageTags.ERROR_NO_SUBSCRIPTIONS));
            Assert.Null(router.ErrorPage(PageTags.NONE));
        }
    }
}
