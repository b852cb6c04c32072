/*
 * Where the app keeps its data (%APPDATA%\DalreTix), the pages downloaded with the app data, this
 * machine's device id and the app's version.
 */
using System;
using System.IO;
using System.Reflection;

namespace DalreTix.Os
{
    static class AppEnvironment
    {
        public static string AppdataFolderPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DalreTix");

        /// <summary>
        /// Holds the sha1 of the app data last downloaded; deleting it makes the next sign-in fetch
        /// the app data again.
        /// </summary>
        public static string AppdataSha1FilePath => Path.Combine(AppdataFolderPath, "appdata.sha1");

        public static string HtmlFolderPath => Path.Combine(AppdataFolderPath, "html");

        public static string GetHtmlPath(string name) => Path.Combine(HtmlFolderPath, name + ".html");

        public static string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

        /// <summary>
        /// A GUID made on first use and kept in the app-data folder; empty when it can't be stored.
        /// </summary>
        public static string DeviceId
        {
            get
            {
                try
                {
                    var path = Path.Combine(AppdataFolderPath, "device.id");
                    if (!File.Exists(path))
                    {
                        Directory.CreateDirectory(AppdataFolderPath);
                        File.WriteAllText(path, Guid.NewGuid().ToString());
                    }
                    return File.ReadAllText(path).Trim();
                }
                catch (IOException)
                {
                    return "";
                }
                catch (UnauthorizedAccessException)
                {
                    return "";
                }
            }
        }
    }
}
