/*
 * Backs a popup for entering one day of a weekly input line. The line is TargetLineInput, and
 * TargetDayInt picks its WebJour from Jours. Day and night hours are read from and written
 * straight into that WebJour, and each setter trims the other so the day never exceeds 24 hours.
 * Rubric and activity rows are loaded from the two injected services into display collections and
 * prefilled from the day's stored entries. SaveRubricActivity writes those rows back into the
 * day's collections. ChangeDay saves before it switches TargetDayInt and reloads, because saving
 * afterwards would write the edits onto the newly selected day.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class PopupInputHourViewModel : BaseViewModel
    {
        #region Private Property Declarations
        /// <summary>
        /// Supplies the rubric list, queried with employee or equipment parameters depending on the
        /// line type.
        /// </summary>
        readonly IInputRubricDataService rubricDataService;
        /// <summary>
        /// Supplies the activity list for the current dossier.
        /// </summary>
        readonly IActivityService activityService;

        /// <summary>
        /// Held for binding through ListeActivite; the loaders in this class fill
        /// ListActivityDisplay instead.
        /// </summary>
        private ObservableCollection<WebActivite> listeActivite = new ObservableCollection<WebActivite>();
        private bool searchBarVisible;
        private ObservableCollection<LigneRubriqueViewModel> listRubricDisplay = new ObservableCollection<LigneRubriqueViewModel>();
        private ObservableCollection<LigneActiviteViewModel> listActivityDisplay = new ObservableCollection<LigneActiviteViewModel>();
        /// <summary>
        /// Index into TargetLineInput.Jours and the offset in days from DateDebutSemaine; the seven
        /// day slots are 0 to 6.
        /// </summary>
        private short targetDayInt;
        private WebLigneSaisie targetLineInput;
        #endregion

        #region Public Property Declarations

        public bool ActivityEnabled
        {
            get
            {
                // PreferenceVentilation 0 enables activity breakdown; 1 enables FamilyEnabled
                // instead, so at most one of the two is true.
                return (GlobaleContext.Dossier.PreferenceVentilation == 0);
            }
        }

        public bool FamilyEnabled
        {
            get
            {
                return (GlobaleContext.Dossier.PreferenceVentilation == 1);
            }
        }

        public bool SaisieHeuresDirect
        {
            get
            {
                return !GlobaleContext.Dossier.PreferenceEtudeExecution;
            }
        }

        public bool SearchBarVisible
        {
            get
            {
                return searchBarVisible;
            }
            set
            {
                if (searchBarVisible == value)
                {
                    return;
                }

                searchBarVisible = value;
                OnPropertyChanged(nameof(SearchBarVisible));
            }
        }

        /// <summary>
        /// The setter raises change notifications for every property derived from the day index, so
        /// bound hour fields, the date label and the day name refresh together.
        /// </summary>
        public short TargetDayInt
        {
            get
            {
                return targetDayInt;
            }
            set
            {
                if (targetDayInt == value)
                {
                    return;
                }

                targetDayInt = value;
                OnPropertyChanged(nameof(CurrentHoursDay));
                OnPropertyChanged(nameof(CurrentHoursNight));
                OnPropertyChanged(nameof(CurrentDayFormattedString));
                OnPropertyChanged(nameof(TargetDayString));
                OnPropertyChanged(nameof(TargetDay));
                OnPropertyChanged(nameof(TargetDayInt));
            }
        }
        public string TargetDayString
        {
            get
            {
                // DayOfWeek here resolves to the nested enum at the end of this class, not
                // System.DayOfWeek, so 0 yields "Lundi" and 6 yields "Dimanche".
                return ((DayOfWeek)TargetDayInt).ToString();
            }
        }
        public WebJour TargetDay
        {
            get
            {
                // Null when no line is set; otherwise the WebJour at the current index, shared by
                // reference so edits through it change the line itself.
                return TargetLineInput?.Jours[TargetDayInt];
            }
        }
        /// <summary>
        /// Sent as a string in both rubric query parameter sets.
        /// </summary>
        public short Utilisation = 2;
        public short NatureMO = -1;
        public ObservableCollection<WebActivite> ListeActivite
        {
            get
            {
                return this.listeActivite;
            }

            set {
                if (object.Equals(this.listeActivite, value))
                {
                    return;
                }
                this.listeActivite = value;
                OnPropertyChanged(nameof(ListeActivite));
            }
        }
        public ObservableCollection<LigneRubriqueViewModel> ListRubricDisplay
        {
            get
            {
                return this.listRubricDisplay;
            }

            set
            {
                if (object.Equals(this.listRubricDisplay, value))
                {
                    return;
                }
                this.listRubricDisplay = value;
                OnPropertyChanged(nameof(ListRubricDisplay));
            }
        }
        public ObservableCollection<LigneActiviteViewModel> ListActivityDisplay
        {
            get
            {
                return this.listActivityDisplay;
            }

            set
            {
                if (object.Equals(this.listActivityDisplay, value))
                {
                    return;
                }
                this.listActivityDisplay = value;
                OnPropertyChanged(nameof(ListActivityDisplay));
            }
        }
        public string CurrentDayFormattedString
        {
            get
            {
                // Builds day/month/year without zero padding from the week start plus the day
                // index, e.g. index 2 gives the date two days after DateDebutSemaine. With no
                // line, each argument is null and the result is "//".
                return string.Format("{0}/{1}/{2}", TargetLineInput?.DateDebutSemaine.AddDays(TargetDayInt).Day, TargetLineInput?.DateDebutSemaine.AddDays(TargetDayInt).Month, TargetLineInput?.DateDebutSemaine.AddDays(TargetDayInt).Year);
            }
        }
        /// <summary>
        /// Setting a new line refreshes every value read from it, including DaysVisibility, which
        /// the day-index setter does not notify.
        /// </summary>
        public WebLigneSaisie TargetLineInput
        {
            get
            {
                return targetLineInput;
            }
            set
            {
                if (object.Equals(targetLineInput, value))
                {
                    return;
                }

                targetLineInput = value;
                OnPropertyChanged(nameof(TargetDay));
                OnPropertyChanged(nameof(CurrentHoursNight));
                OnPropertyChanged(nameof(CurrentHoursDay));
                OnPropertyChanged(nameof(CurrentDayFormattedString));
                OnPropertyChanged(nameof(DaysVisibility));
                OnPropertyChanged(nameof(TargetLineInput));
            }
        }
        /// <summary>
        /// Bound to ChangeDay; the command parameter is the new day index.
        /// </summary>
        public Command CommandChangeDay { get; }
        /// <summary>
        /// Night hours of the selected day, 0 when no line is set.
        /// </summary>
        public double CurrentHoursNight
        {
            get
            {
                if (TargetLineInput == null)
                {
                    return 0;
                }
                return TargetDay.HeuresNuit;
            }
            set
            {
                // The equality test runs before negative values are clamped, so setting -1 when
                // the value is already 0 still rewrites 0 and notifies.
                if (CurrentHoursNight == value)
                {
                    return;
                }

                if (value < 0)
                {
                    value = 0;
                }
                // With no line the assignment is dropped silently and no notification is raised.
                if (TargetLineInput != null)
                {
                    TargetDay.HeuresNuit = value;
                    // Cuts day hours by the excess over 24. With day 10 and night set to 16, day
                    // becomes 10 - 2 = 8. An input above 24 ends at 24 through the setters calling
                    // each other: with day 5 and night set to 30, day gets -6, which is clamped to
                    // 0, and that call sets night back to 24.
                    if (value + CurrentHoursDay > 24)
                    {
                        CurrentHoursDay = CurrentHoursDay - (value + CurrentHoursDay - 24);
                    }

                    OnPropertyChanged(nameof(CurrentHoursNight));
                }
            }
        }
        /// <summary>
        /// Mirror of CurrentHoursNight for day hours: clamps to zero and reduces night hours when
        /// the sum would pass 24.
        /// </summary>
        public double CurrentHoursDay
        {
            get
            {
                if (TargetLineInput == null)
                {
                    return 0;
                }
                return TargetDay.HeuresJour;
            }
            set
            {
                if (CurrentHoursDay == value)
                {
                    return;
                }

                if (value < 0)
                {
                    value = 0;
                }
                if (TargetLineInput != null)
                {
                    TargetDay.HeuresJour = value;
                    if (value + CurrentHoursNight > 24)
                    {
                        CurrentHoursNight = CurrentHoursNight - (value + CurrentHoursNight - 24);
                    }

                    OnPropertyChanged(nameof(CurrentHoursDay));
                }
            }
        }

        /// <summary>
        /// Recomputed on every read, one flag per day slot, for enabling the day selector.
        /// </summary>
        public List<bool> DaysVisibility
        {
            get
            {
                return GetDaysVisibility();
            }
        }
        #endregion
        #region Public Method Declarations

        public PopupInputHourViewModel(IInputRubricDataService rubricDataService, IActivityService activityService)
        {
            // The command runs the async void ChangeDay, so the command does not wait for the save
            // and reload to finish.
            CommandChangeDay = new Command(ChangeDay);
            this.rubricDataService = rubricDataService;
            this.activityService = activityService;
        }

        public async Task OpenCloseSearchBar()
        {
            SearchBarVisible = !SearchBarVisible;
            // Completes at once; the method is async only so callers can await it like the other
            // actions.
            await Task.FromResult(true);
        }

        /// <summary>
        /// Copies the display rows back into the selected day's rubric, day-activity and
        /// night-activity collections. Nothing happens when no line is set.
        /// </summary>
        public async Task SaveRubricActivity()
        {
            var saisieRubriques = TargetDay?.SaisieRubrique;
            var saisieActivite = TargetDay?.SaisieActivite;
            var saisieActivite2 = TargetDay?.SaisieActivites2;
            if (TargetLineInput != null)
            {
                if (saisieRubriques != null)
                {
                    // Iterates over a snapshot copy of the display list.
                    foreach (LigneRubriqueViewModel oLigneRubrique in ListRubricDisplay.ToList())
                    {
                        var bIsNew = false;
                        // Matching is by code; an existing entry is always overwritten, even when
                        // the row was never set.
                        WebRubriqueImpl oRubriqueWeb = saisieRubriques.ToList().Find(obj => obj.Code == oLigneRubrique.Rubrique.Code);

                        // A new entry is created only for rows whose value has been set, so
                        // untouched rubrics add nothing to the day.
                        if (oRubriqueWeb == null && oLigneRubrique.ValeurSet)
                        {
                            oRubriqueWeb = new WebRubriqueImpl(oLigneRubrique.Rubrique);
                            bIsNew = true;
                        }

                        if (oRubriqueWeb != null)
                        {
                            // The row type picks which field is copied: a boolean is stored as 1
                            // or 0, decimal and integer go to Valeur, and text goes to Chaine.
                            // Other types leave the entry's values as they were.
                            switch (oLigneRubrique.Rubrique.Type)
                            {
                                case (short)RubriqueType.Booleen:
                                    if (oLigneRubrique.bValeur)
                                    {
                                        oRubriqueWeb.Valeur = 1;
                                    }
                                    else
                                    {
                                        oRubriqueWeb.Valeur = 0;
                                    }
                                    break;
                                case (short)RubriqueType.Decimal:
                                    oRubriqueWeb.Valeur = oLigneRubrique.dValeur;
                                    break;
                                case (short)RubriqueType.Entier:
                                    oRubriqueWeb.Valeur = oLigneRubrique.nValeur;
                                    break;
                                case (short)RubriqueType.Texte:
                                    oRubriqueWeb.Chaine = oLigneRubrique.Chaine;
                                    break;
                            }
                            // New entries are added only after their value is filled in.
                            if (bIsNew)
                            {
                                saisieRubriques.Add(oRubriqueWeb);
                            }
                        }
                    }
                }


                if (saisieActivite != null)
                {
                    foreach (LigneActiviteViewModel oLigneActivite in ListActivityDisplay.ToList())
                    {
                        var bIsNew = false;
                        WebRubriqueImpl oRubriqueWeb = saisieActivite.ToList().Find(obj => obj.Code == oLigneActivite.Activite.Code);

                        // Day activity entries are created only for a positive value, but an
                        // existing entry is updated even to zero.
                        if (oRubriqueWeb == null && oLigneActivite.Valeur > 0)
                        {
                            oRubriqueWeb = new WebRubriqueImpl(oLigneActivite.Activite);
                            bIsNew = true;
                        }

                        if (oRubriqueWeb != null)
                        {
                            oRubriqueWeb.Valeur = oLigneActivite.Valeur;

                            if (bIsNew)
                            {
                                saisieActivite.Add(oRubriqueWeb);
                            }
                        }
                    }
                }

                // Night values from the same rows go to the second activity collection, following
                // the same create-only-if-positive rule.
                if (saisieActivite2 != null)
                {
                    foreach (LigneActiviteViewModel oLigneActivite in ListActivityDisplay.ToList())
                    {
                        var bIsNew = false;
                        WebRubriqueImpl oRubriqueWeb = saisieActivite2.ToList().Find(obj => obj.Code == oLigneActivite.Activite.Code);

                        if (oRubriqueWeb == null && oLigneActivite.ValeurNuit > 0)
                        {
                            oRubriqueWeb = new WebRubriqueImpl(oLigneActivite.Activite);
                            bIsNew = true;
                        }

                        if (oRubriqueWeb != null)
                        {
                            oRubriqueWeb.Valeur = oLigneActivite.ValeurNuit;

                            if (bIsNew)
                            {
                                saisieActivite2.Add(oRubriqueWeb);
                            }
                        }
                    }
                }
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// Change the display day
        /// </summary>
        /// <param name="obj"></param>
        [LoadingIndicator]
        public async void ChangeDay(object obj)
        {
            // Converted before saving, so an unconvertible parameter throws before anything is
            // written.
            var newDayInt = Convert.ToInt16(obj);
            // Must come before the index changes, because SaveRubricActivity writes to whichever
            // day TargetDay currently returns.
            await SaveRubricActivity();
            TargetDayInt = newDayInt;
            // Both lists reload from the cache in parallel, rebuilding the rows with the new day's
            // stored values.
            Task oTaskActivity = LoadListActivite(LoadType.UseCache);
            Task oTaskRubriques = LoadListRubriques(LoadType.UseCache);
            await Task.WhenAll(oTaskActivity, oTaskRubriques);
        }

        /// <summary>
        /// Replaces ListRubricDisplay with the rubrics that apply to the current line, each row
        /// prefilled from the selected day.
        /// </summary>
        [LoadingIndicator()]
        public async Task LoadListRubriques(LoadType loadType = LoadType.UseCache)
        {
            var sCodeSalarie = string.Empty;
            var sCodeMateriel = string.Empty;

            if (TargetLineInput is WebLigneSaisieSalarie)
            {
                sCodeSalarie = (TargetLineInput as WebLigneSaisieSalarie).Salarie.Code;
            }
            if (TargetLineInput is WebLigneSaisieMateriel)
            {
                sCodeMateriel = (TargetLineInput as WebLigneSaisieMateriel).Equipment.Code;
            }
            QueryAnswer<ObservableCollection<RubriqueDto>> queryAnswer;
            // An employee line with a non-empty code uses employee parameters, including its
            // NatureMO as a number string. Every other case, including a line of neither type,
            // queries with equipment parameters, where the code may be empty.
            if (!string.IsNullOrEmpty(sCodeSalarie))
            {
                var parameters = new RubriqueSalarieParameters()
                {
                    Dossier = GlobaleContext.Dossier.Code,
                    CodeChantier = GlobaleContext.WorkSite.Code,
                    Utilisation = this.Utilisation.ToString(),
                    NatureMO = ((int)((WebLigneSaisieSalarie)TargetLineInput).Salarie.NatureMO).ToString(),
                    CodeSalarie = sCodeSalarie
                };
                queryAnswer = await rubricDataService.GetRubricListAsync(parameters, loadType);
            }
            else
            {
                var parameters = new RubriqueMaterielParameters()
                {
                    Dossier = GlobaleContext.Dossier.Code,
                    CodeChantier = GlobaleContext.WorkSite.Code,
                    Utilisation = this.Utilisation.ToString(),
                    CodeMateriel = sCodeMateriel
                };
                queryAnswer = await rubricDataService.GetRubricListAsync(parameters, loadType);
            }
            if (queryAnswer.Status == ResponseStatus.Ok)
            {
                var oListRubriqueDto = queryAnswer.Value;
                var saisieRubrique = TargetDay?.SaisieRubrique;

                // Cleared only on success; on failure the previous rows stay displayed.
                ListRubricDisplay.Clear();
                foreach (RubriqueDto rubrique in oListRubriqueDto)
                {

                    LigneRubriqueViewModel oLigneRubrique = new LigneRubriqueViewModel(rubrique);
                    ListRubricDisplay.Add(oLigneRubrique);
                    // search actual value for rubric
                    var oCurrentLigneSaisie = saisieRubrique?.ToList().Find(obj => obj.CodeRubrique.Code == rubrique.Code);
                    if (oCurrentLigneSaisie != null && oLigneRubrique != null)
                    {
                        oLigneRubrique.Chaine = oCurrentLigneSaisie.Chaine;
                        oLigneRubrique.dValeur = oCurrentLigneSaisie.Valeur;
                        // The integer view truncates the stored value, e.g. 2.7 becomes 2. The
                        // boolean is set only when the value is positive and is otherwise left at
                        // the row's default.
                        oLigneRubrique.nValeur = (int)oCurrentLigneSaisie.Valeur;
                        if (oCurrentLigneSaisie.Valeur > 0)
                        {
                            oLigneRubrique.bValeur = true;
                        }
                    }
                }
            }
            else
            {
                // Errors are recorded on the base view model instead of being thrown.
                LastException = queryAnswer.Exception;
            }
        }

        /// <summary>
        /// Replaces ListActivityDisplay with the dossier's activities that suit the line type, each
        /// row prefilled with the selected day's day and night values.
        /// </summary>
        [LoadingIndicator()]
        public async Task LoadListActivite(LoadType loadType = LoadType.UseCache)
        {
            var queryAnswer = await activityService.GetActivityListAsync(GlobaleContext.Dossier.Code, loadType);

            if (queryAnswer.Status == ResponseStatus.Ok)
            {
                var listeActivity = queryAnswer.Value;
                ObservableCollection<WebRubriqueImpl> saisieActivite = TargetDay?.SaisieActivite;
                ObservableCollection<WebRubriqueImpl> saisieActivite2 = TargetDay?.SaisieActivites2;
                ListActivityDisplay.Clear();
                foreach (var oTmpActivity in listeActivity.ToList())
                {
                    // Activities with Utilisation 1 are hidden on equipment lines and those with 0
                    // on employee lines; any other Utilisation value is shown for both.
                    if (!(oTmpActivity.Utilisation == 1 && TargetLineInput is WebLigneSaisieMateriel ||
                      oTmpActivity.Utilisation == 0 && TargetLineInput is WebLigneSaisieSalarie))
                    {
                        LigneActiviteViewModel oLigneActivite = new LigneActiviteViewModel(oTmpActivity);
                        ListActivityDisplay.Add(oLigneActivite);
                        // search actual value for activity
                        var oCurrentLigneSaisie = saisieActivite?.ToList().Find(obj => obj.CodeRubrique.Code == oTmpActivity.Code);
                        if (oCurrentLigneSaisie != null && oLigneActivite != null)
                        {
                            oLigneActivite.Valeur = oCurrentLigneSaisie.Valeur;
                        }
                        // Night values are looked up separately in the second activity collection;
                        // a missing entry leaves ValeurNuit at the row's default.
                        oCurrentLigneSaisie = saisieActivite2?.ToList().Find(obj => obj.CodeRubrique.Code == oTmpActivity.Code);
                        if (oCurrentLigneSaisie != null && oLigneActivite != null)
                        {
                            oLigneActivite.ValeurNuit = oCurrentLigneSaisie.Valeur;
                        }
                    }
                }
            }
            else
            {
                LastException = queryAnswer.Exception;
            }
        }
        #endregion

        /// <summary>
        /// For each of the seven days from the week start, a date before the work site's start
        /// gives false. Otherwise the flag is the day's IsModifiable, and a null day adds no entry,
        /// so the list can hold fewer than seven flags. With no line set, the list is empty.
        /// </summary>
        private List<bool> GetDaysVisibility()
        {
            List<bool> bKeepEnabled = new List<bool>();
            if (TargetLineInput != null)
            {
                var dateTmp = TargetLineInput.DateDebutSemaine;
                for (int i = 0; i < 7; i++)
                {
                    if (dateTmp.AddDays(i) >= GlobaleContext.WorkSite.DateDebutChantier)
                    {
                        var oJour = TargetLineInput.Jours[i];
                        if (oJour != null)
                        {
                            bKeepEnabled.Add(oJour.IsModifiable);
                        }
                    }
                    else
                    {
                        bKeepEnabled.Add(false);
                    }
                }
            }
            return bKeepEnabled;
        }

        /// <summary>
        /// Nested here so TargetDayString gets these names; values 0 to 6 line up with the Jours
        /// indexes, and Semaine is 7, one past the last day slot.
        /// </summary>
        enum DayOfWeek : int
        {
            Lundi = 0,
            Mardi = 1,
            Mercredi = 2,
            Jeudi = 3,
            Vendredi = 4,
            Samedi = 5,
            Dimanche = 6,
            Semaine = 7
        }
    }
}
