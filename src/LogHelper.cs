using NLog;
using NLog.Config;
using NLog.Targets;

namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// The program's one logger. SetupLogger directs it to a daily log file in the "logs" folder
    /// beside the program; until then NLog has no target and calls write nothing.
    /// </summary>
    public static class LogHelper
    {
        public static Logger Logger = LogManager.GetLogger("Wallbox_Verwaltungs_Tool");

        /// <summary>
        /// Writes every entry of level Info and above to logs/yyyy-MM-dd.log beside the program.
        /// </summary>
        public static void SetupLogger()
        {
            var config = new LoggingConfiguration();
            var logFile = new FileTarget("logFile")
            {
                FileName = "${basedir}/logs/${shortdate}.log",
                Layout = "${longdate} ${level:uppercase=true} ${message} ${exception:format=tostring}"
            };
            config.AddRule(LogLevel.Info, LogLevel.Fatal, logFile);
            LogManager.Configuration = config;
            Logger = LogManager.GetLogger("Wallbox_Verwaltungs_Tool");
        }
    }
}
