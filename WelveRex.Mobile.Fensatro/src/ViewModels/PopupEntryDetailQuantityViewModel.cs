/*
 * Exposes the three material quantities and unit labels of one IWebJour for binding. Quantity
 * edits are written straight to that object, and a change notice is raised only when the value
 * differs. Each unit label is read-only and decides whether its row is shown.
 */
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class PopupEntryDetailQuantityViewModel : BaseViewModel
    {
        /// <summary>
        /// The view model holds no copy of the quantities, so the instance passed in is the one
        /// edited.
        /// </summary>
        public readonly IWebJour TargetDay;
        public double QuantiteMateriel1
        {
            get => TargetDay.QuantiteMateriel1;
            set
            {
                if (QuantiteMateriel1 == value) return;
                // Unlike the hours popup, quantities are stored as given, with no range limit or
                // sign check.
                TargetDay.QuantiteMateriel1 = value;
                OnPropertyChanged(nameof(QuantiteMateriel1));
            }
        }
        public double QuantiteMateriel2
        {
            get => TargetDay.QuantiteMateriel2;
            set
            {
                if (QuantiteMateriel2 == value) return;
                TargetDay.QuantiteMateriel2 = value;
                OnPropertyChanged(nameof(QuantiteMateriel2));
            }
        }
        public double QuantiteMateriel3
        {
            get => TargetDay.QuantiteMateriel3;
            set
            {
                if (QuantiteMateriel3 == value) return;
                TargetDay.QuantiteMateriel3 = value;
                OnPropertyChanged(nameof(QuantiteMateriel3));
            }
        }

        public string UniteMateriel1 => TargetDay.UniteMateriel1;
        public string UniteMateriel2 => TargetDay.UniteMateriel2;
        public string UniteMateriel3 => TargetDay.UniteMateriel3;

        /// <summary>
        /// A null or empty unit hides its row. These flags are worked out on each read, and this
        /// class raises no change notice for them or for the units.
        /// </summary>
        public bool UniteMateriel1Visible => !string.IsNullOrEmpty(UniteMateriel1);
        public bool UniteMateriel2Visible => !string.IsNullOrEmpty(UniteMateriel2);
        public bool UniteMateriel3Visible => !string.IsNullOrEmpty(UniteMateriel3);

        /// <summary>
        /// Without an argument, edits land in a fresh WebJour that only this view model holds,
        /// reachable afterwards through TargetDay.
        /// </summary>
        public PopupEntryDetailQuantityViewModel() : this(new WebJour())
        {

        }

        public PopupEntryDetailQuantityViewModel(IWebJour jour)
        {
            this.TargetDay = jour;
        }
    }
}
