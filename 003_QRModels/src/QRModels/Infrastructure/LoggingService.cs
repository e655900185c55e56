/*
 * Builds one Serilog logger when constructed and forwards each level call to it; Trace goes to
 * Serilog's Verbose and Warn to Warning.
 */
using System;
using QRModels.ViewModels;
using Serilog;

namespace QRModels.Infrastructure
{
    /// <summary>The app's log, written through Serilog as the platform plugin configures it.</summary>
    public class LoggingService : ILoggingService
    {
        readonly ILogger _log;

        public LoggingService(IQRPlugins plugins)
        {
            // The minimum starts at Debug, so Trace messages, which become Verbose, are dropped
            // unless ConfigureLogger lowers it.
            _log = plugins.ConfigureLogger(new LoggerConfiguration().MinimumLevel.Debug()).CreateLogger();
            // The date is filled in once, at construction, from the local clock. A pattern of
            // "app-{Date}.log" becomes "app-" plus that day's eight yyyyMMdd digits, and
            // LogFileName keeps that value past midnight.
            LogFileName = plugins.GetLogConfiguration().BasePath.Replace("{Date}", DateTime.Now.ToString("yyyyMMdd"));
        }

        public string LogFileName { get; }

        public void Info(string message) => _log.Information(message);
        /// <summary>
        /// format is passed as a Serilog message template, so its placeholders are filled from args
        /// in order.
        /// </summary>
        public void Info(string format, params object[] args) => _log.Information(format, args);
        public void Error(string message) => _log.Error(message);
        public void Error(string format, params object[] args) => _log.Error(format, args);
        public void Error(Exception e, string message) => _log.Error(e, message);
        public void Error(Exception e, string format, params object[] args) => _log.Error(e, format, args);
        public void Fatal(string message) => _log.Fatal(message);
        public void Fatal(string format, params object[] args) => _log.Fatal(format, args);
        public void Fatal(Exception e, string message) => _log.Fatal(e, message);
        public void Fatal(Exception e, string format, params object[] args) => _log.Fatal(e, format, args);
        public void Debug(string message) => _log.Debug(message);
        public void Debug(string format, params object[] args) => _log.Debug(format, args);
        public void Trace(string message) => _log.Verbose(message);
        public void Trace(string format, params object[] args) => _log.Verbose(format, args);
        public void Warn(string message) => _log.Warning(message);
        public void Warn(string format, params object[] args) => _log.Warning(format, args);
    }
}
