/*
 * Holds the key of a web-service object and exposes its Dossier and Code as read-only views of
 * that key; replacing Clef announces both again, because they have no setters of their own to
 * notify.
 */
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Interfaces;

namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// Object of the web service identified by its key; Code and Dossier are read from the key.
    /// </summary>
    public class WebObject : NotifyObject, IWebObject
    {
        private WebKey _clef = new WebKey();
        public WebKey Clef
        {
            get => _clef;
            set
            {
                if (SetProperty(ref _clef, value))
                {
                    RaisePropertyChanged(nameof(Code));
                    RaisePropertyChanged(nameof(Dossier));
                }
            }
        }

        /// <summary>
        /// Gives null when Clef has been set to null, because the null-conditional read returns
        /// null instead of throwing.
        /// </summary>
        public string Dossier => Clef?.Dossier;

        public string Code => Clef?.Code;

        private string _guid;
        public string guid
        {
            get => _guid;
            set => SetProperty(ref _guid, value);
        }

        private string _description;
        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }
    }
}
