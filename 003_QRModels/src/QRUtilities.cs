/*
 * Holds a base path and a config path for logging setup, with no behavior of its own.
 */
using Taltevo.CommonTypes;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Utilities;


namespace QRModels.ViewModels
{
    public class LogConfig
    {
        public string BasePath { get; set; }
        public string ConfigPath { get; set; }
    }

}
