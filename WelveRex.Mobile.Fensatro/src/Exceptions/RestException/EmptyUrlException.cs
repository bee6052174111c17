/*
 * Exception with a fixed French message saying the request address is empty.
 */
using System;

namespace WelveRex.Mobile.Fensatro.Exceptions.RestException
{
    public class EmptyUrlException : Exception
    {
        public EmptyUrlException() : base("L'adresse de la requête est vide.")
        {
        }
    }
}
