/*
 * Exception for a Fensatro instance that was not found, with the caller's message.
 */
using System;

namespace WelveRex.Mobile.Fensatro.Exceptions.RestException
{
    public class FensatroInstanceNotFoundException : Exception
    {
        public FensatroInstanceNotFoundException(string message) : base(message)
        {
        }
    }
}
