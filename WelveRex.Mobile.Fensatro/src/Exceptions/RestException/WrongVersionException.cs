/*
 * Exception for a version mismatch, carrying the caller's message.
 */
using System;

namespace WelveRex.Mobile.Fensatro.Exceptions.RestException
{
    public class WrongVersionException : Exception
    {
        public WrongVersionException(string message) : base(message)
        {
        }
    }
}
