/*
 * Groups preference values, two ComboIntString strings and a default DeviseDto on an ObjectDto.
 * Each setter returns early when the new value equals the current one, and otherwise stores it and
 * calls RaisePropertyChanged with the property's name. Strings compare ordinally, bools and the
 * int by value, and DeviseDefaut by object.Equals.
 */
using System;

namespace WelveRex.Mobile.Fensatro.Dto
{
    public class DossierDto : ObjectDto
    {
        /// <summary>
        /// Starts at 0, so assigning 0 on a fresh instance raises nothing.
        /// </summary>
        private int _preferenceVentilation;
        public int PreferenceVentilation
        {
            get => _preferenceVentilation;
            set
            {
                if (_preferenceVentilation == value)
                    return;

                _preferenceVentilation = value;
                RaisePropertyChanged("PreferenceVentilation");
            }
        }

        private string _preferenceTypeBonDefaut;
        public string PreferenceTypeBonDefaut
        {
            get => _preferenceTypeBonDefaut;
            set
            {
                // Ordinal comparison: a change in case alone counts as a new value and raises,
                // while null and null count as equal.
                if (string.Equals(_preferenceTypeBonDefaut, value, StringComparison.Ordinal))
                    return;

                _preferenceTypeBonDefaut = value;
                RaisePropertyChanged("PreferenceTypeBonDefaut");
            }
        }

        private bool _preferenceEtudeExecution;
        public bool PreferenceEtudeExecution
        {
            get => _preferenceEtudeExecution;
            set
            {
                if (_preferenceEtudeExecution == value)
                    return;

                _preferenceEtudeExecution = value;
                RaisePropertyChanged("PreferenceEtudeExecution");
            }
        }

        private bool _preferencePrixUBloqueSurLigneBLRapprochee;
        public bool PreferencePrixUBloqueSurLigneBLRapprochee
        {
            get => _preferencePrixUBloqueSurLigneBLRapprochee;
            set
            {
                if (_preferencePrixUBloqueSurLigneBLRapprochee == value)
                    return;

                _preferencePrixUBloqueSurLigneBLRapprochee = value;
                RaisePropertyChanged("PreferencePrixUBloqueSurLigneBLRapprochee");
            }
        }

        /// <summary>
        /// Kept as one string; this class neither parses nor validates it, so its content is stored
        /// and returned exactly as assigned.
        /// </summary>
        private string _comboIntStringStatutTransport;
        public string ComboIntStringStatutTransport
        {
            get => _comboIntStringStatutTransport;
            set
            {
                if (string.Equals(_comboIntStringStatutTransport, value, StringComparison.Ordinal))
                    return;

                _comboIntStringStatutTransport = value;
                RaisePropertyChanged("ComboIntStringStatutTransport");
            }
        }

        private string _comboIntStringEtatBonLivraison;
        public string ComboIntStringEtatBonLivraison
        {
            get => _comboIntStringEtatBonLivraison;
            set
            {
                if (string.Equals(_comboIntStringEtatBonLivraison, value, StringComparison.Ordinal))
                    return;

                _comboIntStringEtatBonLivraison = value;
                RaisePropertyChanged("ComboIntStringEtatBonLivraison");
            }
        }

        private DeviseDto _deviseDefaut;

        public DeviseDto DeviseDefaut
        {
            get => _deviseDefaut;
            set
            {
                // DeviseDto does not override Equals, so this is a reference check. Replacing the
                // currency with a new DeviseDto holding the same Code and Symbole still raises
                // DeviseDefaut, and editing fields of the current instance raises nothing.
                if (Equals(_deviseDefaut, value))
                    return;

                _deviseDefaut = value;
                RaisePropertyChanged("DeviseDefaut");
            }
        }
    }
}
