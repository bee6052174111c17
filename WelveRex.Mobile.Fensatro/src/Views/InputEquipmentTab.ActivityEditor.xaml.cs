/*
 * Handles the events of the equipment input tab for a single activity line, chosen by
 * ActivityTypeConnector, on the day chosen by Weekday. Typing in the description entry writes the
 * text into the line's description or equipment code, unless the line has a photo or an initial,
 * in which case the text is reset. Picking an equipment from the filterable list puts its name
 * into that same entry. The hours, seen, return, depot and all-day handlers check the day record,
 * may fill in the description or lock or zero day fields, and run work through the view model's
 * loader. Failures go to _logger, and other screens are reached only through MessagingCenter
 * messages and PopupNavigation popups.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Exceptions;
using WelveRex.Mobile.Fensatro.Helpers;
using WelveRex.Mobile.Fensatro.Messages;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Activity;
using WelveRex.Mobile.Fensatro.Models.Activity.Base;
using WelveRex.Mobile.Fensatro.Models.Base;
using WelveRex.Mobile.Fensatro.Resources;
using WelveRex.Mobile.Fensatro.ViewModels.Base;

using WelveRex.Mobile.Fensatro.Views.Pages.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputEquipmentTab : ContentView
    {
        #region Members

        /// <summary>
        /// Holds the last equipment string passed to SelectEquipement.
        /// </summary>
        private string selectedEquipementInitial;

        #endregion

        #region Constructors

        public InputEquipmentTab()
        {
            // Builds the compiled XAML, which creates the named elements such as
            // editDescriptionView, equipementList and equipementListDash. It must run before any
            // handler below touches them.
            this.InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs on every text change of the description entry. It warns at the length limit, then
        /// copies the new text into the material line or reverts it. Nothing else changes for lines
        /// that are not WebLigneSaisieMateriel.
        /// </summary>
        private async void OnDescriptionEdited(object sender, TextChangedEventArgs e)
        {
            string labelDescription = e.NewTextValue;
            // Reads the entry's current Text rather than e.NewTextValue and tests for exactly 30
            // characters. Going from 29 to 30 characters warns, but going from 30 to 31 does not.
            if (this.editDescriptionView.Text.Length == 30)
            {
                await _logger.Warning("Description", "Vous avez atteint la limite de nombre de caractères pour la description.");
            }

            // With no line bound, only the length warning above can happen.
            if (this.ActivityTypeConnector == null)
            {
                return;
            }

            // Arms are tested from top to bottom and the first match wins. A line with a photo
            // flag, a photo object or an initial never takes the typed text.
            switch (this.ActivityTypeConnector)
            {
                //Equipment
                case WebLigneSaisieMateriel matos when matos.HasPhoto:
                    {
                        // Sets the entry back to the stored description, which throws away what
                        // the user just typed.
                        this.editDescriptionView.Text = matos.Description;
                    }
                    break;
                case WebLigneSaisieMateriel matos when matos.Photo != null:
                    {
                        this.editDescriptionView.Text = matos.Description;
                    }
                    break;
                case WebLigneSaisieMateriel matos when matos.HasInitial:
                    {
                        this.editDescriptionView.Text = matos.Description;
                    }
                    break;
                // Example: with Equipment null, typing "ABC" sets Description to "ABC". With an
                // equipment code of "X1", typing "X12" also goes to Description, because the text
                // differs from the code.
                case WebLigneSaisieMateriel matos when matos.Equipment == null || matos.Equipment.Code != labelDescription:
                    {
                        matos.Description = labelDescription;
                    }
                    break;
                // Reached only when Equipment is set and its Code already equals the new text,
                // since the arm above takes every other case. The assignment then depends on
                // Description differing or on New being true.
                case WebLigneSaisieMateriel matos when matos.Equipment != null && (matos.Description != labelDescription || matos.New == true):
                    {
                        matos.Equipment.Code = labelDescription;
                    }
                    break;
            }
        }

        /// <summary>
        /// Focusing the dashboard input asks listeners to open the activity tabs at half height.
        /// </summary>
        private void ProductionInput_DashFocus(object sender, EventArgs e)
        {
            this.PresentActivityTabsMessage();
        }

        /// <summary>
        /// The event argument is typed as object, so this handler can take any event shape that the
        /// XAML wires to it.
        /// </summary>
        private void ProductionInput_DashUnfocus(object sender, object e)
        {
            this.HideKeyboardMessage();
        }


        /// <summary>
        /// Replaces the list's filter predicate on the main thread and then refreshes it. The
        /// lambda captures e, so it filters by the text of this event.
        /// </summary>
        private void Filter_TextChanged(object sender, TextChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.equipementList.Filter = _ =>
                {
                    var value = e.NewTextValue;
                    // A null or empty search shows every item. Otherwise an item stays only if it
                    // is a non-blank string.
                    if (value?.Length > 0)
                    {
                        var equipment = _ as string;
                        if (string.IsNullOrWhiteSpace(equipment))
                        {
                            return false;
                        }
                        // Compares in upper case so the match ignores case. Example: the search
                        // "ab" keeps "CRAB-01".
                        return equipment.ToUpper().Contains(value?.ToUpper());
                    }
                    return true;
                };
                this.equipementList.RefreshFilter();
            });
        }

        /// <summary>
        /// The button's CommandParameter carries the equipment name. A missing sender button or a
        /// null parameter is ignored.
        /// </summary>
        private void Button_OnClicked(object sender, EventArgs e)
        {
            var btn = sender as Button;
            if (btn == null || btn.CommandParameter == null)
            {
                return;
            }
            // The hard cast throws InvalidCastException if the parameter is set to something other
            // than a string.
            this.SelectEquipement((string)btn.CommandParameter);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Pushes a text-entry popup titled for the contract name, with the material line's
        /// TYPENAME as its second setting. A push failure is logged, not rethrown.
        /// </summary>
        private async Task PopActivityMaterialContractNamePopup()
        {
            try
            {
                await this.PopupNavigation.PushAsync(new CustomEntryPopup
                {
                    PopupModel = new WebPopupConfirm("Nom du contrat", WebLigneSaisieMateriel.TYPENAME)
                });
            }
            catch (Exception ex)
            {
                await _logger.Error(ex, "ActivityMaterialContractName", "Erreur chargement champ personnalisé.", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Opens the "Vu le" entry popup. The line is used only to build the error log text, where
        /// the equipment code falls back to the description when there is no equipment.
        /// </summary>
        private async Task PopActivityTimesSeenOnPopup(WebLigneSaisie matos)
        {
            try
            {
                await this.PopupNavigation.PushAsync(new CustomEntryPopup
                {
                    PopupModel = new WebPopupConfirm("Vu le", "vu")
                });
            }
            catch (Exception ex)
            {
                await _logger.Error(ex, "ActivityMaterialVu", $"Matériel #vu# Region#{matos.Region}# Mission#{matos.Job}# Equipment#{matos.Equipment?.Code ?? matos.Description}#", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Same pattern as the seen popup, keyed "retour", for the return value.
        /// </summary>
        private async Task PopActivityTimesLeftToPopup(WebLigneSaisie matos)
        {
            try
            {
                await this.PopupNavigation.PushAsync(new CustomEntryPopup
                {
                    PopupModel = new WebPopupConfirm("Retour à", "retour")
                });
            }
            catch (Exception ex)
            {
                await _logger.Error(ex, "ActivityMaterialRetour", $"Matériel #retour# Region#{matos.Region}# Mission#{matos.Job}# Equipment#{matos.Equipment?.Code ?? matos.Description}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Same pattern as the seen popup, keyed "depot", for the depot value.
        /// </summary>
        private async Task PopActivityTimesDepotToPopup(WebLigneSaisie matos)
        {
            try
            {
                await this.PopupNavigation.PushAsync(new CustomEntryPopup
                {
                    PopupModel = new WebPopupConfirm("Dépot à", "depot")
                });
            }
            catch (Exception ex)
            {
                await _logger.Error(ex, "ActivityMaterialDepot", $"Matériel #depot# Region#{matos.Region}# Mission#{matos.Job}# Equipment#{matos.Equipment?.Code ?? matos.Description}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Pushes the all-day reminder popup. OnActivityAllDayToggled awaits this call before it
        /// writes the computed duration into the day.
        /// </summary>
        private async Task PopActivityAllDayPopup(WebLigneSaisie matos)
        {
            try
            {
                await this.PopupNavigation.PushAsync(new PopupRemindSelectAllDay
                {
                    Title = "Saisie toute la journée sur matériels"
                });
            }
            catch (Exception ex)
            {
                await _logger.Error(ex, "ActivityMaterialPopAllDay", $"Matériel #journée# Region#{matos.Region}# Mission#{matos.Job}# Equipment#{matos.Equipment?.Code ?? matos.Description}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Writing Text raises OnDescriptionEdited, so the chosen name reaches the line through the
        /// same rules as typed text. An entry that currently reads "Annuler" is left as it is.
        /// </summary>
        private void SelectEquipement(string selectedEquipement)
        {
            if (this.editDescriptionView.Text != "Annuler")
            {
                this.editDescriptionView.Text = selectedEquipement;
            }

            // Any non-blank activity id is cleared once a new equipment is picked.
            if (String.IsNullOrWhiteSpace(this.ActivityIdConnector) == false)
            {
                this.ActivityIdConnector = null;
            }

            this.selectedEquipementInitial = selectedEquipement;
            // Closes the reminder popup only after the selection has been stored.
            this.CloseRemindMessagingPopupMessage();
        }

        /// <summary>
        /// Hides the dropdown list, then tells listeners to drop their handler and to try to hide
        /// the keyboard.
        /// </summary>
        public void HideEquipmentListView()
        {
            this.equipementListDash.IsVisible = false;
            MessagingCenter.Send(new RemoveHandlerMessage(), Constants.RemoveHandlerMessage);
            MessagingCenter.Send(new TryHideKeyboardMessage(), Constants.TryHideKeyboardMessage);
        }

        private void PresentActivityTabsMessage()
        {
            MessagingCenter.Send(
                new OpenActivityTabsMessage
                {
                    Step = OpenActivityTabsMessage.HalfView
                }, Constants.OpenActivityTabsMessage);
        }

        private void HideKeyboardMessage()
        {
            MessagingCenter.Send(new TryHideKeyboardMessage(), Constants.TryHideKeyboardMessage);
        }

        private void CloseRemindMessagingPopupMessage()
        {
            MessagingCenter.Send(new CloseRemindMessagingPopupMessage(), Constants.CloseRemindMessagingPopupMessage);
        }


        #region Activity values

        /// <summary>
        /// Saves the contract-name entry into the local contract-type record whose id is on the
        /// sender's bound material line. Senders bound to anything else are ignored.
        /// </summary>
        private async void OnActivityMaterialContractNameValueChanged(object sender, EventArgs e)
        {
            bool hasError = false;
            var entry = sender as View;
            if (entry?.BindingContext is WebLigneSaisieMateriel activiteEquipement)
            {
                // A blank description is replaced with "0" before saving. This happens even when
                // the save below does not run.
                if (string.IsNullOrWhiteSpace(activiteEquipement.Description))
                {
                    activiteEquipement.Description = "0";
                }
                try
                {
                    // The save runs only when the tab's BindingContext offers a loader. Inside it,
                    // Task.Run moves the database read and write off the UI thread.
                    if (this.BindingContext is IHasLoadingViewModel loadingVm)
                    {
                        await loadingVm.Loader.LoadingTask(
                            Task.Run(() =>
                            {
                                var typeContractLocal = _webTypeContractLocalService.Read(activiteEquipement.WebTypeContractId);
                                // If no record matches WebTypeContractId, nothing is written.
                                if (typeContractLocal != null)
                                {
                                    typeContractLocal.WebCustomField1 = activiteEquipement.Description;
                                    _webTypeContractLocalService.CreateOrUpdate(typeContractLocal);
                                }
                            }), Resource.LoadingMessage);
                    }
                }
                catch (Exception ex)
                {
                    hasError = true;
                    await _logger.Error(ex, "ActivityMaterialContractNameValueChanged", $"Matériel #ouichange# FID#{activiteEquipement.WebTypeContractId}# Description#{activiteEquipement.Description}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                }
                finally
                {
                    // The finally block runs after the catch has awaited the log, so the error is
                    // recorded before the page navigates back. A successful save stays on the
                    // page.
                    if (hasError)
                    {
                        await this._navigationService.NavigateBackAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the day's hours value changes. Nothing happens when no line is bound.
        /// </summary>
        private async void OnActivityTimesHeuresValueChanged(object sender, EventArgs e)
        {
            if (this.ActivityTypeConnector != null)
            {
                // The test covers a day that is null or has positive worked or total hours.
                // Because of short-circuit order, a null day never reaches the HeuresTotales read.
                try
                {
                    //Cas où le jour est null
                    if (this.ActivityTypeConnector is WebLigneSaisieMateriel activiteEquipement &&
                        (activiteEquipement.Jours[this.Weekday]?.HeuresTravaillees > 0 ||
                        activiteEquipement.Jours[this.Weekday] == null || activiteEquipement.Jours[this.Weekday].HeuresTotales > 0))
                    {
                        if (this.BindingContext is IHasLoadingViewModel loadingVm)
                        {
                            // The lock logic runs only if the bound line is also a
                            // WebLigneSaisieOperation, RetourNumAuto is on, and the day is a
                            // WebJourNatinfer.
                            if (this.ActivityTypeConnector is WebLigneSaisieOperation operationView)
                            {
                                if (this._settingsService.RetourNumAuto)
                                {
                                    if (operationView.Jours[this.Weekday] is WebJourNatinfer natinferView)
                                    {
                                        // Example: HeuresTotales of 7.5 sets IsModifiable to
                                        // false, and 0 sets it back to true.
                                        if (Convert.ToDouble(natinferView.HeuresTotales) > 0)
                                        {
                                            natinferView.IsModifiable = false;
                                        }
                                        else
                                        {
                                            natinferView.IsModifiable = true;
                                        }
                                    }
                                }
                            }
                            // The empty task only shows the loading message through the loader's
                            // LoadingTask.
                            await loadingVm.Loader.LoadingTask(
                                Task.Run(() => { }), Resource.LoadingMessage);
                        }
                    }
                }
                catch (Exception ex)
                {
                    await _logger.Error(ex, "ActivityMaterialTimesHoursValueChanged", $"Ligne#{this.ActivityTypeConnector}#Day#{Weekday}# Activité#{this.ActivityTypeConnector?.Id}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Acts only for a material line whose day exists and has total hours above 0. Any other
        /// line or day falls through the switch and does nothing.
        /// </summary>
        private async void OnActivityTimesHeuresToggled(object sender, EventArgs e)
        {
            switch (this.ActivityTypeConnector)
            {

                case WebLigneSaisieMateriel activiteEquipement
                    when activiteEquipement.Jours[this.Weekday] != null && activiteEquipement.Jours[this.Weekday]?.HeuresTotales > 0:
                    try
                    {
                        if (this.BindingContext is IHasLoadingViewModel loadingVm)
                        {
                            if (this._settingsService.RetourNumAuto)
                            {
                                // Uses the same lock rule as the hours handler. The inner switch
                                // matches only when the line is also a WebLigneSaisieOperation.
                                switch (this.ActivityTypeConnector)
                                {
                                    case WebLigneSaisieOperation operationView:
                                        if (operationView.Jours[this.Weekday] is WebJourNatinfer natinferView)
                                        {
                                            if (Convert.ToDouble(natinferView.HeuresTotales) > 0)
                                            {
                                                natinferView.IsModifiable = false;
                                            }
                                            else
                                            {
                                                natinferView.IsModifiable = true;
                                            }
                                        }
                                        break;
                                }
                            }
                            await loadingVm.Loader.LoadingTask(
                                    Task.Run(() => { }), Resource.LoadingMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        await _logger.Error(ex, "ActivityMaterialTimeHoursToggled", $"Matériel #itemNull=0# Ligne#{this.ActivityTypeConnector}#Day#{Weekday}# Activité#{this.ActivityTypeConnector?.Id}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                    }
                    break;
            }
        }

        /// <summary>
        /// When the seen time of a material line is non-blank, shows the loading message through an
        /// empty task. A blank value or another line type is ignored.
        /// </summary>
        private async void OnActivityTimesVuValueChanged(object sender, EventArgs e)
        {
            if (this.ActivityTypeConnector is WebLigneSaisieMateriel materiel && !String.IsNullOrWhiteSpace(materiel.Jours[this.Weekday]?.MaterielVu))
            {
                try
                {
                    if (this.BindingContext is IHasLoadingViewModel loadingVm)
                    {
                        await loadingVm.Loader.LoadingTask(
                            Task.Run(() => { }), Resource.LoadingMessage);
                    }
                }
                catch (Exception ex)
                {
                    await _logger.Error(ex, "ActivityMaterialTimesVuValueChanged", $"Matériel #vu=0# Ligne#{this.ActivityTypeConnector}#Day#{Weekday}# Activité#{this.ActivityTypeConnector?.Id}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Like the seen-value handler, except that "00:00" is also ignored.
        /// </summary>
        private async void OnActivityTimesVuToggled(object sender, EventArgs e)
        {
            if (this.ActivityTypeConnector is WebLigneSaisieMateriel materiel && !String.IsNullOrWhiteSpace(materiel.Jours[this.Weekday]?.MaterielVu) && materiel.Jours[this.Weekday]?.MaterielVu != "00:00")
            {
                try
                {
                    if (this.BindingContext is IHasLoadingViewModel loadingVm)
                    {
                        await loadingVm.Loader.LoadingTask(
                            Task.Run(() => { }), Resource.LoadingMessage);
                    }
                }
                catch (Exception ex)
                {
                    await _logger.Error(ex, "ActivityMaterialTimesVuToggled", $"Matériel #vu=0# Ligne#{this.ActivityTypeConnector}#Day#{Weekday}# Activité#{this.ActivityTypeConnector?.Id}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Handles a change of the return time. Material lines may get a description filled in, and
        /// operation lines get the same IsModifiable lock used by the hours handlers.
        /// </summary>
        private async void OnActivityTimesRetourValueChanged(object sender, EventArgs e)
        {
            switch (this.ActivityTypeConnector)
            {
                //Material

                case WebLigneSaisieMateriel materiel when !String.IsNullOrWhiteSpace(materiel.Jours[this.Weekday]?.MaterielRetour):
                    {
                        if (this.BindingContext is IHasLoadingViewModel loadingVm)
                        {
                            try
                            {
                                await loadingVm.Loader.LoadingTask(
                                    Task.Run(() =>
                                    {
                                        // A description is derived only when the line has no photo
                                        // flag, no photo object and a blank description. Existing
                                        // text is never overwritten.
                                        if (materiel.HasPhoto == false && materiel.Photo == null && string.IsNullOrWhiteSpace(materiel.Description))
                                        {
                                            try
                                            {
                                                // Looks up the active natinfers tied to the day's
                                                // WebId. Any of them with code "99" and a non-blank
                                                // label makes the line take the trimmed label read
                                                // for "99".
                                                var serviceEnsNatInf = this._webEquipmentLocalService.GetActiveEquipmentsNatinfersLocal(materiel.Jours[this.Weekday]?.WebId);
                                                if (serviceEnsNatInf.Count() > 0 && serviceEnsNatInf.Where(x => x.NatInf.Code == "99" && !string.IsNullOrWhiteSpace(x.NatInf.Libelle)).Count() > 0)
                                                {
                                                    var nI0099 = this._webNatInfLocalService.Read("99");
                                                    materiel.Description = nI0099.Libelle.Trim();
                                                }
                                                else
                                                {
                                                    // Example: 8 worked hours gives
                                                    // ActivityMaterialNotReturned, and 0 gives
                                                    // ActivityMaterialStock.
                                                    materiel.Description = materiel.Jours[this.Weekday].HeuresTravaillees > 0 ? Resource.ActivityMaterialNotReturned : Resource.ActivityMaterialStock;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // The log call is not awaited inside the background
                                                // task. The fallback below runs right away, so a
                                                // failed lookup still leaves a description.
                                                _logger.Error(ex, "GetListNatInf", "Erreur chargement des natinfers", _navigationService.CurrentPageName,
                                                    System.Reflection.MethodInfo.GetCurrentMethod().Name);
                                                materiel.Description = materiel.Jours[this.Weekday].HeuresTravaillees > 0 ? Resource.ActivityMaterialNotReturned : Resource.ActivityMaterialStock;
                                            }
                                        }
                                    }), Resource.LoadingMessage);
                            }
                            catch (Exception ex)
                            {
                                await _logger.Error(ex, "ActivityMaterialTimesRetourValueChanged", $"Matériel #retoour=0# Ligne#{this.ActivityTypeConnector}#Day#{Weekday}# Activité#{this.ActivityTypeConnector?.Id}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                            }
                        }
                    }
                    break;

                //Operation

                case WebLigneSaisieOperation operationView:

                    // For operation lines the lock is applied inside Task.Run, so IsModifiable
                    // changes on a background thread.
                    if (this.BindingContext is IHasLoadingViewModel loading)
                    {
                        try
                        {
                            await loading.Loader.LoadingTask(
                                Task.Run(() =>
                                {
                                    if (this._settingsService.RetourNumAuto)
                                    {
                                        if (operationView.Jours[this.Weekday] is WebJourNatinfer natinferView)
                                        {
                                            if (Convert.ToDouble(natinferView.HeuresTotales) > 0)
                                            {
                                                natinferView.IsModifiable = false;
                                            }
                                            else
                                            {
                                                natinferView.IsModifiable = true;
                                            }
                                        }
                                    }
                                }), Resource.LoadingMessage);
                        }
                        catch (Exception ex)
                        {
                            await _logger.Error(ex, "ActivityMaterialTimesRetourValueChanged", $"Matériel #retoour=0# Ligne#{this.ActivityTypeConnector}#Day#{Weekday}# Activité#{this.ActivityTypeConnector?.Id}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Same derivation as the return-value handler, but "00:00" is ignored and operation lines
        /// are ignored.
        /// </summary>
        private async void OnActivityTimesRetourToggled(object sender, EventArgs e)
        {

            switch (this.ActivityTypeConnector)
            {
                //Material

                case WebLigneSaisieMateriel materiel when !String.IsNullOrWhiteSpace(materiel.Jours[this.Weekday]?.MaterielRetour) && materiel.Jours[this.Weekday]?.MaterielRetour != "00:00":
                    if (this.BindingContext is IHasLoadingViewModel loadingVm)
                    {
                        try
                        {
                            await loadingVm.Loader.LoadingTask(
                                Task.Run(() =>
                                {
                                    // There is no inner catch here, so a failed natinfer lookup
                                    // reaches the outer catch and the description stays blank.
                                    if (materiel.HasPhoto == false && materiel.Photo == null && string.IsNullOrWhiteSpace(materiel.Description))
                                    {
                                        var serviceEnsNatInf = this._webEquipmentLocalService.GetActiveEquipmentsNatinfersLocal(materiel.Jours[this.Weekday]?.WebId);
                                        if (serviceEnsNatInf.Count() > 0 && serviceEnsNatInf.Where(x => x.NatInf.Code == "99" && !string.IsNullOrWhiteSpace(x.NatInf.Libelle)).Count() > 0)
                                        {
                                            var nI0099 = this._webNatInfLocalService.Read("99");
                                            materiel.Description = nI0099.Libelle.Trim();
                                        }
                                        else
                                        {
                                            materiel.Description = materiel.Jours[this.Weekday].HeuresTravaillees > 0 ? Resource.ActivityMaterialNotReturned : Resource.ActivityMaterialStock;
                                        }
                                    }
                                }), Resource.LoadingMessage);
                        }
                        catch (Exception ex)
                        {
                            await _logger.Error(ex, "ActivityMaterialTimesRetourToggled", $"Matériel #retour=0# Ligne#{this.ActivityTypeConnector}#Day#{Weekday}# Activité#{this.ActivityTypeConnector?.Id}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// When the depot time of a material line is non-blank, shows the loading message through
        /// an empty task. Failures are logged.
        /// </summary>
        private async void OnActivityTimesDepotValueChanged(object sender, EventArgs e)
        {
            if (this.ActivityTypeConnector is WebLigneSaisieMateriel materiel && !String.IsNullOrWhiteSpace(materiel.Jours[this.Weekday]?.MaterielDep))
            {
                if (this.BindingContext is IHasLoadingViewModel loadingVm)
                {
                    try
                    {
                        await loadingVm.Loader.LoadingTask(
                            Task.Run(() => { }), Resource.LoadingMessage);
                    }
                    catch (Exception ex)
                    {
                        await _logger.Error(ex, "ActivityMaterialTimesDepotValueChanged", $"Matériel #depot=0# Ligne#{this.ActivityTypeConnector}#Day#{Weekday}# Activité#{this.ActivityTypeConnector?.Id}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Like the depot-value handler, except that "00:00" is also ignored.
        /// </summary>
        private async void OnActivityTimesDepotToggled(object sender, EventArgs e)
        {
            if (this.ActivityTypeConnector is WebLigneSaisieMateriel materiel && !String.IsNullOrWhiteSpace(materiel.Jours[this.Weekday]?.MaterielDep) && materiel.Jours[this.Weekday]?.MaterielDep != "00:00")
            {
                if (this.BindingContext is IHasLoadingViewModel loadingVm)
                {
                    try
                    {
                        await loadingVm.Loader.LoadingTask(
                            Task.Run(() => { }), Resource.LoadingMessage);
                    }
                    catch (Exception ex)
                    {
                        await _logger.Error(ex, "ActivityMaterialTimesDepotToggled", $"Matériel #depot=0# Ligne#{this.ActivityTypeConnector}#Day#{Weekday}# Activité#{this.ActivityTypeConnector?.Id}# ", _navigationService.CurrentPageName, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Scans the day indexes from GetIndexes in order and keeps the first operation day that
        /// has an all-day value. For other line types every index yields null, so the handler does
        /// nothing.
        /// </summary>
        private async void OnActivityAllDayToggled(object sender, EventArgs e)
        {
            var withAllDay = this.GetIndexes()
                                 .Select(index =>
                                 {
                                     return this.ActivityTypeConnector switch
                                     {
                                         WebLigneSaisieOperation operation
                                             when operation.Jours[index] != null && (operation.Jours[index] as WebJourNatinfer).HasAllDayValue
                                                 => new
                                                 {
                                                     weekDayIndex = index,
                                                     natinferView = operation.Jours[index] as WebJourNatinfer
                                                 },
                                         _ => null
                                     };
                                 })
                                 .FirstOrDefault(x => x != null);

            // No matching day means the toggle changes nothing.
            if (withAllDay != null)
            {
                var natinferViewDay = withAllDay.natinferView as WebJourNatinfer;
                switch (natinferViewDay.IsAllDayChecked)
                {
                    // Unchecking all-day sets the 25%, 50% and 100% overtime and the night hours
                    // to 0. It then uses reflection to set to false every writable public bool
                    // property of WebJour whose name contains "Grille".
                    case false:
                        natinferViewDay.HeuresSupp25 = 0;
                        natinferViewDay.HeuresSupp50 = 0;
                        natinferViewDay.HeuresSupp100 = 0;
                        natinferViewDay.Nuit = 0;
                        typeof(WebJour)
                            .GetProperties()
                            .Where(x => x.CanWrite && x.PropertyType == typeof(bool) && x.Name.Contains("Grille"))
                            .ToList()
                            .ForEach(xx => xx.SetValue(natinferViewDay, false));
                        break;
                    case true:
                        // Checking all-day computes the day's duration for that line and index. A
                        // positive value first shows the reminder popup, then copies that value
                        // into all four fields: for example, 8 sets each one to 8.
                        var duration = calculateDayDuration(this.ActivityTypeConnector, withAllDay.weekDayIndex);
                        if (duration > 0)
                        {
                            await this.PopActivityAllDayPopup(this.ActivityTypeConnector as WebLigneSaisie);
                            natinferViewDay.HeuresSupp25 = duration;
                            natinferViewDay.HeuresSupp50 = duration;
                            natinferViewDay.HeuresSupp100 = duration;
                            natinferViewDay.Nuit = duration;
                        }
                        else
                        {
                            // A duration of 0 or less leaves the fields unchanged and only shows a
                            // warning toast.
                            await this._logger.Warning("Saisie", Resource.ToastToutJourneeErr);
                        }
                        break;
                }

            }
        }

        #endregion
        #endregion
    }
}
