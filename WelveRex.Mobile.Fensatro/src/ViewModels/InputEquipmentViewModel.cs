/*
 * Runs a weekly equipment time-entry screen. It loads the equipment lines of one Monday-based week
 * for the current dossier, work site, nature and user, and lets the user add, delete, copy and
 * edit those lines. CurrentDate is the shared state that picks the week: moving between weeks
 * reloads from the cache, while the date popup and edits reload from the server. Edits happen on
 * pages pushed on the main navigation stack or in a popup, and their Disappearing handler or
 * awaited close then sends an add or update model to the data service. Before most updates,
 * UpdateWeekHour refills the line's slot 7 with the week total, and service failures are stored in
 * LastException rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;

using Xamarin.Forms;

using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;

using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Exceptions;
using WelveRex.Mobile.Fensatro.Tools;
using WelveRex.Mobile.Fensatro.Views;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class InputEquipmentViewModel : BaseViewModel
    {
        /// <summary>
        /// Loads, adds, updates, removes and copies lines, while equipmentDataService below only
        /// turns the codes chosen in the selection page into equipment records.
        /// </summary>
        private readonly IInputEquipmentDataService inputEquipmentDataService;
        private readonly IEquipmentDataService equipmentDataService;
        /// <summary>
        /// Each command wraps one method. The commands that take a parameter receive the binding's
        /// CommandParameter as Object, and the methods check and unpack it themselves.
        /// </summary>
        public InputEquipmentViewModel(IInputEquipmentDataService inputEquipmentDataService, IEquipmentDataService equipmentDataService)
        {
            this.inputEquipmentDataService = inputEquipmentDataService;
            this.equipmentDataService = equipmentDataService;

            InputEquipmentLineTappedCommand = new Command<Object>(InputEquipmentLineTapped);
            // This only raises DisplayPopup. The list is reloaded when the view fires
            // PopupDateChangedCommand, and that reload goes to the server rather than the cache.
            OpenPopupDateCommand = new Command(() => { DisplayPopup = true; });
            PopupDateChangedCommand = new Command(async () => { await LoadInputEquipmentLineList(LoadType.LoadFromServer); });
            ShowPopupEquipmentCommand = new Command(async () => { await ShowPopupEquipment(); });
            ShowPopupEquipmentHourCommand = new Command<Object>(async (o) => { await ShowPopupEquipmentHour(o); });
            GoToNextWeekCommand = new Command(async () => { await GoToNextWeek(); });
            GoToPreviousWeekCommand = new Command(async () => { await GoToPreviousWeek(); });
            CopyDayToWeekCommand = new Command<Object>(async (o) => { await CopyDayToWeek(o); });
            CopyWeekToOtherCommand = new Command<Object>(async (o) => { await CopyWeekToOther(o); });
            CopyDayToOthersCommand = new Command<Object>(async (o) => { await CopyDayToOthers(o); });
            OpenTaskCommand = new Command<Object>(async (o) => { await OpenTask(o); });
        }

        #region Commands
        /// <summary>
        /// Every command property below is assigned once, in the constructor, through its private
        /// setter, which raises a change only when a different instance is stored.
        /// </summary>
        private Command showPopupEquipmentCommand;
        public Command ShowPopupEquipmentCommand
        {
            get => showPopupEquipmentCommand;
            private set
            {
                if (Equals(showPopupEquipmentCommand, value)) return;
                showPopupEquipmentCommand = value;
                OnPropertyChanged(nameof(ShowPopupEquipmentCommand));
            }
        }

        private Command<Object> showPopupEquipmentHourCommand;
        public Command<Object> ShowPopupEquipmentHourCommand
        {
            get => showPopupEquipmentHourCommand;
            private set
            {
                if (Equals(showPopupEquipmentHourCommand, value)) return;
                showPopupEquipmentHourCommand = value;
                OnPropertyChanged(nameof(ShowPopupEquipmentHourCommand));
            }
        }

        private Command<Object> inputEquipmentLineTappedCommand;
        public Command<Object> InputEquipmentLineTappedCommand
        {
            get => inputEquipmentLineTappedCommand;
            private set
            {
                if (Equals(inputEquipmentLineTappedCommand, value)) return;
                inputEquipmentLineTappedCommand = value;
                OnPropertyChanged(nameof(InputEquipmentLineTappedCommand));
            }
        }
        private Command openPopupDateCommand;
        public Command OpenPopupDateCommand
        {
            get => openPopupDateCommand;
            private set
            {
                if (Equals(openPopupDateCommand, value)) return;
                openPopupDateCommand = value;
                OnPropertyChanged(nameof(OpenPopupDateCommand));
            }
        }

        private Command goToNextWeekCommand;
        public Command GoToNextWeekCommand
        {
            get => goToNextWeekCommand;
            private set
            {
                if (Equals(goToNextWeekCommand, value)) return;
                goToNextWeekCommand = value;
                OnPropertyChanged(nameof(GoToNextWeekCommand));
            }
        }

        private Command goToPreviousWeekCommand;
        public Command GoToPreviousWeekCommand
        {
            get => goToPreviousWeekCommand;
            private set
            {
                if (Equals(goToPreviousWeekCommand, value)) return;
                goToPreviousWeekCommand = value;
                OnPropertyChanged(nameof(GoToPreviousWeekCommand));
            }
        }

        /// <summary>
        /// This is typed as Command but holds a Command&lt;Object&gt;, which derives from it, so
        /// the view's CommandParameter still reaches CopyDayToWeek; the same holds for the other
        /// copy commands and OpenTaskCommand.
        /// </summary>
        private Command copyDayToWeekCommand;
        public Command CopyDayToWeekCommand
        {
            get => copyDayToWeekCommand;
            private set
            {
                if (Equals(copyDayToWeekCommand, value)) return;
                copyDayToWeekCommand = value;
                OnPropertyChanged(nameof(CopyDayToWeekCommand));
            }
        }

        private Command copyWeekToOtherCommand;
        public Command CopyWeekToOtherCommand
        {
            get => copyWeekToOtherCommand;
            private set
            {
                if (Equals(copyWeekToOtherCommand, value)) return;
                copyWeekToOtherCommand = value;
                OnPropertyChanged(nameof(CopyWeekToOtherCommand));
            }
        }

        private Command copyDayToOthersCommand;
        public Command CopyDayToOthersCommand
        {
            get => copyDayToOthersCommand;
            private set
            {
                if (Equals(copyDayToOthersCommand, value)) return;
                copyDayToOthersCommand = value;
                OnPropertyChanged(nameof(CopyDayToOthersCommand));
            }
        }

        private Command popupDateChangedCommand;
        public Command PopupDateChangedCommand
        {
            get => popupDateChangedCommand;
            private set
            {
                if (Equals(popupDateChangedCommand, value)) return;
                popupDateChangedCommand = value;
                OnPropertyChanged(nameof(PopupDateChangedCommand));
            }
        }
        private Command openTaskCommand;
        public Command OpenTaskCommand
        {
            get => openTaskCommand;
            private set
            {
                if (Equals(openTaskCommand, value)) return;
                openTaskCommand = value;
                OnPropertyChanged(nameof(OpenTaskCommand));
            }
        }
        #endregion

        #region Popup
        /// <summary>
        /// The page is kept in this field so that PopupMateriel_Disappearing can read its selection
        /// after it closes. ShowPopupEquipment replaces it on each opening.
        /// </summary>
        private PopupEquipmentSelect popupEquipment;
        private PopupEquipmentSelect PopupEquipment
        {
            get => popupEquipment;
            set
            {
                if (Equals(popupEquipment, value)) return;
                popupEquipment = value;
                OnPropertyChanged(nameof(PopupEquipment));
            }
        }


        /// <summary>
        /// This is kept so that PopupEquipmentHourDisapearing can read the edited line from its
        /// view model. ShowPopupEquipmentHour replaces it on each opening.
        /// </summary>
        private PopupInputHour popupEquipmentHour;
        private PopupInputHour PopupEquipmentHour
        {
            get => popupEquipmentHour;
            set
            {
                if (Equals(popupEquipmentHour, value)) return;
                popupEquipmentHour = value;
                OnPropertyChanged(nameof(PopupEquipmentHour));
            }
        }

        #endregion

        #region Properties
        private bool displayPopup;
        public bool DisplayPopup
        {
            get => displayPopup;
            set
            {
                if (displayPopup == value) return;
                displayPopup = value;
                OnPropertyChanged(nameof(DisplayPopup));
            }
        }
        private WebLigneSaisieMateriel selectedInputEquipmentLine;
        public WebLigneSaisieMateriel SelectedInputEquipmentLine
        {
            get => selectedInputEquipmentLine;
            set
            {
                if (Equals(selectedInputEquipmentLine, value)) return;
                selectedInputEquipmentLine = value;
                OnPropertyChanged(nameof(SelectedInputEquipmentLine));
            }
        }

        /// <summary>
        /// A successful load replaces the whole collection instead of editing it in place, so this
        /// setter's change event is what makes the bound list show the new week.
        /// </summary>
        private ObservableCollection<WebLigneSaisieMateriel> listInputEquipmentLines = new ObservableCollection<WebLigneSaisieMateriel>();
        public ObservableCollection<WebLigneSaisieMateriel> ListInputEquipmentLines
        {
            get => listInputEquipmentLines;
            set
            {
                if (Equals(listInputEquipmentLines, value)) return;
                listInputEquipmentLines = value;
                OnPropertyChanged(nameof(ListInputEquipmentLines));
            }
        }

        public DateTime MinDateTime
        {
            // This reads WorkSite without a null check, so it must be set before this is read;
            // PreviousWeekValid and EnableDayButtons both depend on it.
            get => WelveRex.Mobile.Fensatro.Models.GlobaleContext.WorkSite.DateDebutChantier;
        }

        public DateTime MaxDateTime
        {
            // Going forward in time has no limit: a left swipe and GoToNextWeekCommand never check
            // this value.
            get => DateTime.MaxValue;
        }
        public bool PreviousWeekValid
        {
            get
            {
                // Valid when the week before ends on or after the site start date.
                return (DateTools.GetWeekEnd(DateTools.GoToPreviousWeek(CurrentDate), DayOfWeek.Monday) >= MinDateTime);
            }
        }

        public Boolean SaisieExecutionAuthorized
        {
            // This reads Dossier without a null check.
            get => GlobaleContext.Dossier.PreferenceEtudeExecution;
        }

        /// <summary>
        /// EnabledDay0 to EnabledDay6 follow the Jours indexes, with 0 for Monday and 6 for Sunday.
        /// Only EnableDayButtons sets them.
        /// </summary>
        private bool enabledDay0;
        public bool EnabledDay0
        {
            get => enabledDay0;
            set
            {
                if (enabledDay0 == value) return;
                enabledDay0 = value;
                OnPropertyChanged(nameof(EnabledDay0));
            }
        }
        private bool enabledDay1;
        public bool EnabledDay1
        {
            get => enabledDay1;
            set
            {
                if (enabledDay1 == value) return;
                enabledDay1 = value;
                OnPropertyChanged(nameof(EnabledDay1));
            }
        }
        private bool enabledDay2;
        public bool EnabledDay2
        {
            get => enabledDay2;
            set
            {
                if (enabledDay2 == value) return;
                enabledDay2 = value;
                OnPropertyChanged(nameof(EnabledDay2));
            }
        }
        private bool enabledDay3;
        public bool EnabledDay3
        {
            get => enabledDay3;
            set
            {
                if (enabledDay3 == value) return;
                enabledDay3 = value;
                OnPropertyChanged(nameof(EnabledDay3));
            }
        }
        private bool enabledDay4;
        public bool EnabledDay4
        {
            get => enabledDay4;
            set
            {
                if (enabledDay4 == value) return;
                enabledDay4 = value;
                OnPropertyChanged(nameof(EnabledDay4));
            }
        }
        private bool enabledDay5;
        public bool EnabledDay5
        {
            get => enabledDay5;
            set
            {
                if (enabledDay5 == value) return;
                enabledDay5 = value;
                OnPropertyChanged(nameof(EnabledDay5));
            }
        }
        private bool enabledDay6;
        public bool EnabledDay6
        {
            get => enabledDay6;
            set
            {
                if (enabledDay6 == value) return;
                enabledDay6 = value;
                OnPropertyChanged(nameof(EnabledDay6));
            }
        }

        private int natureML = 0;
        public int NatureML
        {
            get => natureML;
            set
            {
                if (natureML == value) return;
                // The list is emptied before the new nature is stored, and no reload starts here,
                // so lines for the new nature appear only after the next call to
                // LoadInputEquipmentLineList, which passes NatureML to the service.
                ListInputEquipmentLines = new ObservableCollection<WebLigneSaisieMateriel>();
                SetProperty(ref natureML, value);
            }
        }
        #endregion

        #region Date sélecteur
        private bool displayDatePopup;
        public bool DisplayDatePopup
        {
            get => displayDatePopup;
            set
            {
                if (displayDatePopup == value) return;
                displayDatePopup = value;
                OnPropertyChanged(nameof(DisplayDatePopup));
            }
        }

        /// <summary>
        /// This starts at the current time of day. Any date inside a week selects that whole week,
        /// because every consumer goes through DateTools' week helpers.
        /// </summary>
        private DateTime currentDate = DateTime.Now;
        public DateTime CurrentDate
        {
            get => currentDate;
            set
            {
                if (Equals(currentDate, value)) return;
                currentDate = value;
                // InfoDate and PreviousWeekValid are computed from CurrentDate and store nothing,
                // so their change events have to be raised here, or bound views would keep showing
                // the previous week.
                OnPropertyChanged("InfoDate");
                OnPropertyChanged("PreviousWeekValid");
                OnPropertyChanged(nameof(CurrentDate));
            }
        }

        public string InfoDate
        {
            get => $"Semaine du {DateTools.GetWeekBeginning(CurrentDate, DayOfWeek.Monday).ToShortDateString()} au {DateTools.GetWeekEnd(CurrentDate, DayOfWeek.Monday).ToShortDateString()}";
        }
        #endregion

        #region Query
        [BaseViewModel.LoadingIndicator("Rafraichissement de la liste des équipements présents...")]
        public async Task LoadInputEquipmentLineList(LoadType loadType)
        {
            // Without a dossier or work site, the method returns with the list and day buttons
            // unchanged.
            if (GlobaleContext.Dossier != null && GlobaleContext.WorkSite != null)
            {
                // The day buttons are updated before the query, so they match the new week even
                // when the query fails.
                EnableDayButtons();
                // CurrentDate is sent as it is, not as the week start, together with the nature
                // filter and the user's Guid. UserConnected is not checked by the guard above, so
                // it must already be set.
                QueryAnswer<ObservableCollection<WebLigneSaisieMateriel>> oResult = await inputEquipmentDataService.GetInputEquipmentLinesAsync(GlobaleContext.Dossier.Code, CurrentDate, GlobaleContext.WorkSite.Code, NatureML, GlobaleContext.UserConnected.Guid, string.Empty, loadType);
                // On failure the previous list stays on screen, and the error is only recorded in
                // LastException.
                if (oResult.Status == ResponseStatus.Ok)
                    ListInputEquipmentLines = oResult.Value;
                else
                    LastException = oResult.Exception;
            }
        }

        public void InputEquipmentLineTapped(Object obj)
        {
            // The parameter has to be Syncfusion's ItemTappedEventArgs: with anything else the
            // as-cast yields null and reading ItemData throws. Taps on data other than a
            // WebLigneSaisieMateriel leave the selection unchanged.
            Object oItemData = (obj as Syncfusion.ListView.XForms.ItemTappedEventArgs).ItemData;
            if (oItemData == null) return;
            if (!(oItemData is WebLigneSaisieMateriel)) return;
            SelectedInputEquipmentLine = (WebLigneSaisieMateriel)oItemData;
        }

        #endregion

        #region Popup
        [BaseViewModel.LoadingIndicator("")]
        public async Task ShowPopupEquipment()
        {
            PopupEquipment = new PopupEquipmentSelect();
            // The handler runs when the selection page leaves the screen, and that is the step
            // that turns the chosen keys into new lines. The page's BindingContext must be a
            // PopupSelectEquipmentViewModel for the cast below, which limits the choice to the
            // current nature.
            PopupEquipment.Disappearing += PopupMateriel_Disappearing;
            ((PopupSelectEquipmentViewModel)PopupEquipment.BindingContext).NatureML = NatureML;
            // This is pushed as a full page on the main navigation stack, not through
            // PopupNavigation as in OpenTask.
            await Application.Current.MainPage.Navigation.PushAsync(this.PopupEquipment);
        }

        [BaseViewModel.LoadingIndicator("Suppression d'une ligne...")]
        public async Task DeleteLineAsync(Object line)
        {
            // Only an object whose exact type is WebLigneSaisieMateriel is deleted, so null and
            // derived types are ignored. The list is reloaded from the server only after a
            // successful removal.
            if (line != null)
                if (line.GetType() == typeof(WebLigneSaisieMateriel))
                {
                    DeletePointageModel<WebLigneSaisieMateriel> oModel = new DeletePointageModel<WebLigneSaisieMateriel>() { dossier = GlobaleContext.Dossier.Code, oWebLigneToDelete = (WebLigneSaisieMateriel)line };
                    QueryAnswer<DeletePointageModel<WebLigneSaisieMateriel>> oResult = await inputEquipmentDataService.RemoveInputEquipmentLineAsync(oModel);
                    if (oResult.Status == ResponseStatus.Ok)
                        await LoadInputEquipmentLineList(LoadType.LoadFromServer);
                    else
                        LastException = oResult.Exception;
                }
        }

        public async Task SwipeGestureEvent(SwipedEventArgs e)
        {
            // A right swipe goes back one week only when PreviousWeekValid allows it; otherwise it
            // does nothing, as do up and down swipes. A left swipe always moves forward.
            switch (e.Direction)
            {
                case SwipeDirection.Right when PreviousWeekValid:
                    await GoToPreviousWeek();
                    break;
                case SwipeDirection.Left:
                    await GoToNextWeek();
                    break;
            }
        }

        [BaseViewModel.LoadingIndicator("")]
        private async void PopupMateriel_Disappearing(object sender, EventArgs e)
        {
            // Dossier, WorkSite and UserConnected are all read in the loop below, so all of them
            // are checked first.
            if (PopupEquipment.BindingContext != null
                && GlobaleContext.Dossier != null
                && GlobaleContext.WorkSite != null
                && GlobaleContext.UserConnected != null)
            {
                ObservableCollection<MaterielDto> oMateriels = new ObservableCollection<MaterielDto>();
                List<string> asListEquipmentCodes = GetListEquipmentCodes();
                MaterielListParameters oParameters = new MaterielListParameters(asListEquipmentCodes);
                // Only the selected codes are sent. If the fetch fails, oMateriels stays the empty
                // collection built above.
                QueryAnswer<ObservableCollection<MaterielDto>> oResult = await equipmentDataService.GetMaterielsAsync(oParameters);
                if (oResult.Status == ResponseStatus.Ok)
                    oMateriels = oResult.Value;
                else
                    LastException = oResult.Exception;

                //On gère les équipements sélectionnées
                int iMaterielsCount = oMateriels.Count;
                // When the fetch fails or returns nothing, no line is added and no reload happens.
                if (iMaterielsCount > 0)
                {
                    for (int oEquipmentCounter = 0; oEquipmentCounter < iMaterielsCount; oEquipmentCounter++)
                    {
                        // The busy text counts from 1. For example, with three equipments the
                        // second pass shows 2/3.
                        MessageBusy = $"Ajout de l'équipement {oEquipmentCounter + 1}/{iMaterielsCount}";
                        MaterielDto mat = oMateriels[oEquipmentCounter];
                        if (mat == null) continue;
                        // Each new line belongs to the Monday-based week that contains
                        // CurrentDate, so a line added while viewing a Thursday is filed under
                        // that week's Monday.
                        WebLigneSaisieMateriel oInputEquipmentLine = new WebLigneSaisieMateriel { Chantier = GlobaleContext.WorkSite, GuidChefChantier = GlobaleContext.UserConnected.Guid, Equipment = mat, DateDebutSemaine = DateTools.GetWeekBeginning(CurrentDate, DayOfWeek.Monday) };
                        AddPointageModel<WebLigneSaisieMateriel> oAddModel = new AddPointageModel<WebLigneSaisieMateriel>() { dossier = GlobaleContext.Dossier.Code, oWebLigneToAdd = oInputEquipmentLine };
                        QueryAnswer<AddPointageModel<WebLigneSaisieMateriel>> oResultAddPointage = await inputEquipmentDataService.AddInputEquipmentLineAsync(oAddModel);
                        // A failed add is recorded and the loop goes on to the next equipment, so
                        // LastException ends up holding the last failure only.
                        if (oResultAddPointage.Status != ResponseStatus.Ok)
                            LastException = oResultAddPointage.Exception;
                    }
                    oMateriels.Clear();
                    // The reload happens once, after all the adds, so lines added before a failure
                    // still appear.
                    await LoadInputEquipmentLineList(LoadType.LoadFromServer);
                }
            }
        }

        private List<string> GetListEquipmentCodes()
        {
            // Every element of the selection must be a KeyDto, because the foreach cast throws on
            // any other type. An empty selection gives an empty code list.
            ObservableCollection<object> oIListSelectedEquipment = ((PopupSelectEquipmentViewModel)PopupEquipment.BindingContext).ListSelectedEquipmentKeys;
            List<string> asListEquipmentCodes = new List<string>();
            foreach (KeyDto key in oIListSelectedEquipment)
                asListEquipmentCodes.Add(key.Code);
            return asListEquipmentCodes;
        }
        [BaseViewModel.LoadingIndicator("Ouverture de la saisie des heures...")]
        private async Task ShowPopupEquipmentHour(object parameters)
        {
            // The parameter is expected as an array: the line at [0] and the day index at [1].
            if (parameters is Object[] parameterArray)
            {
                WebLigneSaisieMateriel oSaisieMateriel = parameterArray[0] as WebLigneSaisieMateriel;
                // The unboxing cast needs a boxed short; a boxed int or other type throws
                // InvalidCastException.
                short iJourIndex = (short)parameterArray[1];
                // A day index of -1 or a missing line opens nothing.
                if (oSaisieMateriel != null && iJourIndex != -1)
                {
                    // The line itself is handed to the page, so edits made there change
                    // oSaisieMateriel, and the same object comes back as TargetLineInput when the
                    // page closes.
                    PopupEquipmentHour = new PopupInputHour((short)PointageLineType.LINE_TYPE_EQUIPMENT, iJourIndex, -1, oSaisieMateriel);
                    if (PopupEquipmentHour.BindingContext is PopupInputHourViewModel vm) vm.Title = "Saisie temps matériel";
                    PopupEquipmentHour.Disappearing += PopupEquipmentHourDisapearing;
                    await Application.Current.MainPage.Navigation.PushAsync(this.PopupEquipmentHour);
                }
            }
        }
        [BaseViewModel.LoadingIndicator("")]
        private async void PopupEquipmentHourDisapearing(object sender, EventArgs e)
        {
            // The checks are nested so that a closed page without a PopupInputHourViewModel, or
            // with the context incomplete, sends nothing.
            if (PopupEquipmentHour != null)
                if (PopupEquipmentHour.BindingContext != null)
                    if (PopupEquipmentHour.BindingContext is PopupInputHourViewModel)
                        if (GlobaleContext.Dossier != null
                            && GlobaleContext.WorkSite != null
                            && GlobaleContext.UserConnected != null)
                        {
                            // TargetLineInput must be a WebLigneSaisieMateriel. If it is not,
                            // webLigneTarget is null and UpdateWeekHour cannot read its Jours.
                            WebLigneSaisieMateriel webLigneTarget = ((PopupInputHourViewModel)PopupEquipmentHour.BindingContext).TargetLineInput as WebLigneSaisieMateriel;
                            // The week total is recomputed before sending, so the server receives
                            // slot 7 consistent with the day hours just entered.
                            UpdateWeekHour(webLigneTarget);
                            UpdatePointageModel<WebLigneSaisieMateriel> oModel = new UpdatePointageModel<WebLigneSaisieMateriel>() { dossier = GlobaleContext.Dossier.Code, oWebLigneToUpdate = webLigneTarget };
                            QueryAnswer<UpdatePointageModel<WebLigneSaisieMateriel>> oResult = await inputEquipmentDataService.UpdateInputEquipmentLineAsync(oModel);
                            // The list is reloaded only when the update succeeds; on failure the
                            // locally edited line stays displayed.
                            if (oResult.Status != ResponseStatus.Ok)
                                LastException = oResult.Exception;
                            else
                                await LoadInputEquipmentLineList(LoadType.LoadFromServer);
                        }
        }

        /// <summary>
        /// Jours must hold at least eight entries: indexes 0 to 6 are Monday to Sunday and index 7
        /// holds the week total, of the hours and of the three quantities. For example, 8 day hours
        /// Monday to Friday and none at the weekend give Jours[7].HeuresJour = 40.
        /// </summary>
        private void UpdateWeekHour(WebLigneSaisie oLigne)
        {
            double dJourCountTotal = 0;
            double dNuitCountTotal = 0;
            double dQuantite1Total = 0, dQuantite2Total = 0, dQuantite3Total = 0;
            for (int i = 0; i < 7; i++)
            {
                dJourCountTotal = dJourCountTotal + oLigne.Jours[i].HeuresJour;
                dNuitCountTotal = dNuitCountTotal + oLigne.Jours[i].HeuresNuit;
                dQuantite1Total = dQuantite1Total + oLigne.Jours[i].QuantiteMateriel1;
                dQuantite2Total = dQuantite2Total + oLigne.Jours[i].QuantiteMateriel2;
                dQuantite3Total = dQuantite3Total + oLigne.Jours[i].QuantiteMateriel3;
            }
            // The totals are written only after all seven days have been read, so the old slot 7
            // never enters the sum, and calling this twice gives the same result.
            oLigne.Jours[7].HeuresJour = dJourCountTotal;
            oLigne.Jours[7].HeuresNuit = dNuitCountTotal;
            oLigne.Jours[7].QuantiteMateriel1 = dQuantite1Total;
            oLigne.Jours[7].QuantiteMateriel2 = dQuantite2Total;
            oLigne.Jours[7].QuantiteMateriel3 = dQuantite3Total;
        }

        [BaseViewModel.LoadingIndicator("Copie des informations sur tous les jours de la semaine...")]
        private async Task CopyDayToWeek(object parameters)
        {
            if (parameters is Object[] oParameters)
            {
                WebLigneSaisieMateriel oLineMat = oParameters[0] as WebLigneSaisieMateriel;
                // As in ShowPopupEquipmentHour, [1] must be a boxed short. Index 7 passes this
                // check, so the week-total slot can also serve as the model.
                short iDayIndex = (short)oParameters[1];
                if (oLineMat == null || iDayIndex < 0 || iDayIndex > 7)
                    return;
                // If the user declines the confirmation, the method returns before any day is
                // changed.
                if (!await Application.Current.MainPage.DisplayAlert("Confirmation", "Voulez-vous copier les informations de ce jour sur toute la semaine de cet équipement?", "Oui", "Non"))
                    return;
                // Every day of the line takes a copy of the chosen day's entry; indexes 5 and 6 keep
                // their own values, and the week's total at index 7 is summed from the days.
                WebJour oJourModel = oLineMat.Jours[iDayIndex];
                // For example, if Wednesday holds 7 day hours and Saturday holds 4, the copy
                // leaves Monday to Friday at 7 each, and UpdateWeekHour then gives 35 + 4 = 39.
                for (int iLoop = 0; iLoop < 7; iLoop++)
                    if (iLoop != (int)DiversJoursInfo.DAY_SATURDAY_ID && iLoop != (int)DiversJoursInfo.DAY_SUNDAY_ID) //Pas de samedi-dimanche
                        oLineMat.Jours[iLoop] = JsonConvert.DeserializeObject<WebJour>(JsonConvert.SerializeObject(oJourModel));
                UpdateWeekHour(oLineMat);
                // Each task line in ListeLigne is spread the same way, using its own entry for the
                // chosen day as the model. The equipment line's days are copied from its own
                // model, not recomputed from its tasks.
                foreach (WebLigneSaisie nextLine in oLineMat.ListeLigne)
                {
                    WebJour oJourModelLigne = nextLine.Jours[iDayIndex];
                    for (int iLoop = 0; iLoop < 7; iLoop++)
                        if (iLoop != (int)DiversJoursInfo.DAY_SATURDAY_ID && iLoop != (int)DiversJoursInfo.DAY_SUNDAY_ID) //Pas de samedi-dimanche
                            nextLine.Jours[iLoop] = JsonConvert.DeserializeObject<WebJour>(JsonConvert.SerializeObject(oJourModelLigne));
                    UpdateWeekHour(nextLine);
                }
                // Only the equipment line is sent; its task lines go with it inside ListeLigne.
                UpdatePointageModel<WebLigneSaisieMateriel> oModel = new UpdatePointageModel<WebLigneSaisieMateriel>() { dossier = GlobaleContext.Dossier.Code, oWebLigneToUpdate = oLineMat };
                QueryAnswer<UpdatePointageModel<WebLigneSaisieMateriel>> oResult = await inputEquipmentDataService.UpdateInputEquipmentLineAsync(oModel);
                if (oResult.Status == ResponseStatus.Ok)
                    await LoadInputEquipmentLineList(LoadType.LoadFromServer);
                else
                    LastException = oResult.Exception;
            }
        }

        [BaseViewModel.LoadingIndicator("Copie des informations sur tous les équipements de la semaine...")]
        private async Task CopyWeekToOther(object oLine)
        {
            // The tapped line is the source; every other line currently in ListInputEquipmentLines
            // is overwritten with its days and task list.
            if (oLine is WebLigneSaisieMateriel oLineMat)
            {
                if (!await Application.Current.MainPage.DisplayAlert("Confirmation", "Voulez-vous copier les informations de cet équipement pour tous les équipements de la semaine?", "Oui", "Non"))
                    return;
                for (int iLoop = 0; iLoop < this.ListInputEquipmentLines.Count; iLoop++)
                {
                    WebLigneSaisieMateriel oLigneToUpdate = this.ListInputEquipmentLines[iLoop];
                    if (oLigneToUpdate == null) continue;
                    if (oLigneToUpdate == oLineMat) continue;
                    // Unlike CopyDayToWeek, no JSON copy is made here. The target's day slots
                    // receive the source's WebJour values directly, and the source must have at
                    // least as many Jours entries as the target.
                    for (int x = 0; x < oLigneToUpdate.Jours.Count; x++)
                        oLigneToUpdate.Jours[x] = oLineMat.Jours[x];
                    // The target's task lines are replaced by the source's non-null task lines,
                    // not merged with them.
                    oLigneToUpdate.ListeLigne.Clear();
                    for (int loop = 0; loop < oLineMat.ListeLigne.Count; loop++)
                    {
                        WebLigneSaisie oLigneModel = oLineMat.ListeLigne[loop];
                        if (oLigneModel != null) oLigneToUpdate.ListeLigne.Add(oLigneModel);
                    }
                    UpdatePointageModel<WebLigneSaisieMateriel> oModel = new UpdatePointageModel<WebLigneSaisieMateriel>() { dossier = GlobaleContext.Dossier.Code, oWebLigneToUpdate = oLigneToUpdate };
                    // The lines are updated one at a time. A failure is recorded and the loop
                    // continues, so some lines may already be saved when another fails.
                    QueryAnswer<UpdatePointageModel<WebLigneSaisieMateriel>> OResultUpdatePointage = await inputEquipmentDataService.UpdateInputEquipmentLineAsync(oModel);
                    if (OResultUpdatePointage.Status != ResponseStatus.Ok)
                        LastException = OResultUpdatePointage.Exception;
                }
                // The list is reloaded from the server whatever the updates returned, so the
                // screen shows what was actually stored.
                await LoadInputEquipmentLineList(LoadType.LoadFromServer);
            }
        }

        [BaseViewModel.LoadingIndicator("Copie des informations de ce jour sur les autres matériels...")]
        public async Task CopyDayToOthers(object parameters)
        {
            if (parameters is Object[] oParameters)
            {
                WebLigneSaisieMateriel oLine = oParameters[0] as WebLigneSaisieMateriel;
                short iDayIndex = (short)oParameters[1];
                if (oLine == null || iDayIndex < 0 || iDayIndex > 7) return;
                if (!await Application.Current.MainPage.DisplayAlert("Confirmation", "Voulez-vous copier les informations du jour de ce matériel pour tous les matériels de la semaine?", "Oui", "Non"))
                    return;

                // Here the copy itself is done by the service: only the source line and the day
                // index are sent, and no line is changed locally.
                CopyPointageModel<WebLigneSaisieMateriel> oModel = new CopyPointageModel<WebLigneSaisieMateriel>() { dossier = GlobaleContext.Dossier.Code, webLigneOrigin = oLine, day = iDayIndex };
                QueryAnswer<CopyPointageModel<WebLigneSaisieMateriel>> oResult = await inputEquipmentDataService.CopyInputEquipmentLineAsync(oModel);
                if (oResult.Status != ResponseStatus.Ok)
                    LastException = oResult.Exception;
                // The list is reloaded even after a failure, so any copies the server did make are
                // shown.
                await LoadInputEquipmentLineList(LoadType.LoadFromServer);
            }
        }

        [BaseViewModel.LoadingIndicator("")]
        public async Task OpenTask(object obj)
        {
            if (obj is WebLigneSaisieMateriel webLigne)
            {
                // This is read before the popup opens, because the popup works on the same line.
                bool hadTasks = webLigne.ListeLigne.Count > 0;
                var view = new ViewListeTache(webLigne);
                await PopupNavigation.Instance.PushAsync(view);
                // This waits until the task popup is closed and yields the task list it returns.
                var lstTask = await view.PopupClosedTask;
                // An empty list leaves a line that had no tasks untouched and sends nothing.
                if (view != null && view.PopupClosedTask != null && (lstTask.Count > 0 || hadTasks))
                {
                    // The returned list replaces the line's task lines, and the day sums below are
                    // taken from it.
                    webLigne.ListeLigne = lstTask;
                    // If Equipment is null, the interpolation gives an empty description instead
                    // of throwing.
                    MessageBusy = $"Mise à jour de {webLigne.Equipment?.Description}";
                    // Days 0 to 6 of the equipment line become the sum of its task lines. For
                    // example, tasks with 3 and 5 day hours on Monday give Jours[0].HeuresJour =
                    // 8. Slot 7 then gets the week's total.
                    for (int i = 0; i < 7; i++)
                    {
                        webLigne.Jours[i].HeuresJour = 0;
                        webLigne.Jours[i].HeuresNuit = 0;
                        webLigne.Jours[i].QuantiteMateriel1 = 0;
                        webLigne.Jours[i].QuantiteMateriel2 = 0;
                        webLigne.Jours[i].QuantiteMateriel3 = 0;
                        foreach (WebLigneSaisie item in webLigne.ListeLigne)
                        {
                            webLigne.Jours[i].HeuresJour += item.Jours[i].HeuresJour;
                            webLigne.Jours[i].HeuresNuit += item.Jours[i].HeuresNuit;
                            webLigne.Jours[i].QuantiteMateriel1 += item.Jours[i].QuantiteMateriel1;
                            webLigne.Jours[i].QuantiteMateriel2 += item.Jours[i].QuantiteMateriel2;
                            webLigne.Jours[i].QuantiteMateriel3 += item.Jours[i].QuantiteMateriel3;
                        }
                    }
                    // Slots 0 to 6 now hold the task sums, so this call refills only slot 7 from
                    // them.
                    UpdateWeekHour(webLigne);
                    var oModel = new UpdatePointageModel<WebLigneSaisieMateriel>() { dossier = GlobaleContext.Dossier.Code, oWebLigneToUpdate = webLigne };
                    var oResult = await inputEquipmentDataService.UpdateInputEquipmentLineAsync(oModel);
                    if (oResult.Status == ResponseStatus.Ok)
                    {
                        // The list is reloaded only when the update succeeds.
                        await LoadInputEquipmentLineList(LoadType.LoadFromServer);
                    }
                    else
                    {
                        LastException = oResult.Exception;
                    }
                }
            }
        }
        #endregion

        #region Previous-Next week methods
        /// <summary>
        /// Each day of the shown week is enabled only when its date is on or after the work site's
        /// start date. For example, if the site starts on that week's Thursday, Monday to Wednesday
        /// are disabled. Whole DateTime values are compared, so a time of day on either side can
        /// move the limit for the start day itself.
        /// </summary>
        private void EnableDayButtons()
        {
            DateTime dtMonday = DateTools.GetWeekBeginning(this.CurrentDate, DayOfWeek.Monday);
            this.EnabledDay0 = dtMonday.AddDays(0) >= this.MinDateTime;
            this.EnabledDay1 = dtMonday.AddDays(1) >= this.MinDateTime;
            this.EnabledDay2 = dtMonday.AddDays(2) >= this.MinDateTime;
            this.EnabledDay3 = dtMonday.AddDays(3) >= this.MinDateTime;
            this.EnabledDay4 = dtMonday.AddDays(4) >= this.MinDateTime;
            this.EnabledDay5 = dtMonday.AddDays(5) >= this.MinDateTime;
            this.EnabledDay6 = dtMonday.AddDays(6) >= this.MinDateTime;
        }

        /// <summary>
        /// PreviousWeekValid is not checked here; only SwipeGestureEvent checks it, so the command
        /// can step before the site start date if the view allows it.
        /// </summary>
        private async Task GoToPreviousWeek()
        {
            this.CurrentDate = DateTools.GoToPreviousWeek(this.CurrentDate);
            // Week changes load from the cache, unlike the date popup and edits, which go to the
            // server.
            await this.LoadInputEquipmentLineList(LoadType.UseCache);
        }

        private async Task GoToNextWeek()
        {
            this.CurrentDate = DateTools.GoToNextWeek(this.CurrentDate);
            await this.LoadInputEquipmentLineList(LoadType.UseCache);
        }
        #endregion
    }
}
