/*
 * Exception with a fixed French message: the server is unreachable, so check its address and port.
 */
using System;

namespace WelveRex.Mobile.Fensatro.Exceptions.RestException
{
    public class ServerUnreachableException : Exception
    {
        public ServerUnreachableException() : base("Le serveur est injoignable, vérifiez l'adresse et le port du serveur.")
        {
        }
    }
}
