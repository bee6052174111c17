using System;
using System.Threading.Tasks;

namespace WelveRex.Mobile.Fensatro.Exceptions
{
    /// <summary>
    /// An unexpected error of the application, shown to the user through the given message box.
    /// </summary>
    public class GenericApplicativeException : Exception
    {
        private readonly Func<string, string, Task> showMessage;

        public GenericApplicativeException(Func<string, string, Task> showMessage, Exception innerException)
            : base(innerException.Message, innerException)
        {
            this.showMessage = showMessage;
        }

        public Task HandleErrorAsync()
        {
            return showMessage("Erreur", Message);
        }
    }
}
