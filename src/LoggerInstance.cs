using log4net;
using log4net.Config;

namespace TouchKeyBoard
{
    /// <summary>
    /// The program's one logger, configured once to write to the console.
    /// </summary>
    public static class LoggerInstance
    {
        public static readonly ILog Logger;

        static LoggerInstance()
        {
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(LoggerInstance).Assembly));
            Logger = LogManager.GetLogger(typeof(LoggerInstance));
        }
    }
}
