/*
 * Backs a weekly entry screen built around one entry line, LigneSaisie. Each time a different line
 * is assigned, its week start date is compared with the work site start date to set seven per-day
 * enabled flags. OpenSelectTache shows a task picker. When it returns a WebTache whose budget
 * location is not yet in the line's ListeLigne, it adds a child line that copies the parent's week
 * fields and per-day unit settings. OpenDetailedInput opens a quantity popup or an hours popup for
 * one day and returns the edited WebJour. OpenDetailCommand calls it from bindings. Both popups
 * are pushed through the IPopupNavigation passed to the constructor.
 */
using Rg.Plugins.Popup.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WelveRex.Mobile.Fensatro.Helpers;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Views;
using WelveRex.Mobile.Fensatro.Views.PopupEntry;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class ListeTacheViewModel : BaseViewModel
    {
        #region Properties

        #region General Input

        #region Commands

        #region OpenDetailCommand

        /// <summary>
        /// Injected popup service used by OpenSelectTache and OpenDetailedInput; it is assigned
        /// once, in the constructor.
        /// </summary>
        private readonly IPopupNavigation popupNavigation;

        private ICommand _openDetailCommand;
        /// <summary>
        ///     Open detailed linesEvent Command
        /// </summary>
        public ICommand OpenDetailCommand
        {
            get => _openDetailCommand;
            private set
            {
                if (Equals(_openDetailCommand, value))
                    return;

                _openDetailCommand = value;
                OnPropertyChanged(nameof(OpenDetailCommand));
            }
        }

        #endregion OpenDetailCommand

        #endregion Commands

        #region Entry line

        /// <summary>
        /// Starts as a new instance rather than null, so the getter returns a line before any
        /// assignment.
        /// </summary>
        private WebLigneSaisie _ligneSaisie = new();
        /// <summary>
        /// Gets or Sets the entry line
        /// </summary>
        public WebLigneSaisie LigneSaisie
        {
            get => _ligneSaisie;
            set
            {
                // The early return means SetEnabledDays runs only when a different line is
                // assigned. It runs after SetProperty so it reads the new line's week start.
                if (Equals(_ligneSaisie, value))
                    return;
                 SetProperty(ref _ligneSaisie, value);
                SetEnabledDays(_ligneSaisie.DateDebutSemaine);
            }
        }

        private string _libelleMOML = string.Empty;

        public string LibelleMOML
        {
            get => _libelleMOML;
            set
            {
                if (string.Equals(_libelleMOML, value))
                    return;

                _libelleMOML = value;
                OnPropertyChanged(nameof(LibelleMOML));
            }
        }


        /// <summary>
        /// Read from GlobaleContext on every access rather than cached, so it follows whichever
        /// work site is current when SetEnabledDays runs.
        /// </summary>
        public DateTime MinDateTime { get => GlobaleContext.WorkSite.DateDebutChantier; }

        /// <summary>
        /// EnabledDay0 to EnabledDay6 stand for offsets 0 to 6 from the week start. Each raises
        /// PropertyChanged only when its value actually changes, and SetEnabledDays sets all seven
        /// together.
        /// </summary>
        private bool _enabledDay0;
        /// <summary>
        /// Property for checking if the day is enabled or not
        /// </summary>
        public bool EnabledDay0

        {
            get => _enabledDay0;
            set
            {
                if (_enabledDay0 == value) return;
                _enabledDay0 = value;
                OnPropertyChanged(nameof(EnabledDay0));
            }
        }

        private bool _enabledDay1;
        /// <summary>
        /// Property for checking if the day is enabled or not
        /// </summary>
        public bool EnabledDay1

        {
            get => _enabledDay1;
            set
            {
                if (_enabledDay1 == value) return;
                _enabledDay1 = value;
                OnPropertyChanged(nameof(EnabledDay1));
            }
        }

        private bool _enabledDay2;
        /// <summary>
        /// Property for checking if the day is enabled or not
        /// </summary>
        public bool EnabledDay2

        {
            get { return _enabledDay2; }
            set
            {
                if (_enabledDay2 == value) return;
                _enabledDay2 = value;
                OnPropertyChanged(nameof(EnabledDay2));
            }
        }

        private bool _enabledDay3;
        /// <summary>
        /// Property for checking if the day is enabled or not
        /// </summary>
        public bool EnabledDay3

        {
            get { return _enabledDay3; }
            set
            {
                if (_enabledDay3 == value) return;
                _enabledDay3 = value;
                OnPropertyChanged(nameof(EnabledDay3));
            }
        }

        private bool _enabledDay4;
        /// <summary>
        /// Property for checking if the day is enabled or not
        /// </summary>
        public bool EnabledDay4

        {
            get => _enabledDay4;
            set
            {
                if (_enabledDay4 == value) return;
                _enabledDay4 = value;
                OnPropertyChanged(nameof(EnabledDay4));
            }
        }

        private bool _enabledDay5;
        /// <summary>
        /// Property for checking if the day is enabled or not
        /// </summary>
        public bool EnabledDay5

        {
            get => _enabledDay5;
            set
            {
                if (_enabledDay5 == value) return;
                _enabledDay5 = value;
                OnPropertyChanged(nameof(EnabledDay5));
            }

        }

        private bool _enabledDay6;
        /// <summary>
        /// Property for checking if the day is enabled or not
        /// </summary>
        public bool EnabledDay6

        {
            get => _enabledDay6;
            set
            {
                if (_enabledDay6 == value) return;
                _enabledDay6 = value;
                OnPropertyChanged(nameof(EnabledDay6));
            }
        }
        #endregion Entry line

        #endregion General Input

        #endregion Properties

        /// <summary>
        /// Awaiting PushAsync only shows the popup; the selection arrives through PageClosedTask
        /// when the popup closes. Any result other than a WebTache leaves the line unchanged.
        /// </summary>
        public async Task OpenSelectTache()
        {
            PopupSelectTache popup = new();

            await popupNavigation.PushAsync(popup, true);

            if (popup != null && popup.PageClosedTask != null)
            {
                if (await popup?.PageClosedTask is WebTache ret)
                {
                    // A task whose EmplacementBudget already matches a child line's NiveauSd adds
                    // nothing. SingleOrDefault throws instead of returning if two existing
                    // children share that NiveauSd.
                    if (LigneSaisie.ListeLigne.SingleOrDefault(x => x.NiveauSd == ret.EmplacementBudget) != null)
                        return;

                    // The child shares the parent's site, year, week and site-manager identity,
                    // and takes its level and label from the chosen task.
                    WebLigneSaisie ligneSaisie = new()
                    {
                        Chantier = LigneSaisie.Chantier,
                        Annee = LigneSaisie.Annee,
                        DateDebutSemaine = LigneSaisie.DateDebutSemaine,
                        GuidChefChantier = LigneSaisie.GuidChefChantier,
                        NumSemaine = LigneSaisie.NumSemaine,
                        NiveauSd = ret.EmplacementBudget,
                        LibelleLigneChantier = ret.Description
                    };

                    // Eight day entries are built from parent Jours indexes 0 to 7, so the parent
                    // must already hold at least eight; otherwise indexing throws. This count is
                    // independent of the seven enabled flags.
                    for (int i = 0; i < 8; i++)
                    {
                        WebJour j = new()
                        {
                            IsMateriel = typeof(WebLigneSaisieMateriel) == _ligneSaisie.GetType(),
                            UniteMateriel1 = _ligneSaisie.Jours[i].UniteMateriel1,
                            UniteMateriel2 = _ligneSaisie.Jours[i].UniteMateriel2,
                            UniteMateriel3 = _ligneSaisie.Jours[i].UniteMateriel3,
                            CodeDossierUniteMateriel1 = _ligneSaisie.Jours[i].CodeDossierUniteMateriel1,
                            CodeDossierUniteMateriel2 = _ligneSaisie.Jours[i].CodeDossierUniteMateriel2,
                            CodeDossierUniteMateriel3 = _ligneSaisie.Jours[i].CodeDossierUniteMateriel3,
                            ConvertUnite1 = _ligneSaisie.Jours[i].ConvertUnite1,
                            ConvertUnite2 = _ligneSaisie.Jours[i].ConvertUnite2,
                            ConvertUnite3 = _ligneSaisie.Jours[i].ConvertUnite3
                        };

                        ligneSaisie.Jours.Add(j);
                    }

                    // The child is added to the parent's list instead of being assigned to
                    // LigneSaisie, so the setter does not run and the day flags stay as they were.
                    LigneSaisie.ListeLigne.Add(ligneSaisie);
                }
            }
        }

        /// <summary>
        /// Returns the WebJour produced by the popup, or null when the popup closes with any other
        /// result. It is also reached through OpenDetailCommand.
        /// </summary>
        public async Task<WebJour> OpenDetailedInput(IWebJour webJour)
        {
            AwaitableRgPopup popup;
            // A material day gets the quantity entry popup; any other day gets the hours entry
            // popup.
            if (webJour.IsMateriel)
            {
                popup = new PopupEntryDetailQuantity(webJour);
            }
            else
            {
                popup = new PopupEntryDetailHours(webJour);
            }

            await popupNavigation.PushAsync(popup, true);

            if (await popup?.PageClosedTask is WebJour ret)
            {
                return ret;
            }

            return null;
        }

        /// <summary>
        /// Day i is enabled when week start plus i days is on or after MinDateTime, compared as
        /// full DateTime values including time of day. Example: if the work site starts exactly two
        /// days after the week start, days 0 and 1 are disabled and days 2 to 6 are enabled.
        /// </summary>
        private void SetEnabledDays(DateTime dateDebutSemaine)
        {
            EnabledDay0 = dateDebutSemaine >= MinDateTime;
            EnabledDay1 = dateDebutSemaine.AddDays(1) >= MinDateTime;
            EnabledDay2 = dateDebutSemaine.AddDays(2) >= MinDateTime;
            EnabledDay3 = dateDebutSemaine.AddDays(3) >= MinDateTime;
            EnabledDay4 = dateDebutSemaine.AddDays(4) >= MinDateTime;
            EnabledDay5 = dateDebutSemaine.AddDays(5) >= MinDateTime;
            EnabledDay6 = dateDebutSemaine.AddDays(6) >= MinDateTime;
        }

        public ListeTacheViewModel(IPopupNavigation popupNavigation)
        {

            // The command passes the bound IWebJour through and discards the returned WebJour.
            OpenDetailCommand = new Command<IWebJour>(async webJour =>
            {
                await OpenDetailedInput(webJour);
            });

            // Assigning the service after the command is built is fine, because the lambda only
            // runs when the command is later executed.
            this.popupNavigation = popupNavigation;
        }
    }
}
