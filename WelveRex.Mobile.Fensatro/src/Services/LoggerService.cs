/*
 * Formats log messages into prefixed strings without writing them anywhere; each virtual method
 * returns the text for derived classes to extend or emit. The compiler fills callerName with the
 * calling member's name, so an error "x" logged from Save yields "(E) Save: x".
 */
using System.Runtime.CompilerServices;
using System;
using WelveRex.Mobile.Fensatro.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services
{
    public abstract class LoggerService : ILoggerService
    {
        public virtual string LogException(Exception exception, [CallerMemberName] string callerName = "")
        {
            return $"(EXCEPTION {exception.GetType().ToString()}): {callerName}: {exception.Message}";
        }
        public virtual string LogError(string message, [CallerMemberName] string callerName = "")
        {
            return $"(E) {callerName}: {message}";
        }
        public virtual string LogInfo(string message, [CallerMemberName] string callerName = "")
        {
            return $"(I) {callerName}: {message}";
        }
        public virtual string LogWarning(string message, [CallerMemberName] string callerName = "")
        {
            return $"(W) {callerName}: {message}";
        }
    }
}
