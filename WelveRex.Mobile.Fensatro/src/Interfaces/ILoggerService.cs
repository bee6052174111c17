/*
 * Declares four logging levels, each returning a string. The CallerMemberName attribute makes the
 * compiler fill callerName with the calling member's name whenever that argument is omitted.
 */
using System.Runtime.CompilerServices;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    public interface ILoggerService
    {
        string LogException(System.Exception exception, [CallerMemberName] string callerName = "");
        string LogError(string message, [CallerMemberName] string callerName = "");
        string LogWarning(string message, [CallerMemberName] string callerName = "");
        string LogInfo(string message, [CallerMemberName] string callerName = "");
    }
}
