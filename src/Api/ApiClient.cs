/*
 * Talks to the web API at the ServerUrl setting: connection and subscription checks, device
 * registration, and the app data (the wizard's pages) and driver (device tools) downloads.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using DalreTix.Api.Request;
using DalreTix.Api.Response;
using DalreTix.Os;
using DalreTix.Phone.Base;
using DalreTix.Properties;

namespace DalreTix.Api
{
    static class ApiClient
    {
        private static HttpClient client;

        public static HttpClient Client
        {
            get
            {
                if (client == null)
                {
                    client = new HttpClient { BaseAddress = new Uri(Settings.Default.ServerUrl) };
                    client.DefaultRequestHeaders.Add("User-Agent", GetUserAgent());
                }
                return client;
            }
        }

        public static string GetUserAgent() => "SuperVisor-Win/" + AppEnvironment.Version;

        /// <summary>
        /// True when the server answers at all, whatever the status.
        /// </summary>
        public static async Task<bool> CheckConnection()
        {
            try
            {
                await Client.GetAsync("/");
                return true;
            }
            catch (HttpRequestException e)
            {
                Logger.Error("No connection: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Null when the check itself fails.
        /// </summary>
        public static async Task<RetrieveTokenResponse> CheckSubscription()
        {
            try
            {
                var response = await Client.PostAsJsonAsync("/api/v1/subscription/check", new BaseRequest());
                if (response.IsSuccessStatusCode)
                    return await response.Content.ReadAsAsync<RetrieveTokenResponse>();
            }
            catch (HttpRequestException e)
            {
                Logger.Error(e);
            }
            return null;
        }

        public static async Task<bool> TryPutSerialNumber(Device device, string firstName, string lastName)
        {
            try
            {
                var request = new PutSerialNumberRequest { SerialNumber = device.SerialNumber, DeviceName = device.Name, FirstName = firstName, LastName = lastName };
                var response = await Client.PutAsJsonAsync("/api/v1/device/serialnumber", request);
                return response.IsSuccessStatusCode;
            }
            catch (HttpRequestException e)
            {
                Logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Unpacks the app data into the html folder unless the data with this sha1 is there
        /// already.
        /// </summary>
        public static async Task<bool> DownloadAppData(string sha1)
        {
            try
            {
                if (File.Exists(AppEnvironment.AppdataSha1FilePath) && File.ReadAllText(AppEnvironment.AppdataSha1FilePath) == sha1)
                    return true;
                var bytes = await Client.GetByteArrayAsync("/api/v1/appdata");
                Extract(bytes, AppEnvironment.HtmlFolderPath);
                File.WriteAllText(AppEnvironment.AppdataSha1FilePath, sha1);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Unpacks the device tools beside the app, telling progress as a fraction of the download;
        /// a progress callback that returns false stops it.
        /// </summary>
        public static async Task DownloadAppDrivers(Func<double, bool> progress)
        {
            using (var response = await Client.GetAsync("/api/v1/drivers", HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                var length = response.Content.Headers.ContentLength ?? 0;
                var data = new MemoryStream();
                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        data.Write(buffer, 0, read);
                        if (length > 0 && !progress((double)data.Length / length))
                            throw new OperationCanceledException("Drivers download stopped");
                    }
                }
                Extract(data.ToArray(), AppDomain.CurrentDomain.BaseDirectory);
            }
        }

        private static void Extract(byte[] zip, string folder)
        {
            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                foreach (var entry in archive.Entries)
                {
                    var path = Path.Combine(folder, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    try
                    {
                        if (entry.Name.Length > 0)
                            entry.ExtractToFile(path, true);
                    }
                    catch (IOException e) when (e.HResult == unchecked((int)0x80070020))
                    {
                        // A tool that is still running (go-ios's tunnel) can't be replaced; the
                        // copy in use stays.
                        Logger.Error(e);
                    }
                }
            }
        }
    }
}
