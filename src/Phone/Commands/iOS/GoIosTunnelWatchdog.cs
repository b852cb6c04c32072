/*
 * Keeps the go-ios tunnel running for the app's lifetime: a background thread starts it and
 * starts it again a few seconds after it ends.
 */
using DalreTix.Os;
using System.Threading;

namespace DalreTix.Phone.Commands.iOS
{
    static class GoIosTunnelWatchdog
    {
        private static Thread thread;

        public static void Start()
        {
            if (thread != null)
                return;
            thread = new Thread(() =>
            {
                while (true)
                {
                    Shell.Run(".\\go-ios\\go-ios.exe", "tunnel start", true, (line) => Logger.Info("tunnel: " + line));
                    Thread.Sleep(5000);
                }
            }) { IsBackground = true };
            thread.Start();
        }
    }
}
