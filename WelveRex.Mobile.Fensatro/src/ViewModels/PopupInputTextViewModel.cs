/*
 * Backs a popup that collects one piece of text. TextEntry and PlaceHolderTextEntry hold the bound
 * strings, and the accept and decline commands only set MustSaveEntry to true or false without
 * touching the text.
 */
using System;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class PopupInputTextViewModel : BaseViewModel
    {
        #region Data variables
        #region Parameterless Constructor

        public PopupInputTextViewModel()
        {
            // Both commands are created once here and exposed through get-only properties, so
            // bindings always see the same instances.
            AcceptPopupCommand = new Command(AcceptPopup);
            DeclinePopupCommand = new Command(DeclinePopup);
        }

        public bool MustSaveEntry {
            get => mustSaveEntry;
            set {
                // Returning early on an equal value means accepting twice raises no second
                // notification.
                if (mustSaveEntry == value) { return; }

                mustSaveEntry = value;
                OnPropertyChanged(nameof(MustSaveEntry));
            }
        }

        private bool mustSaveEntry= false;
        private string textEntry = "";
        private string placeHolderTextEntry = "";
        #endregion

        public Command AcceptPopupCommand { get; }
        public Command DeclinePopupCommand { get; }

        #region Public Binding Variables & Accessors

        public string TextEntry {
            get => textEntry;

            set {
                // An ordinal comparison treats case differences as changes, so "abc" to "ABC"
                // still updates.
                if (string.Equals(textEntry, value, StringComparison.Ordinal)) { return; }

                SetProperty(ref textEntry, value);
            }
        }

        public string PlaceHolderTextEntry {
            get => placeHolderTextEntry;

            set {
                if (string.Equals(placeHolderTextEntry, value, StringComparison.Ordinal)) { return; }

                SetProperty(ref placeHolderTextEntry, value);
            }
        }
        #endregion
        #endregion

        #region Commands operations

        public void AcceptPopup() {
            // TextEntry is left as typed.
            MustSaveEntry = true;
        }
        public void DeclinePopup() {
            MustSaveEntry = false;
        }
        #endregion
    }
}
