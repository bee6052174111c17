using System;

namespace WelveRex.Mobile.Fensatro.Models
{
    public class QueryAnswer
    {
        /// <summary>
        /// L'un des code de retour de l'appel de methode. Code d'erreur détaillé à la compréhension des causes de l'erreur
        /// </summary>
        public ResponseStatus Status { get; set; } = ResponseStatus.Failed;

        /// <summary>
        /// Contient l'exception survenue lors de l'appel à l'API, le cas échéant.
        /// </summary>
        public Exception Exception { get; set; } = null!;
    }

    public class QueryAnswer<T> : QueryAnswer
    {
        /// <summary>
        /// Contient la valeur de retour de la méthode api.
        /// </summary>
        public T Value { get; set; } = default!;
    }
}
