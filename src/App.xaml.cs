/*
 * The WPF start: logs the start and opens MainWindow; remote log shipping follows the user's
 * choice.
 */
using System.Windows;
using DalreTix.Os;

namespace DalreTix
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Logger.Info("App started, version " + AppEnvironment.Version);
            base.OnStartup(e);
        }

        public static void EnableGrayLogLogging(bool enabled)
        {
            Logger.EnableGrayLog(enabled);
        }
    }
}
