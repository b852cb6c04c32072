/*
 * Stand-in for the web API that the app signs in to and downloads from, which can't be had here.
 * It serves the endpoints the app calls on an HttpListener, answering from what it was sent: the
 * devices that asked for an e-mail activation are signed in, and the pages and device tools are
 * zipped from folders. Sign-in needs no mail: asking for it activates the device at once. It
 * knows of no paid subscription.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalreTix.ApiStub
{
    public class ApiServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string htmlFolder, driversFolder;
        private readonly Dictionary<string, string> signedIn = new Dictionary<string, string>();

        public List<JObject> RegisteredDevices { get; } = new List<JObject>();

        public ApiServer(string url, string htmlFolder, string driversFolder)
        {
            this.htmlFolder = htmlFolder;
            this.driversFolder = driversFolder;
            listener.Prefixes.Add(url.TrimEnd('/') + "/");
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Stop() => listener.Close();

        protected virtual bool HasSubscription(string email) => false;

        private void OnRequest(IAsyncResult result)
        {
            if (!listener.IsListening)
                return;
            var context = listener.EndGetContext(result);
            listener.BeginGetContext(OnRequest, null);
            lock (signedIn)
            {
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Send(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var body = new StreamReader(context.Request.InputStream).ReadToEnd();
            var request = body.Length > 0 ? JObject.Parse(body) : new JObject();
            var deviceId = (string)request["DeviceId"] ?? "";
            signedIn.TryGetValue(deviceId, out var email);

            switch (context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath)
            {
                case "GET /":
                    Send(context, 200, "text/plain", Encoding.UTF8.GetBytes("ok"));
                    break;
                case "POST /api/v1/user/activation/email":
                    var address = (string)request["Email"] ?? "";
                    if (deviceId.Length == 0 || !address.Contains("@"))
                    {
                        Send(context, 400, "text/plain", new byte[0]);
                        break;
                    }
                    signedIn[deviceId] = address.Trim();
                    SendJson(context, new { Sent = true });
                    break;
                case "POST /api/v1/user/checktoken":
                case "POST /api/v1/subscription/check":
                    if (email == null)
                        Send(context, 401, "text/plain", new byte[0]);
                    else
                        SendJson(context, new { UserEmail = email, AppSha1 = Sha1(Zip(htmlFolder)), NoSubscriptions = !HasSubscription(email) });
                    break;
                case "POST /api/v1/user/logouttoken":
                    signedIn.Remove(deviceId);
                    SendJson(context, new { });
                    break;
                case "GET /api/v1/ios-supervisor/version/latest":
                    SendJson(context, new { Version = typeof(ApiServer).Assembly.GetName().Version.ToString(3) });
                    break;
                case "PUT /api/v1/device/serialnumber":
                    if (email == null || string.IsNullOrEmpty((string)request["SerialNumber"]) || string.IsNullOrEmpty((string)request["FirstName"]) || string.IsNullOrEmpty((string)request["LastName"]))
                    {
                        Send(context, email == null ? 401 : 400, "text/plain", new byte[0]);
                        break;
                    }
                    request["UserEmail"] = email;
                    RegisteredDevices.Add(request);
                    SendJson(context, new { });
                    break;
                case "GET /api/v1/appdata":
                    Send(context, 200, "application/zip", Zip(htmlFolder));
                    break;
                case "GET /api/v1/drivers":
                    Send(context, 200, "application/zip", Zip(driversFolder));
                    break;
                case "GET /mdm/AirWatch-BusinessProxy-iOS.mobileconfig":
                    Send(context, 200, "application/x-apple-aspen-config", Encoding.UTF8.GetBytes(
                        "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict><key>PayloadIdentifier</key><string>com.talronix.filter</string>" +
                        "<key>PayloadType</key><string>Configuration</string><key>PayloadVersion</key><integer>1</integer></dict></plist>\n"));
                    break;
                case "GET /cloudlocker/download":
                    var apk = new MemoryStream();
                    using (var archive = new ZipArchive(apk, ZipArchiveMode.Create, true))
                    using (var writer = new StreamWriter(archive.CreateEntry("AndroidManifest.xml").Open()))
                        writer.Write("<manifest xmlns:android=\"http://schemas.android.com/apk/res/android\" package=\"org.talronix.locker\" />");
                    Send(context, 200, "application/vnd.android.package-archive", apk.ToArray());
                    break;
                default:
                    Send(context, 404, "text/plain", new byte[0]);
                    break;
            }
        }

        private static byte[] Zip(string folder)
        {
            var data = new MemoryStream();
            using (var archive = new ZipArchive(data, ZipArchiveMode.Create, true))
                foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    archive.CreateEntryFromFile(file, file.Substring(folder.Length).TrimStart('/', '\\').Replace('\\', '/'));
            return data.ToArray();
        }

        private static string Sha1(byte[] data)
        {
            using (var sha1 = SHA1.Create())
                return string.Concat(sha1.ComputeHash(data).Select(b => b.ToString("x2")));
        }

        private static void SendJson(HttpListenerContext context, object value) =>
            Send(context, 200, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));

        private static void Send(HttpListenerContext context, int status, string type, byte[] data)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            var server = new ApiServer(args[0], args[1], args[2]);
            server.Start();
            Console.WriteLine("API stand-in listening on " + args[0] + "; press Enter to stop.");
            Console.ReadLine();
            server.Stop();
        }
    }
}
