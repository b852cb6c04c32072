/*
 * What the tests share: the API stand-in on a free local port that the ServerUrl setting points
 * at, with a subscription that a test may turn on, and the device state files of the phone tool
 * stand-ins.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DalreTix.ApiStub;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalreTix.Tests
{
    class TestApiServer : ApiServer
    {
        public bool Paid;

        public TestApiServer(string url, string html, string drivers) : base(url, html, drivers)
        {
        }

        protected override bool HasSubscription(string email) => Paid;
    }

    static class Stand
    {
        public static readonly string Drivers = Path.Combine(Path.GetTempPath(), "dalretix-drivers");
        public static readonly TestApiServer Api = Start();

        static TestApiServer Start()
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var url = "http://localhost:" + ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            Directory.CreateDirectory(Drivers);
            File.WriteAllText(Path.Combine(Drivers, "drivers-test.txt"), "tools");
            Properties.Settings.Default.ServerUrl = url;
            var server = new TestApiServer(url, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "html"), Drivers);
            server.Start();
            return server;
        }

        public static void Devices(string tool, object devices) =>
            File.WriteAllText(Path.Combine(tool, "devices.json"), JsonConvert.SerializeObject(devices));

        public static JToken Read(string tool) =>
            JToken.Parse(File.ReadAllText(Path.Combine(tool, "devices.json")));
    }
}
