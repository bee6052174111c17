using WelveRex.Mobile.Fensatro.Dto;

namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// The value entered on a day for a rubric or an activity; CodeRubrique names the rubric or
    /// activity, and the key carries the same code.
    /// </summary>
    public class WebRubriqueImpl : WebObject
    {
        public WebRubriqueImpl()
        {
        }

        public WebRubriqueImpl(RubriqueDto rubrique) : this(rubrique.Dossier, rubrique.Code, rubrique.Libelle)
        {
        }

        public WebRubriqueImpl(WebActivite activite) : this(activite.Dossier, activite.Code, activite.Description)
        {
        }

        private WebRubriqueImpl(string dossier, string code, string description)
        {
            Clef = new WebKey { Dossier = dossier, Code = code };
            CodeRubrique = new WebKey { Dossier = dossier, Code = code, Description = description };
            Description = description;
        }

        private WebKey _codeRubrique;
        public WebKey CodeRubrique
        {
            get => _codeRubrique;
            set => SetProperty(ref _codeRubrique, value);
        }

        private double _valeur;
        public double Valeur
        {
            get => _valeur;
            set => SetProperty(ref _valeur, value);
        }

        private string _chaine;
        public string Chaine
        {
            get => _chaine;
            set => SetProperty(ref _chaine, value);
        }
    }
}
