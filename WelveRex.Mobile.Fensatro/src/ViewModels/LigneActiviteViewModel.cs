using WelveRex.Mobile.Fensatro.Models;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    /// <summary>
    /// An activity row of the hours popup: the hours of day and of night spent on the activity.
    /// </summary>
    public class LigneActiviteViewModel : BaseViewModel
    {
        public WebActivite Activite { get; }

        public LigneActiviteViewModel(WebActivite activite)
        {
            Activite = activite;
        }

        private double _valeur;
        public double Valeur
        {
            get => _valeur;
            set => SetProperty(ref _valeur, value);
        }

        private double _valeurNuit;
        public double ValeurNuit
        {
            get => _valeurNuit;
            set => SetProperty(ref _valeurNuit, value);
        }
    }
}
