// Stands in for the Android head's ILoggerService: the app's log lines go to the host's trace.
using System;
using System.Runtime.CompilerServices;
using WelveRex.Mobile.Fensatro.Services;

namespace FormsHost
{
    public class HostLoggerService : LoggerService
    {
        public override string LogException(Exception exception, [CallerMemberName] string callerName = "") => Write(base.LogException(exception, callerName));

        public override string LogError(string message, [CallerMemberName] string callerName = "") => Write(base.LogError(message, callerName));

        public override string LogWarning(string message, [CallerMemberName] string callerName = "") => Write(base.LogWarning(message, callerName));

        public override string LogInfo(string message, [CallerMemberName] string callerName = "") => Write(base.LogInfo(message, callerName));

        static string Write(string line)
        {
            Host.Trace?.Invoke(line);
            return line;
        }
    }
}
