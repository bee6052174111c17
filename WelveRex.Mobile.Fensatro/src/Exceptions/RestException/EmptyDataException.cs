/*
 * Exception with a fixed French message saying the server returned no usable data.
 */
using System;

namespace WelveRex.Mobile.Fensatro.Exceptions.RestException
{
    public class EmptyDataException : Exception
    {
        public EmptyDataException() : base("Le serveur n'a renvoyé aucune donnée exploitable.")
        {
        }
    }
}
