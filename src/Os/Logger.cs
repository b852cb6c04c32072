/*
 * The app's log: NLog writing to the logs folder under the app-data folder, plus a GrayLog target
 * that App switches on when the user agrees to share logs.
 */
using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Layouts;
using DalreTix.Properties;

namespace DalreTix.Os
{
    static class Logger
    {
        private static readonly NLog.Logger log = Configure();
        private static LoggingRule grayLogRule;

        private static NLog.Logger Configure()
        {
            var config = new LoggingConfiguration();
            var file = new FileTarget("file")
            {
                FileName = Path.Combine(AppEnvironment.AppdataFolderPath, "logs", "${shortdate}.log"),
            };
            config.AddRule(LogLevel.Info, LogLevel.Fatal, file);
            var grayLog = new NetworkTarget("graylog")
            {
                Address = Settings.Default.GrayLogAddress,
                Layout = new GelfLayout(),
            };
            grayLogRule = new LoggingRule("*", LogLevel.Off, LogLevel.Off, grayLog);
            config.LoggingRules.Add(grayLogRule);
            LogManager.Configuration = config;
            return LogManager.GetLogger("DalreTix");
        }

        public static void EnableGrayLog(bool enabled)
        {
            if (enabled)
                grayLogRule.SetLoggingLevels(LogLevel.Info, LogLevel.Fatal);
            else
                grayLogRule.DisableLoggingForLevels(LogLevel.Trace, LogLevel.Fatal);
            LogManager.ReconfigExistingLoggers();
        }

        public static void Info(string message) => log.Info(message);

        public static void Error(string message) => log.Error(message);

        public static void Error(Exception exception) => log.Error(exception);

        public static void Log(LogLevel level, Exception exception) => log.Log(level, exception);
    }
}
