using WelveRex.Mobile.Fensatro.Dto;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    /// <summary>
    /// A rubric row of the hours popup: the rubric and the value entered for it, in the field that
    /// its type uses. ValeurSet tells that a value was given.
    /// </summary>
    public class LigneRubriqueViewModel : BaseViewModel
    {
        public RubriqueDto Rubrique { get; }

        public LigneRubriqueViewModel(RubriqueDto rubrique)
        {
            Rubrique = rubrique;
        }

        public bool ValeurSet { get; private set; }

        private bool _bValeur;
        public bool bValeur
        {
            get => _bValeur;
            set => SetProperty(ref _bValeur, value, onChanged: () => ValeurSet = true);
        }

        private double _dValeur;
        public double dValeur
        {
            get => _dValeur;
            set => SetProperty(ref _dValeur, value, onChanged: () => ValeurSet = true);
        }

        private int _nValeur;
        public int nValeur
        {
            get => _nValeur;
            set => SetProperty(ref _nValeur, value, onChanged: () => ValeurSet = true);
        }

        private string _chaine;
        public string Chaine
        {
            get => _chaine;
            set => SetProperty(ref _chaine, value, onChanged: () => ValeurSet = true);
        }
    }
}
