using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Exceptions;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Tools;
using WelveRex.Mobile.Fensatro.Views;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class InputLaborViewModel : BaseViewModel
    {
        private readonly IInputLaborDataService _laborDataService;

        private readonly IEmployeeDataService _employeeDataService;
        private ObservableCollection<WebLigneSaisieSalarie> _listInputLaborLines = new ObservableCollection<WebLigneSaisieSalarie>();
        private Command<object> _inputLaborLineTappedCommand;
        private Command _showPopupHourCommand;
        private Command _copyDayCommand;
        private Command _copyWeekCommand;
        private Command _copyDayToOthersCommand;
        private Command _openTaskCommand;
        private PopupEmployeeSelect _popupEmployee;
        private int _natureMO = 0;
        private PopupInputHour _popupLaborHour;
        private WebLigneSaisieSalarie _selectedInputLaborLine;
        private bool _displayDatePopup = false;
        private DateTime _currentDate = DateTime.Today;
        private bool _enabledDay0 = false;
        private bool _enabledDay1 = false;
        private bool _enabledDay2 = false;
        private bool _enabledDay3 = false;
        private bool _enabledDay4 = false;
        private bool _enabledDay5 = false;
        private bool _enabledDay6 = false;

        /// <summary> 
        /// Déclencher le commande pour ouvrir le popup de saisie d'heure pour un salarié 
        /// </summary> 
        public Command<object> InputLaborLineTappedCommand { get => _inputLaborLineTappedCommand; private set => SetProperty(ref _inputLaborLineTappedCommand, value); }

        /// <summary> 
        /// Déclencher le commande pour ouvrir le popup de saisie d'heure 
        /// </summary> 
        public Command ShowPopupHourCommand { get => _showPopupHourCommand; private set => SetProperty(ref _showPopupHourCommand, value); }

        /// <summary> 
        /// Déclencher le command replicate jour
        /// </summary> 
        public Command CopyDayCommand { get => _copyDayCommand; private set => SetProperty(ref _copyDayCommand, value); }

        /// <summary> 
        /// Déclencher le command replicate semaine
        /// </summary> 
        public Command CopyWeekCommand { get => _copyWeekCommand; private set => SetProperty(ref _copyWeekCommand, value); }

        /// <summary> 
        /// Déclencher le command replicate jour à tous les salariés
        /// </summary> 
        public Command CopyDayToOthersCommand { get => _copyDayToOthersCommand; private set => SetProperty(ref _copyDayToOthersCommand, value); }

        /// <summary>
        /// Déclencher le command pour sélection de tache
        /// </summary>
        public Command OpenTaskCommand { get => _openTaskCommand; private set => SetProperty(ref _openTaskCommand, value); }

        /// <summary> 
        /// Liste des saisies main d'oeuvre de la semaine courante chargées depuis le serveur
        /// </summary> 
        public ObservableCollection<WebLigneSaisieSalarie> ListInputLaborLines { get => _listInputLaborLines; set => SetProperty(ref _listInputLaborLines, value); }

        /// <summary> 
        /// Popup de sélection des salariés 
        /// </summary> 
        public PopupEmployeeSelect PopupEmployee { get => _popupEmployee; set => SetProperty(ref _popupEmployee, value); }

        /// <summary> 
        /// Popup en cours d'édition 
        /// </summary> 
        public PopupInputHour PopupLaborHour { get => _popupLaborHour; set => SetProperty(ref _popupLaborHour, value); }

        /// <summary> 
        /// Ligne de saisie main d'oeuvre sur un salarié dans la liste courante 
        /// </summary> 
        public WebLigneSaisieSalarie SelectedInputLaborLine { get => _selectedInputLaborLine; set => SetProperty(ref _selectedInputLaborLine, value); }

        /// <summary> 
        /// Affichage de la date au complet 
        /// </summary> 
        public bool DisplayDatePopup { get => _displayDatePopup; set => SetProperty(ref _displayDatePopup, value); }

        /// <summary> 
        /// Vrai, si la saisie sur exécution est autorisée.
        /// </summary>
        public bool SaisieExecutionAuthorized { get => GlobaleContext.Dossier.PreferenceEtudeExecution; }

        /// <summary> 
        /// Date courante 
        /// </summary> 
        public DateTime CurrentDate { get => _currentDate; set => SetProperty(ref _currentDate, value, onChanged: () => { OnPropertyChanged("InfoDate"); OnPropertyChanged("PreviousWeekValid"); }); }

        /// <summary> 
        /// Retourne le type du pointage nature MO (0 = salarié, 1 = bulle) 
        /// </summary> 
        public int NatureMO { get => _natureMO; set => SetProperty(ref _natureMO, value, onChanged: () => { ListInputLaborLines = new ObservableCollection<WebLigneSaisieSalarie>(); }); }

        /// <summary> 
        /// Informations complémentaires sur la date ie la semaine concernée 
        /// </summary> 
        public string InfoDate { get => string.Format("Semaine du {0} au {1}", DateTools.GetWeekBeginning(CurrentDate, DayOfWeek.Monday).ToShortDateString(), DateTools.GetWeekEnd(CurrentDate, DayOfWeek.Monday).ToShortDateString()); }

        /// <summary> 
        /// Date minimale de la saisie 
        /// </summary> 
        public DateTime MinDateTime { get => GlobaleContext.WorkSite.DateDebutChantier; }

        /// <summary> 
        /// Date maximale de la saisie 
        /// </summary> 
        public DateTime MaxDateTime { get => DateTime.MaxValue; }

        /// <summary>
        /// True if the week before ends on or after the work-site start date, so that it has a
        /// day to enter.
        /// </summary>
        public bool PreviousWeekValid { get => DateTools.GetWeekEnd(DateTools.GoToPreviousWeek(CurrentDate), DayOfWeek.Monday) >= MinDateTime; }

        /// <summary> 
        /// Sélectionable si non antérieur à la date min
        /// </summary> 
        public bool EnabledDay0 { get => _enabledDay0; set => SetProperty(ref _enabledDay0, value); }

        /// <summary> 
        /// Sélectionable si non antérieur à la date min
        /// </summary> 
        public bool EnabledDay1 { get => _enabledDay1; set => SetProperty(ref _enabledDay1, value); }

        /// <summary> 
        /// Sélectionable si non antérieur à la date min
        /// </summary> 
        public bool EnabledDay2 { get => _enabledDay2; set => SetProperty(ref _enabledDay2, value); }

        /// <summary> 
        /// Sélectionable si non antérieur à la date min
        /// </summary> 
        public bool EnabledDay3 { get => _enabledDay3; set => SetProperty(ref _enabledDay3, value); }

        /// <summary> 
        /// Sélectionable si non antérieur à la date min
        /// </summary> 
        public bool EnabledDay4 { get => _enabledDay4; set => SetProperty(ref _enabledDay4, value); }

        /// <summary> 
        /// Sélectionable si non antérieur à la date min
        /// </summary> 
        public bool EnabledDay5 { get => _enabledDay5; set => SetProperty(ref _enabledDay5, value); }

        /// <summary> 
        /// Sélectionable si non antérieur à la date min
        /// </summary> 
        public bool EnabledDay6 { get => _enabledDay6; set => SetProperty(ref _enabledDay6, value); }

        /// <summary> 
        /// Constructeur 
        /// </summary>
        public InputLaborViewModel(IInputLaborDataService laborDataService, IEmployeeDataService employeeDataService)
        {
            _laborDataService = laborDataService;
            _employeeDataService = employeeDataService;
            InputLaborLineTappedCommand = new Command<object>(InputLaborLineTapped);
            ShowPopupHourCommand = new Command<object>(async (o) => await ShowPopupLaborHour(o));
            CopyDayCommand = new Command<object>(async (o) => await CopyDay(o));
            CopyDayToOthersCommand = new Command<object>(async (o) => await CopyDayToOthers(o));
            CopyWeekCommand = new Command<object>(async (o) => await CopyWeek(o));
            OpenTaskCommand = new Command<object>(async (o) => await OpenTask(o));
        }

        /// <summary>
        /// Chargement des saisies main d'oeuvre par chantier / date 
        /// </summary>
        /// <param name="loadType"> Type de chargement</param>
        /// <returns> void </returns>
        /// <exception cref="StringException"> Exceptions </exception>
        [LoadingIndicator("Rafraichissement de la liste des salariés présents...")]
        public async Task LoadInputLaborLineListAsync(LoadType loadType)
        {
            // UserConnected is dereferenced below but not checked here.
            if (GlobaleContext.Dossier == null || GlobaleContext.WorkSite == null)
                return;

            // activer le bouton si la journée n'est pas antérieure à la date mini 
            EnableDayButtons();

            // récupérer les informations depuis le serveur 
            QueryAnswer<ObservableCollection<WebLigneSaisieSalarie>> answer = await _laborDataService.GetInputLaborLinesAsync(GlobaleContext.Dossier.Code, CurrentDate, GlobaleContext.WorkSite.Code, NatureMO, GlobaleContext.UserConnected.Guid, "", loadType);

            // si pas d'erreurs, on met a jour la liste
            if (answer.Status == ResponseStatus.Ok)
                ListInputLaborLines = answer.Value;
            else
                LastException = answer.Exception;
        }

        /// <summary> 
        /// Popup pour sélection d'une ligne 
        /// </summary> 
        /// <param name="obj"> Paramètre généralement une tap sur ligne.</param> 
        /// <returns></returns> 
        public void InputLaborLineTapped(object obj)
        {
            // ligne sélectionnée 
            var line = (obj as ItemTappedEventArgs)?.ItemData as WebLigneSaisieSalarie;
            // si vide, on sort
            if (line == null)
                return;

            // A tap only records the selection; editing hours goes through ShowPopupHourCommand.
            SelectedInputLaborLine = line;
        }

        /// <summary>
        /// Afficher un popup pour sélection des salariés
        /// </summary>
        /// <returns></returns>
        [LoadingIndicator("")]
        public async Task ShowPopupEmployee()
        {
            // instance du popup main d'oeuvre
            PopupEmployee = new PopupEmployeeSelect();
            // The handler is attached to a new popup each time; the employees are added when the
            // popup closes, not when it is pushed.
            PopupEmployee.Disappearing += PopupSalarie_Disappearing;
            // The nature is passed on so the popup lists employees of the same kind as this
            // screen.
            if (PopupEmployee.BindingContext is PopupSelectEmployeeViewModel viewModel)
                viewModel.NatureMO = this.NatureMO;

            // déclencher le popup, après patienter sur le json
            await Application.Current.MainPage.Navigation.PushAsync(PopupEmployee);
        }

        /// <summary> 
        /// Ajout des salariés sélectionnés à la fermeture du popup 
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        [LoadingIndicator("")]
        async void PopupSalarie_Disappearing(object sender, EventArgs e)
        {
            // collation des informations saisies, remplir l'observable 
            ObservableCollection<SalarieDto> listTargetEmployee = new ObservableCollection<SalarieDto>();

            // PopupEmployee is dereferenced here, so this handler relies on ShowPopupEmployee
            // having set it. Any close, including one with nothing selected, goes on to request
            // employees and then reloads the list.
            if (PopupEmployee.BindingContext == null || GlobaleContext.Dossier == null || GlobaleContext.WorkSite == null || GlobaleContext.UserConnected == null)
                return;

            // get selected employee
            var getListEmployeeAnswer = await _employeeDataService.GetSalariesAsync(new SalarieListParameters(GetListEmployeeCodes()));
            if (getListEmployeeAnswer.Status == ResponseStatus.Ok)
                //  récupérer les informations en lecture seule
                listTargetEmployee = getListEmployeeAnswer.Value;
            else
                LastException = getListEmployeeAnswer.Exception;

            // ajout dans le reapeater du chantier 
            int count = listTargetEmployee.Count;
            // Employees are added one request at a time; a failed add only records its exception
            // and the loop continues, so a partial set can be added.
            for (int i = 0; i < count; i++)
            {
                MessageBusy = $"Ajout du salarié {i + 1}/{count}";

                if (listTargetEmployee[i] is SalarieDto salarie)
                {
                    WebLigneSaisieSalarie ligne = new WebLigneSaisieSalarie()
                    {
                        // chantier 
                        Chantier = GlobaleContext.WorkSite,
                        // emetteur de la demande 
                        GuidChefChantier = GlobaleContext.UserConnected.Guid,
                        // salarié à ajouter 
                        Salarie = salarie,
                        // date de début de semaine 
                        DateDebutSemaine = DateTools.GetWeekBeginning(CurrentDate, System.DayOfWeek.Monday),
                    };
                    AddPointageModel<WebLigneSaisieSalarie> addModel = new AddPointageModel<WebLigneSaisieSalarie>()
                    {
                        dossier = GlobaleContext.Dossier.Code,
                        oWebLigneToAdd = ligne
                    };
                    QueryAnswer<AddPointageModel<WebLigneSaisieSalarie>> addAnswer = await _laborDataService.AddInputLaborLineAsync(addModel);
                    if (addAnswer.Status != ResponseStatus.Ok)
                        LastException = addAnswer.Exception;
                }
            }

            // free
            listTargetEmployee.Clear();

            // recharger les informations depuis le serveur 
            await LoadInputLaborLineListAsync(LoadType.LoadFromServer);
        }

        //---------------------------------------------------------------------------
        //
        // Gestion des saisies
        //
        //---------------------------------------------------------------------------
        /// <summary>
        /// Récupérer les codes des salariés sélectionés
        /// </summary>
        /// <returns></returns>
        private List<string> GetListEmployeeCodes()
        {
            // This cast throws if the popup's BindingContext is of another type, although the
            // caller checks it only against null.
            var items = ((PopupSelectEmployeeViewModel)PopupEmployee.BindingContext).ListSelectedEmployeeKeys;
            List<string> codes = new List<string>();
            foreach (KeyDto item in items)
                codes.Add(item.Code);
            return codes;
        }

        /// <summary> 
        /// Suppression d'une ligne de saisie 
        /// </summary>
        /// <param name="line">Ligne de saisie salarié</param>
        /// <returns> void </returns>
        /// <exception cref="StringException"> Exceptions </exception>
        [LoadingIndicator("Suppression d'une ligne...")]
        public async Task DeleteLineAsync(object line)
        {
            if (line is WebLigneSaisieSalarie)
            {
                // Requires GlobaleContext.Dossier to be set; unlike the load method, this path
                // does not check it.
                DeletePointageModel<WebLigneSaisieSalarie> deleteModel = new DeletePointageModel<WebLigneSaisieSalarie>()
                {
                    dossier = GlobaleContext.Dossier.Code,
                    oWebLigneToDelete = (WebLigneSaisieSalarie)line
                };

                var answer = await _laborDataService.RemoveInputLaborLineAsync(deleteModel);
                if (answer.Status == ResponseStatus.Ok)
                {
                    // IsBusy is reset before the removal, presumably leaving the busy indicator to
                    // the LoadingIndicator attribute.
                    IsBusy = false;
                    // The line is removed locally only after the server confirms, so the list
                    // never drops a line the server still holds; no reload follows.
                    ListInputLaborLines.Remove((WebLigneSaisieSalarie)line);
                }
                else
                    LastException = answer.Exception;
            }
        }

        public async Task<bool> OpenCloseSearch()
        {
            IsSearchVisible = !IsSearchVisible;
            return IsSearchVisible;
        }

        //---------------------------------------------------------------------------
        //
        // Methodes
        //
        //---------------------------------------------------------------------------
        /// <summary> 
        /// Afficher un popup pour saisir les heures d'un salarié 
        /// </summary>
        /// <param name="parameters">ligne de saisie et numéro du jour</param>
        /// <returns></returns>
        [LoadingIndicator("Ouverture de la saisie d'heure...")]
        public async Task ShowPopupLaborHour(object parameters)
        {
            if (parameters is object[] parameter)
            {
                short? day = (short?)parameter[1];
                // The range check allows 0 to 7, so index 7, the weekly total slot, can also be
                // opened for editing. A null day fails the pattern and does nothing, but
                // parameter[1] must be a boxed short or null, otherwise the cast throws.
                if (parameter[0] is WebLigneSaisieSalarie ligneSaisieSalarie && day is >= 0 and <= 7)
                {
                    // The employee's NatureMO selects the popup's line type, 0 meaning employee
                    // and anything else sub-task, following the NatureMO convention stated on the
                    // property.
                    short labourType = ligneSaisieSalarie.Salarie.NatureMO == 0 ? (short)PointageLaborLineType.LIGNE_SAISIE_TYPE_SALARIE : (short)PointageLaborLineType.LIGNE_SAISIE_TYPE_SOUS_TACHE;
                    PopupLaborHour = new PopupInputHour((short)PointageLineType.LINE_TYPE_LABOUR, (short)day, labourType, ligneSaisieSalarie);
                    if (PopupLaborHour.BindingContext is PopupInputHourViewModel popupInputHourViewModel)
                        popupInputHourViewModel.Title = "Saisie temps main d'œuvre";
                    // The save is triggered by the popup closing rather than by a button, so every
                    // close, including a cancel, sends the line to the server.
                    PopupLaborHour.Disappearing += PopupLaborHourDisapearing;

                    await Application.Current.MainPage.Navigation.PushAsync(PopupLaborHour);
                }
            }
        }

        /// <summary> 
        /// Enregistrer les heures saisies à la fermeture du popup 
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        /// <returns></returns> 
        [LoadingIndicator("")]
        private async void PopupLaborHourDisapearing(object sender, EventArgs e)
        {
            if (PopupLaborHour != null && PopupLaborHour.BindingContext != null && PopupLaborHour.BindingContext is PopupInputHourViewModel popupInputHourViewModel && GlobaleContext.Dossier != null && GlobaleContext.WorkSite != null && GlobaleContext.UserConnected != null)
            {
                var ligne = popupInputHourViewModel.TargetLineInput as WebLigneSaisieSalarie;

                // actualiser la ligne avec les données saisies 
                UpdateWeekHour(ligne);

                //ajouter dans la table les informations pour la semaine en question 
                UpdatePointageModel<WebLigneSaisieSalarie> updateModel = new UpdatePointageModel<WebLigneSaisieSalarie>()
                {
                    dossier = GlobaleContext.Dossier.Code,
                    oWebLigneToUpdate = ligne
                };

                var answer = await _laborDataService.UpdateInputLaborLineAsync(updateModel);
                if (answer.Status != ResponseStatus.Ok)
                    LastException = answer.Exception;
                else
                    await LoadInputLaborLineListAsync(LoadType.LoadFromServer);
            }
        }

        /// <summary> 
        /// Tâches enfant de la ligne courante pour la connexion au chantier en offline 
        /// </summary> 
        /// <param name="obj"> ligne main d'oeuvre </param> 
        /// <returns></returns>
        [LoadingIndicator("Ouverture de la sélection de tâches...")]
        public async Task OpenTask(object obj)
        {
            // ligne saisie main d'oeuvre
            var target = obj as WebLigneSaisieSalarie;

            // ouvrir popup listing des taches (a line whose last task is deleted is saved too)
            bool hadTasks = target.ListeLigne.Count > 0;
            ViewListeTache popupListTask = new ViewListeTache(target);

            // déclencher le popup, après patienter sur le json
            await PopupNavigation.Instance.PushAsync(popupListTask);

            // attendre le résultat en retour 
            var tasks = await popupListTask.PopupClosedTask;

            // mettre a jour les tâches
            if (popupListTask != null && popupListTask.PopupClosedTask != null && (tasks.Count > 0 || hadTasks))
            {
                // assigner les tâches
                target.ListeLigne = tasks;

                MessageBusy = $"Mise à jour de {target.Salarie?.Description}";

                //calculer le nombre d'heures jours 
                for (int i = 0; i < 7; i++)
                {
                    // Each day total is rebuilt as the sum of the sub-task hours for that day, so
                    // the parent never keeps hours that are not backed by a task. For example,
                    // tasks with 3 and 4.5 hours on day 2 give HeuresJour 7.5; night hours are
                    // summed the same way. Only indices 0 to 6 are summed; the weekly slot is
                    // then their total.
                    target.Jours[i].HeuresJour = 0;
                    target.Jours[i].HeuresNuit = 0;
                    foreach (var ligne in target.ListeLigne)
                    {
                        target.Jours[i].HeuresJour += ligne.Jours[i].HeuresJour;
                        target.Jours[i].HeuresNuit += ligne.Jours[i].HeuresNuit;
                    }
                }
                UpdateWeekHour(target);

                //ajouter dans la table les informations pour la semaine en question 
                UpdatePointageModel<WebLigneSaisieSalarie> updateModel = new UpdatePointageModel<WebLigneSaisieSalarie>()
                {
                    dossier = GlobaleContext.Dossier.Code,
                    oWebLigneToUpdate = target,
                };

                var answer = await _laborDataService.UpdateInputLaborLineAsync(updateModel);
                if (answer.Status == ResponseStatus.Ok)
                    await LoadInputLaborLineListAsync(LoadType.LoadFromServer);
                else
                    LastException = answer.Exception;
            }
        }

        /// <summary> 
        /// Mettre a jour les horaires de la semaine pour une tache 
        /// </summary> 
        /// <param name="oLigne"> Ligne de saisie </param>
        /// <returns> void </returns> 
        /// <exception cref="StringException"> Exceptions </exception>
        private void UpdateWeekHour(WebLigneSaisie oLigne)
        {
            // The week total is written to index 7, which requires Jours to hold at least eight
            // entries: seven days followed by the total. Day and night hours are summed
            // separately, for example 8 hours on each of five days gives 40 day hours.
            double HeureSTSemaine = 0.0;
            double HeureSNSemaine = 0.0;

            // Calcul du total des heures de la semaine
            for (int i = 0; i < 7; i++)
            {
                HeureSTSemaine += oLigne.Jours[i].HeuresJour;
                HeureSNSemaine += oLigne.Jours[i].HeuresNuit;
            }

            // Mise a jour du total des heures de la semaine
            oLigne.Jours[7].HeuresJour = HeureSTSemaine;
            oLigne.Jours[7].HeuresNuit = HeureSNSemaine;
        }

        /// <summary> 
        /// Répliquer semaine 
        /// </summary> 
        /// <param name="targetLine"></param> 
        /// <returns> void </returns>
        /// <exception cref="StringException"> Exceptions </exception>
        [LoadingIndicator("Copie des informations sur tous les équipements de la semaine...")]
        private async Task CopyWeek(object targetLine)
        {
            if (await App.Current.MainPage.DisplayAlert("Confirmation", $"Voulez-vous copier les informations de ce salarié pour tous les salariés de la semaine?", "Oui", "Non"))
            {
                if (targetLine is WebLigneSaisieSalarie webLigne)
                {
                    for (int i = 0; i < ListInputLaborLines.Count; i++)
                    {
                        var oWebLigne = ListInputLaborLines[i];
                        // The source line is skipped so it is not cleared and rebuilt from itself;
                        // lines are compared by reference, so a duplicate object with equal data
                        // would still be overwritten.
                        if (oWebLigne != null && oWebLigne != webLigne)
                        {
                            // mettre a jour les heures existantes 
                            for (int j = 0; j < oWebLigne.Jours.Count; j++)
                                oWebLigne.Jours[j] = webLigne.Jours[j];

                            // effacer toutes les sous taches
                            oWebLigne.ListeLigne.Clear();
                            for (int j = 0; j < webLigne.ListeLigne.Count; j++)
                            {
                                var sousLigne = webLigne.ListeLigne[j];
                                if (sousLigne != null)
                                    oWebLigne.ListeLigne.Add(sousLigne);
                            }

                            //ajouter dans la table les informations pour la semaine en question 
                            UpdatePointageModel<WebLigneSaisieSalarie> updateModel = new UpdatePointageModel<WebLigneSaisieSalarie>()
                            {
                                dossier = GlobaleContext.Dossier.Code,
                                oWebLigneToUpdate = oWebLigne
                            };

                            var answer = await _laborDataService.UpdateInputLaborLineAsync(updateModel);
                            if (answer.Status != ResponseStatus.Ok)
                            {
                                LastException = answer.Exception;
                            }
                        }
                    }
                    // The reload runs even when some updates failed, so the list always reflects
                    // what the server actually kept; only the last failure survives in
                    // LastException.
                    await LoadInputLaborLineListAsync(LoadType.LoadFromServer);
                }
            }
        }

        /// <summary> 
        /// Répliquer jour 
        /// </summary> 
        /// <param name="parameters"></param> 
        /// <returns> void </returns>
        /// <exception cref="StringException"> Exceptions </exception>
        [LoadingIndicator("Copie des informations sur tous les jours de la semaine...")]
        public async Task CopyDay(object parameters)
        {
            if (parameters is object[])
            {
                object[] parametersArray = parameters as object[];
                var target = parametersArray[0] as WebLigneSaisieSalarie;
                // An unboxing cast, so parametersArray[1] must be a boxed short; an int or a null
                // there throws before the range check.
                short day = (short)parametersArray[1];

                // check params
                if (target == null || day > 7 || day < 0)
                    return;

                if (!await App.Current.MainPage.DisplayAlert("Confirmation", $"Voulez-vous copier les informations de ce jour sur toute la semaine de ce salarié?", "Oui", "Non"))
                    return;

                // copy to all WebJour
                var webJour = target.Jours[day];
                // Every day except Saturday and Sunday is overwritten with a copy of the day taken
                // from index day, so the week slots stay separate. The weekly total at index 7 is
                // then summed from the days.
                for (int i = 0; i < 7; i++)
                {
                    if (i != (int)DiversJoursInfo.DAY_SATURDAY_ID && i != (int)DiversJoursInfo.DAY_SUNDAY_ID)
                        target.Jours[i] = JsonConvert.DeserializeObject<WebJour>(JsonConvert.SerializeObject(webJour));
                }
                UpdateWeekHour(target);

                // Sub-task lines get the same treatment as the parent, each taking its own entry
                // at index day, so the per-task hours stay consistent with the parent line after
                // the copy.
                foreach (var webLigne in target.ListeLigne)
                {
                    var webJourLine = webLigne.Jours[day];
                    for (int i = 0; i < 7; i++)
                    {
                        if (i != (int)DiversJoursInfo.DAY_SATURDAY_ID && i != (int)DiversJoursInfo.DAY_SUNDAY_ID)
                            webLigne.Jours[i] = JsonConvert.DeserializeObject<WebJour>(JsonConvert.SerializeObject(webJourLine));
                    }
                    UpdateWeekHour(webLigne);
                }

                //ajouter dans la table les informations pour la semaine en question 
                UpdatePointageModel<WebLigneSaisieSalarie> updateModel = new UpdatePointageModel<WebLigneSaisieSalarie>()
                {
                    dossier = GlobaleContext.Dossier.Code,
                    oWebLigneToUpdate = target
                };

                var answer = await _laborDataService.UpdateInputLaborLineAsync(updateModel);
                if (answer.Status == ResponseStatus.Ok)
                    await LoadInputLaborLineListAsync(LoadType.LoadFromServer);
                else
                    LastException = answer.Exception;
            }
        }

        /// <summary> 
        /// Répliquer jour sur autres 
        /// </summary> 
        /// <param name="parameters"></param> 
        /// <returns> void </returns>
        /// <exception cref="StringException"> Exceptions </exception>
        [LoadingIndicator("Copie des informations de ce jour sur les autres salariés...")]
        public async Task CopyDayToOthers(object parameters)
        {
            if (parameters is object[])
            {
                object[] parametersArray = parameters as object[];
                var target = parametersArray[0] as WebLigneSaisieSalarie;
                // Same requirement as CopyDay: the day parameter must arrive as a boxed short.
                short day = (short)parametersArray[1];

                // check params
                if (target == null || day > 7 || day < 0)
                    return;

                if (!await App.Current.MainPage.DisplayAlert("Confirmation", $"Voulez-vous copier les informations du jour de ce salarié pour tous les salariés de la semaine?", "Oui", "Non"))
                    return;

                // copy to all WebLigne
                CopyPointageModel<WebLigneSaisieSalarie> copyModel = new CopyPointageModel<WebLigneSaisieSalarie>()
                {
                    dossier = GlobaleContext.Dossier.Code,
                    webLigneOrigin = target,
                    day = day
                };

                // The copy to the other employees is done by the server from the origin line and
                // the day, and the list is then reloaded whether or not the copy succeeded.
                var answer = await _laborDataService.CopyInputLaborLineAsync(copyModel);
                if (answer.Status != ResponseStatus.Ok)
                    LastException = answer.Exception;

                // recharger les informations
                await LoadInputLaborLineListAsync(LoadType.LoadFromServer);
            }
        }

        /// <summary> 
        /// Aller à la semaine précédente 
        /// </summary>
        /// <returns></returns>
        public async Task GoToPreviousWeek()
        {
            // CurrentDate is set first, so the load queries the new week and InfoDate and
            // PreviousWeekValid update through the setter. No lower bound is checked here;
            // PreviousWeekValid is exposed for the view to use.
            CurrentDate = DateTools.GoToPreviousWeek(CurrentDate);
            await LoadInputLaborLineListAsync(LoadType.LoadFromServer);
        }

        /// <summary> 
        /// Aller à la semaine suivante 
        /// </summary>
        /// <returns></returns>
        public async Task GoToNextWeek()
        {
            CurrentDate = DateTools.GoToNextWeek(CurrentDate);
            await LoadInputLaborLineListAsync(LoadType.LoadFromServer);
        }

        /// <summary> 
        /// Changer de semaine selon la direction du balayage 
        /// </summary>
        /// <returns></returns>
        public async Task SwipeGestureEvent(SwipedEventArgs e)
        {
            switch (e.Direction)
            {
                // A right swipe goes to the previous week, down to the worksite's start, and a
                // left swipe to the next, in the manner of paging; up and down swipes are ignored.
                case SwipeDirection.Right when PreviousWeekValid:
                    await GoToPreviousWeek();
                    break;
                case SwipeDirection.Left:
                    await GoToNextWeek();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Activer les boutons en fonction sur date minimale 
        /// </summary>
        /// <returns></returns>
        private void EnableDayButtons()
        {
            // date du premier jour de la semaine 
            var weekBeginning = DateTools.GetWeekBeginning(CurrentDate, DayOfWeek.Monday);
            // A day is enabled when it falls on or after the work-site start, so a week that
            // straddles the start enables only its later days.
            EnabledDay0 = weekBeginning.AddDays(0) >= MinDateTime;
            EnabledDay1 = weekBeginning.AddDays(1) >= MinDateTime;
            EnabledDay2 = weekBeginning.AddDays(2) >= MinDateTime;
            EnabledDay3 = weekBeginning.AddDays(3) >= MinDateTime;
            EnabledDay4 = weekBeginning.AddDays(4) >= MinDateTime;
            EnabledDay5 = weekBeginning.AddDays(5) >= MinDateTime;
            EnabledDay6 = weekBeginning.AddDays(6) >= MinDateTime;
        }
    }
}
