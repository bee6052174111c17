/*
 * Backs a popup where the user taps one heading in a Syncfusion list and then confirms it.
 * RubriqueTappedCommand takes the tapped item from the ItemTappedEventArgs and stores it in
 * SelectedRubrique, whose setter also copies its Code into SelectedRubriqueCode. Taps are ignored
 * while bCanSelectRubrique is false. ValidateCommand sets bIsValidate and pops the page when a
 * heading is selected; otherwise it shows an alert and stays on the page.
 */
using System;
using System.Collections.ObjectModel;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class PopupSelectRubricViewModel : BaseViewModel
    {
        #region Members
        private ObservableCollection<WebRubrique> _listRubric = new ObservableCollection<WebRubrique>();
        /// <summary>
        /// Starts as null, so OnValidate refuses until a heading is tapped.
        /// </summary>
        private WebRubrique _selectedRubrique;
        private double _valueRubrique;
        /// <summary>
        /// Empty rather than null before any selection, so bound text shows nothing.
        /// </summary>
        private string _selectedRubriqueCode = "";
        /// <summary>
        /// Both commands are created once in the constructor and exposed read-only.
        /// </summary>
        public Command<object> RubriqueTappedCommand { get; }
        public Command ValidateCommand { get; }
        /// <summary>
        /// Becomes true only in OnValidate, so it stays false if the page is left without
        /// confirming.
        /// </summary>
        private bool bValidate = false;
        /// <summary>
        /// True by default so taps select; setting it false freezes the current selection.
        /// </summary>
        private bool bCanSelectRubric = true;

        #endregion
        #region Properties

        public WebRubrique SelectedRubrique
        {
            get => _selectedRubrique;
            set
            {
                if (Equals(_selectedRubrique, value))
                {
                    return;
                }
                SetProperty(ref _selectedRubrique, value);
                // Runs after the selection is stored, keeping the code in step; tapping a heading
                // whose Code is "A1" sets SelectedRubriqueCode to "A1".
                SelectedRubriqueCode = value.Code;
            }
        }

        public double ValueRubrique
        {
            get => _valueRubrique;
            set
            {
                // Exact double comparison: only an identical value skips notification.
                if (_valueRubrique == value)
                {
                    return;
                }
                SetProperty(ref _valueRubrique, value);
            }
        }

        public string SelectedRubriqueCode
        {
            get => _selectedRubriqueCode;
            set
            {
                if (string.Equals(_selectedRubriqueCode, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetProperty(ref _selectedRubriqueCode, value);
            }
        }
        public bool bIsValidate
        {
            get => bValidate;
            set
            {
                if (bValidate == value)
                {
                    return;
                }

                bValidate = value;

                OnPropertyChanged(nameof(bIsValidate));
            }
        }

        public bool bCanSelectRubrique
        {
            get => bCanSelectRubric;
            set
            {
                if (bCanSelectRubric == value)
                {
                    return;
                }

                bCanSelectRubric = value;

                OnPropertyChanged(nameof(bCanSelectRubrique));
            }
        }

        public ObservableCollection<WebRubrique> ListRubrique
        {
            get => _listRubric;
            set
            {
                // Compares through the getter, which returns the same field.
                if (Equals(ListRubrique, value))
                {
                    return;
                }
                SetProperty(ref _listRubric, value);
            }
        }

        #endregion

        #region Constructeur

        public PopupSelectRubricViewModel()
        {
            RubriqueTappedCommand = new Command<object>(SelectRubrique);
            ValidateCommand = new Command(OnValidate);
        }

        #endregion
        #region Methodes

        private void SelectRubrique(object sender) 
        {
            if (bCanSelectRubrique)
            {
                // The command parameter is expected to be Syncfusion's ItemTappedEventArgs;
                // ItemData holds the bound list item.
                object item = (sender as Syncfusion.ListView.XForms.ItemTappedEventArgs).ItemData;
                // A tap without item data leaves the current selection unchanged.
                if (item == null)
                {
                    return;
                }

                SelectedRubrique = (item as WebRubrique);
            }
        }


        /// <summary>
        /// Valide la sélection de la rubrique
        /// </summary>
        private async void OnValidate()
        {
            if (SelectedRubrique != null)
            {
                // Set before PopAsync, so the flag is already true when the page is removed.
                bIsValidate = true;
                // Pops the MainPage navigation stack, not the Rg popup stack.
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
            }
            else
            {
                // Without a selection the user only sees an alert, and bIsValidate is left
                // unchanged.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Validation impossible", "Aucune rubrique n'a été selectionné", "OK");
            }
        }
        #endregion
    }
}
