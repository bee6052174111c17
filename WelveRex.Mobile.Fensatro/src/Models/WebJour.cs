/*
 * Holds one day's entry for binding: setting the day or night hours also raises a change for
 * HeuresTotales, and setting a unit also raises a change for its visibility flag, because those
 * computed properties have no setters of their own to notify. The rubric and activity collections
 * are created empty with the object, so a new day never holds null there. Equipment days use the
 * three quantity and unit pairs. Cout, the times of day and the conversion lists are plain values
 * that raise no notification when set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Interfaces;

namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// One day of a time-entry line: hours of day and night, or up to three equipment quantities,
    /// and the rubrics and activities entered on it.
    /// </summary>
    public class WebJour : NotifyObject, IWebJour
    {
        public WebMoney Cout { get; set; }
        public System.DateTime DateJour { get; set; }
        /// <summary>
        /// Created here so each new day starts with empty collections; replacing a collection
        /// through its setter raises no change notification.
        /// </summary>
        public ObservableCollection<WebRubriqueImpl> SaisieRubrique { get; set; } = new ObservableCollection<WebRubriqueImpl>();
        public ObservableCollection<WebRubriqueImpl> SaisieActivite { get; set; } = new ObservableCollection<WebRubriqueImpl>();
        public ObservableCollection<WebRubriqueImpl> SaisieActivites2 { get; set; } = new ObservableCollection<WebRubriqueImpl>();

        private double _heuresNuit;
        public double HeuresNuit
        {
            get => _heuresNuit;
            set
            {
                // The total is announced again only when SetProperty reports a change, e.g.
                // HeuresJour going from 7 to 8 with HeuresNuit at 2 makes HeuresTotales 10.
                if (SetProperty(ref _heuresNuit, value))
                    RaisePropertyChanged(nameof(HeuresTotales));
            }
        }

        private double _heuresJour;
        public double HeuresJour
        {
            get => _heuresJour;
            set
            {
                if (SetProperty(ref _heuresJour, value))
                    RaisePropertyChanged(nameof(HeuresTotales));
            }
        }

        /// <summary>
        /// Computed on each read with no backing field, so it stays current only because both hour
        /// setters raise its change; any new input to the sum needs the same call. E.g. 7.5 hours
        /// of day and 1.5 of night give 9.
        /// </summary>
        public double HeuresTotales => HeuresJour + HeuresNuit;

        /// <summary>
        /// Every new day starts as modifiable.
        /// </summary>
        public bool IsModifiable { get; set; } = true;
        public bool IsMateriel { get; set; }
        /// <summary>
        /// The start and end of the morning and of the evening are held as separate hour and minute
        /// numbers, with no check of range or order and no notification.
        /// </summary>
        public double StartMorningH { get; set; }
        public double StartMorningM { get; set; }
        public double EndMorningH { get; set; }
        public double EndMorningM { get; set; }
        public double StartEveningH { get; set; }
        public double StartEveningM { get; set; }
        public double EndEveningH { get; set; }
        public double EndEveningM { get; set; }

        private double _quantiteMateriel1;
        public double QuantiteMateriel1
        {
            get => _quantiteMateriel1;
            set => SetProperty(ref _quantiteMateriel1, value);
        }

        private double _quantiteMateriel2;
        public double QuantiteMateriel2
        {
            get => _quantiteMateriel2;
            set => SetProperty(ref _quantiteMateriel2, value);
        }

        private double _quantiteMateriel3;
        public double QuantiteMateriel3
        {
            get => _quantiteMateriel3;
            set => SetProperty(ref _quantiteMateriel3, value);
        }

        private string _uniteMateriel1;
        public string UniteMateriel1
        {
            get => _uniteMateriel1;
            set
            {
                // Also announces UniteMateriel1Visible, so a field bound to it appears or hides
                // when the unit is set or cleared; null and empty both count as no unit.
                if (SetProperty(ref _uniteMateriel1, value))
                    RaisePropertyChanged(nameof(UniteMateriel1Visible));
            }
        }

        /// <summary>
        /// The quantity 1 is entered only when the equipment has a unit 1.
        /// </summary>
        public bool UniteMateriel1Visible => !string.IsNullOrEmpty(UniteMateriel1);

        private string _uniteMateriel2;
        public string UniteMateriel2
        {
            get => _uniteMateriel2;
            set
            {
                if (SetProperty(ref _uniteMateriel2, value))
                    RaisePropertyChanged(nameof(UniteMateriel2Visible));
            }
        }

        /// <summary>
        /// The quantity 2 is entered only when the equipment has a unit 2.
        /// </summary>
        public bool UniteMateriel2Visible => !string.IsNullOrEmpty(UniteMateriel2);

        private string _uniteMateriel3;
        public string UniteMateriel3
        {
            get => _uniteMateriel3;
            set
            {
                if (SetProperty(ref _uniteMateriel3, value))
                    RaisePropertyChanged(nameof(UniteMateriel3Visible));
            }
        }

        /// <summary>
        /// The quantity 3 is entered only when the equipment has a unit 3.
        /// </summary>
        public bool UniteMateriel3Visible => !string.IsNullOrEmpty(UniteMateriel3);

        /// <summary>
        /// Plain values with no notification: a change to them after binding is not announced.
        /// </summary>
        public string CodeDossierUniteMateriel1 { get; set; }
        public string CodeDossierUniteMateriel2 { get; set; }
        public string CodeDossierUniteMateriel3 { get; set; }
        public IList<string> ConvertUnite1 { get; set; }
        public IList<string> ConvertUnite2 { get; set; }
        public IList<string> ConvertUnite3 { get; set; }
    }
}
