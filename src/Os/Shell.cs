/*
 * Starts a command-line tool without a window, hands each line it prints on stdout or stderr to the
 * callback, and ties the child to the app's job object so it ends with the app.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DalreTix.Os
{
    static class Shell
    {
        public static Process Run(string exe, string args, bool waitForExit, Action<string> onLine, string baseDir = null)
        {
            if (Path.DirectorySeparatorChar != '\\')
            {
                // Off Windows the backslash paths the commands use are mapped and made absolute,
                // and a missing .exe is added, as Windows does; a backslash in the arguments is
                // doubled, since Mono reads it as an escape where Windows keeps it.
                exe = Path.GetFullPath(exe.Replace('\\', '/'));
                args = args.Replace("\\", "\\\\");
                if (!File.Exists(exe) && File.Exists(exe + ".exe"))
                    exe += ".exe";
            }
            var process = new Process();
            process.StartInfo = new ProcessStartInfo(exe, args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = baseDir ?? Environment.CurrentDirectory,
            };
            var gate = new object();
            DataReceivedEventHandler handler = (sender, e) =>
            {
                if (e.Data == null)
                    return;
                lock (gate)
                    onLine(e.Data);
            };
            process.OutputDataReceived += handler;
            process.ErrorDataReceived += handler;
            process.Start();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                ChildProcessAttacher.Add(process);
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            if (waitForExit)
                process.WaitForExit();
            return process;
        }
    }
}
