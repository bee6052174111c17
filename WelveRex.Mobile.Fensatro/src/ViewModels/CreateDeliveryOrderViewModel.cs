/*
 * Builds one expense order (a BonLivraisonDto seeded with the current work site and dossier), lets
 * the user fill its header and lines through popups, keeps the total in step, and sends the order
 * to the data service. Each Select/Open method pushes a popup, awaits its PageClosedTask, and
 * writes a result into the order or a line only if the popup closed with a value of the expected
 * type. Derived properties such as MontantTotal, SelectedType and SelectedStatutTransport hold no
 * state of their own and read DeliveryOrder on each get. Code that changes DeliveryOrder or its
 * lines must therefore raise their change notifications. After a successful CreateBonAsync, the
 * supplier and type are locked and the order is replaced by the server's copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Exceptions;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces;
using WelveRex.Mobile.Fensatro.Tools;
using WelveRex.Mobile.Fensatro.Views;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class CreateDeliveryOrderViewModel : BaseViewModel
    {
        /// <summary>
        /// The initializer reads GlobaleContext.WorkSite and GlobaleContext.Dossier when the view
        /// model is built, so both must already be set or construction throws.
        /// </summary>
        private BonLivraisonDto deliveryOrder = new BonLivraisonDto
        {
            CodeChantier = GlobaleContext.WorkSite.Code,
            Dossier = GlobaleContext.Dossier.Code
        };

        public BonLivraisonDto DeliveryOrder
        {
            get => deliveryOrder;
            set
            {
                // Skips replacement when the value is the same object or equal to it, which avoids
                // refreshing every bound field for nothing.
                if (Object.Equals(this.deliveryOrder, value))
                {
                    return;
                }

                this.deliveryOrder = value;

                // MontantTotal, SelectedType and SelectedStatutTransport are computed from the
                // order, so each needs its own notification when the order object changes.
                this.OnPropertyChanged(nameof(this.MontantTotal));

                this.OnPropertyChanged(nameof(this.SelectedType));
                this.OnPropertyChanged(nameof(this.SelectedStatutTransport));
                this.OnPropertyChanged(nameof(this.DeliveryOrder));
            }
        }

        public List<string> TypeDeliveryOrder
        {
            // Rebuilt on every get from the type dictionary and the current user's rights, so the
            // list follows the rights at the moment the binding reads it.
            get => GetListeTypeBon();
        }

        /// <summary>
        /// Starts editable and is set to false by CreateBonAsync once the server has accepted the
        /// order.
        /// </summary>
        private bool fournisseurModifiable = true;
        public bool FournisseurModifiable
        {
            get
            {
                return this.fournisseurModifiable;
            }

            set
            {
                if (this.fournisseurModifiable == value)
                {
                    return;
                }

                this.fournisseurModifiable = value;
                this.OnPropertyChanged(nameof(this.FournisseurModifiable));
            }
        }

        private bool typeModifiable = true;
        public bool TypeModifiable
        {
            get
            {
                return this.typeModifiable;
            }

            set
            {
                if (this.typeModifiable == value)
                {
                    return;
                }

                this.typeModifiable = value;
                this.OnPropertyChanged(nameof(this.TypeModifiable));
            }
        }

        private string headerText = "Création de bon";

        public string HeaderText
        {
            get
            {
                return this.headerText;
            }

            set
            {
                if (string.Equals(this.headerText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.headerText = value;
                this.OnPropertyChanged(nameof(this.HeaderText));
            }
        }

        private readonly IDeliveryOrderDataService deliveryOrderDataService;
        private readonly Rg.Plugins.Popup.Contracts.IPopupNavigation popupNavigation;

        private readonly ISaisieDepenseUserRightsService saisieDepenseUserRightsService;

        private bool canValidate;

        public bool CanValidate
        {
            get
            {
                return this.canValidate;
            }

            set
            {
                if (this.canValidate == value)
                {
                    return;
                }

                this.canValidate = value;
                this.OnPropertyChanged(nameof(this.CanValidate));
            }
        }

        public bool SaisieExecutionAuthorized
        {
            // Read live from the dossier preferences, with no cached copy.
            get => GlobaleContext.Dossier.PreferenceEtudeExecution;
        }

        public CreateDeliveryOrderViewModel(
            IDeliveryOrderDataService deliveryOrderDataService,
            ISaisieDepenseUserRightsService saisieDepenseUserRightsService,
            Rg.Plugins.Popup.Contracts.IPopupNavigation popupNavigation)
        {
            this.deliveryOrderDataService = deliveryOrderDataService;
            this.saisieDepenseUserRightsService = saisieDepenseUserRightsService;
            this.popupNavigation = popupNavigation;
        }

        [LoadingIndicator("Envoi du bon vers le serveur...")]
        public async Task<bool> CreateBonAsync()
        {
            try
            {
                // The order type is passed both inside the order and in the creation parameters,
                // together with the current dossier code.
                BonLivraisonCreationParameters parameters = new BonLivraisonCreationParameters(GlobaleContext.Dossier.Code, this.DeliveryOrder.TypeDeBon);

                BonLivraisonCreateModel deliveryOrderToCreate =
                       new BonLivraisonCreateModel
                       {
                           BonLivraison = this.DeliveryOrder,
                           Parameters = parameters
                       };

                QueryAnswer<BonLivraisonCreateModel> result = await this.deliveryOrderDataService.CreateDeliveryOrderAsync(deliveryOrderToCreate);

                // Only the Ok status counts as success, and only then is the order replaced with
                // the server's answer, which may carry fields the server filled in, such as its
                // code. Any other status leaves the local order untouched.
                if (result.Status == ResponseStatus.Ok)
                {
                    this.FournisseurModifiable = false;
                    this.TypeModifiable = false;
                    this.DeliveryOrder = result.Value.BonLivraison;

                    return true;
                }

                // A non-Ok answer is not thrown, so the caller learns of the failure only through
                // the false return value and LastException.
                this.LastException = result.Exception;
                return false;
            }
            catch (Exception exception)
            {
                // Exceptions thrown by the call are handed to GenericApplicativeException, which
                // reports them through ShowSimpleMessageAsync. The method then returns false
                // instead of rethrowing.
                GenericApplicativeException applicativeException = new GenericApplicativeException(ShowSimpleMessageAsync, exception);

                await applicativeException.HandleErrorAsync();

                return false;
            }
        }

        public bool DeleteLine(LigneBLDto line)
        {
            // Remove returns false when the line is not in the list. The total is still
            // re-announced, which costs nothing in that case.
            var result = this.DeliveryOrder.LignesDetail.Remove(line);

            this.UpdateMontantTotal();
            return result;
        }

        public double MontantTotal
        {
            get
            {
                // Summed again on every read, with no cached value. An order with no lines gives
                // 0.
                double total = 0;
                foreach (var item in DeliveryOrder.LignesDetail)
                {
                    total += item.MontantTotal;
                }
                return total;
            }
        }

        [LoadingIndicator("Récupération du bon...")]
        public async Task<QueryAnswer<BonLivraisonDto>> GetBonFromCode(string codeBon)
        {
            // Builds the lookup key from the current dossier and work site plus the given code.
            // The answer is returned as is and not assigned to DeliveryOrder, so the caller must
            // do that.
            BonLivraisonParameters bonLivraisonParameter = new BonLivraisonParameters
            {
                Dossier = GlobaleContext.Dossier.Code,
                CodeChantier = GlobaleContext.WorkSite.Code,
                CodeBon = codeBon
            };

            return await this.deliveryOrderDataService.GetDeliveryOrderByCode(bonLivraisonParameter);
        }

        public void UpdateMontantTotal()
        {
            // Raises the notification only. The value itself is computed when the view reads
            // MontantTotal again.
            this.OnPropertyChanged(nameof(this.MontantTotal));
        }

        private List<string> GetListeTypeBon()
        {
            List<string> result = new List<string>();
            // Walks the dictionary keys in their stored order and keeps a label only when the
            // matching create right is granted. Keys other than the seven labels tested below
            // never appear in the list.
            foreach (var itemDic in OutilBonLivraison.DicTypeValueDeliveryOrder.Keys.ToList())
            {
                if (itemDic == "Bon de livraison" &&
                   this.saisieDepenseUserRightsService.CanCreateBL(GlobaleContext.UserConnected))
                {
                    result.Add(itemDic);
                    continue;
                }

                if (itemDic == "Bon de commande" &&
                   this.saisieDepenseUserRightsService.CanCreateBC(GlobaleContext.UserConnected))
                {
                    result.Add(itemDic);
                    continue;
                }

                if (itemDic == "Sortie de stock" &&
                   this.saisieDepenseUserRightsService.CanCreateSS(GlobaleContext.UserConnected))
                {
                    result.Add(itemDic);
                    continue;
                }

                if (itemDic == "Réservation stock" &&
                   this.saisieDepenseUserRightsService.CanCreateRS(GlobaleContext.UserConnected))
                {
                    result.Add(itemDic);
                    continue;
                }

                if (itemDic == "Facture d'achat" &&
                   this.saisieDepenseUserRightsService.CanCreateFA(GlobaleContext.UserConnected))
                {
                    result.Add(itemDic);
                    continue;
                }

                if (itemDic == "Demande d'achat" &&
                   this.saisieDepenseUserRightsService.CanCreateDA(GlobaleContext.UserConnected))
                {
                    result.Add(itemDic);
                    continue;
                }

                if (itemDic == "Demande de prix" &&
                    this.saisieDepenseUserRightsService.CanCreateDP(GlobaleContext.UserConnected))
                {
                    result.Add(itemDic);
                    continue;
                }

            }

            return result;

        }
        public async Task OpenLineDetail()
        {
            // The popup gets the same DeliveryOrder instance, not a copy, so its view model works
            // on the live order.
            var popup = new PopupCreateLigneBL();

            if (popup.BindingContext is CreateLineDeliveryOrderViewModel popupViewModel)
            {
                popupViewModel.DeliveryOrder = this.DeliveryOrder;
            }
            await this.popupNavigation.PushAsync(popup);
            // A close without a LigneBLDto (for example a cancel) adds nothing. Otherwise the new
            // line is appended and the total re-announced.
            if (await popup.PageClosedTask is LigneBLDto l)
            {
                this.DeliveryOrder.LignesDetail.Add(l);
                this.UpdateMontantTotal();
            }
        }

        public async Task SelectEmplacementBudget()
        {
            var popup = new PopupSelectTache();
            await this.popupNavigation.PushAsync(popup);
            if (await popup.PageClosedTask is IWebTache tache)
            {
                // An empty task code leaves NiveauSd as it was.
                if (tache.Code != "")
                {
                    // The prefixed string is at least four characters long, so the Substring call
                    // below cannot go out of range. It drops the last four characters. For
                    // example, "ABCDEFGH" becomes "C$$-ABCDEFGH" (12 characters) and then
                    // "C$$-ABCD". An empty or null EmplacementBudget gives "".
                    string emplacementBudget = "C$$-" + tache.EmplacementBudget;
                    if (emplacementBudget.Length > 0)
                    {
                        emplacementBudget = emplacementBudget.Substring(0, emplacementBudget.Length - 4);
                    }

                    this.DeliveryOrder.NiveauSd = emplacementBudget;
                }
            }

        }

        public async Task SelectFournisseur()
        {
            var popupFournisseur = new PopupSupplierSelect();
            // This uses the static PopupNavigation.Instance, not the injected popupNavigation.
            // Both paths end by awaiting PageClosedTask.
            await PopupNavigation.Instance.PushAsync(popupFournisseur);

            // The code is written only when it differs from the current supplier. No property
            // change is raised for the order itself.
            if (await popupFournisseur?.PageClosedTask is KeyDto result &&
                result.Code != this.DeliveryOrder.CodeFournisseur)
            {
                this.DeliveryOrder.CodeFournisseur = result.Code;
            }

        }

        public async Task SelectEmployee()
        {
            var popupEmployeeKey = new PopupSelectEmployeeKey();
            await PopupNavigation.Instance.PushAsync(popupEmployeeKey);

            // Same pattern as SelectFournisseur, applied to the receiver code.
            if (await popupEmployeeKey?.PageClosedTask is KeyDto result &&
                result.Code != this.DeliveryOrder.CodeReceptionneur)
            {
                this.DeliveryOrder.CodeReceptionneur = result.Code;
            }

        }

        public async Task SelectDepot()
        {
            var popupDepot = new PopupDepotSelect();
            await PopupNavigation.Instance.PushAsync(popupDepot);

            // The chosen depot code is stored in CodeFournisseur. SelectResourceForLine later
            // reads that field as the depot code for types 2, 3 and 4.
            if (await popupDepot?.PageClosedTask is WebKey result &&
                result.Code != this.DeliveryOrder.CodeFournisseur)
            {
                this.DeliveryOrder.CodeFournisseur = result.Code;
            }
        }

        public async Task SelectTacheForLine(LigneBLDto targetLine)
        {

            var page = new PopupSelectTache();
            await this.popupNavigation.PushAsync(page);
            if (await page?.PageClosedTask is IWebTache tache)
            {
                if (tache.Code != "")
                {
                    // Unlike SelectEmplacementBudget, the line receives EmplacementBudget
                    // unchanged, with no prefix and no trimming.
                    targetLine.NiveauSd = tache.EmplacementBudget;
                }
            }

        }

        public async Task SelectFamilyForLine(LigneBLDto targetLine)
        {
            // A null line opens no popup and changes nothing.
            if (targetLine != null)
            {
                var popupFamille = new PopupListFamille();
                await PopupNavigation.Instance.PushAsync(popupFamille);

                if (await popupFamille?.PageClosedTask is KeyDto result &&
                    result.Code != targetLine.ClefFamille)
                {
                    targetLine.ClefFamille = result.Code;
                }
            }


        }

        public async Task SelectResourceForLine(LigneBLDto targetLine)
        {
            if (targetLine != null)
            {
                AwaitableRgPopup popup;
                // For order types 2, 3 and 4, the resource list is limited to the depot held in
                // CodeFournisseur. Every other type uses the general resource popup.
                if (this.DeliveryOrder.TypeDeBon == 2 ||
                    this.DeliveryOrder.TypeDeBon == 3 ||
                    this.DeliveryOrder.TypeDeBon == 4)
                {
                    popup = new PopupResourcesDepotSelect();
                    if (popup.BindingContext is PopupSelectResourcesDepotViewModel popupViewModel)
                    {
                        popupViewModel.CodeDepot = this.DeliveryOrder.CodeFournisseur;
                    }
                }
                else
                {
                    popup = new PopupResourcesSelect();
                }

                await this.popupNavigation.PushAsync(popup);

                // Results with an empty code are ignored. When a resource is chosen, it sets the
                // line's code, family, unit and price, and a missing PrixVente becomes 0.
                if (await popup.PageClosedTask is RessourceDto res &&
                    !string.IsNullOrEmpty(res?.Code))
                {
                    targetLine.Code = res.Code;
                    targetLine.ClefFamille = res.CodeFamille;
                    targetLine.PrixU = res.PrixVente.GetValueOrDefault();
                    targetLine.Unite = res.Unite;
                    // The line is edited in place, so the collection must be nudged for the view
                    // to show the new values.
                    this.RefreshLignesDetailCollection();
                }
            }


        }



        public async Task SelectUnitPopup(LigneBLDto targetLine)
        {
            if (targetLine != null)
            {
                var popup = new PopupUniteSelect();
                await this.popupNavigation.PushAsync(popup);
                // Only a UniteDto result replaces the line's unit. Closing the popup any other way
                // keeps the old one.
                if (await popup.PageClosedTask is UniteDto unite)
                {
                    targetLine.Unite = unite;
                    this.RefreshLignesDetailCollection();
                }
            }
        }

        public async Task OpenModifyLigneBL(LigneBLDto ligne)
        {
            var popup = new PopupModifyLigneBL();

            if (popup.BindingContext is ModifyLineDeliveryOrderViewModel popupViewModel)
            {
                // A new order is always editable; an existing one keeps the user's rights on it.
                if (string.IsNullOrEmpty(this.DeliveryOrder.Code))
                    this.DeliveryOrder.CanBeUpdated = true;
                // The popup receives the live order and line, so edits are made to them directly
                // and there is nothing to copy back.
                popupViewModel.DeliveryOrder = this.DeliveryOrder;
                popupViewModel.Line = ligne;
            }

            await this.popupNavigation.PushAsync(popup);
            // Totals are recomputed only when the popup closes with a line. Any other close leaves
            // TotalFRF as it was.
            if (await popup.PageClosedTask is LigneBLDto line)
            {

                // Update order total
                this.RecalculTotalFRF();
            }

        }

        public void RecalculTotalFRF()
        {
            // TotalFRF is reset to 0 and then summed over all lines, so repeated calls do not pile
            // up. For example, lines of 10.5 and 4 give 14.5, and no lines give 0.
            this.DeliveryOrder.TotalFRF = 0;
            foreach (LigneBLDto line in this.DeliveryOrder.LignesDetail)
            {
                this.DeliveryOrder.TotalFRF += line.MontantTotal;
            }

            // MontantTotal computes the same sum, so the view only needs its notification to match
            // TotalFRF.
            this.OnPropertyChanged(nameof(this.MontantTotal));
        }

        public void RefreshLignesDetailCollection()
        {
            // forcage ici du rafraichissement du viewModel, au risque d entendre son propre rafraichisseemnt dans la vue - mais ce rafraichissement est necessaire            
            LigneBLDto newLineToAdd = new LigneBLDto();
            // Adding and then removing a throwaway line leaves the contents as they were. The only
            // effect is the change notifications the collection raises along the way.
            DeliveryOrder.LignesDetail.Add(newLineToAdd);
            DeliveryOrder.LignesDetail.Remove(newLineToAdd);
        }

        public string SelectedType
        {
            // Translates the numeric TypeDeBon into its full label for the picker.
            get => OutilBonLivraison.TypeNumeriqueVersTypeChaineComplet(DeliveryOrder.TypeDeBon);
            set
            {
                if (string.Equals(this.SelectedType, value, StringComparison.Ordinal))
                {
                    return;
                }

                // The dictionary indexer throws for a label it does not contain, so only values
                // taken from TypeDeliveryOrder are safe to set here.
                this.DeliveryOrder.TypeDeBon = OutilBonLivraison.DicTypeValueDeliveryOrder[value];
                this.OnPropertyChanged(nameof(this.SelectedType));
            }
        }

        public List<string> StatutTransport
        {
            // Rebuilt from a fresh dictionary on each get. The labels map to numeric
            // StatutTransport values through the same dictionary used by the setter below.
            get => OutilBonLivraison.GetDicStatutTransportValueDeliveryOrder().Keys.ToList();
        }

        public string SelectedStatutTransport
        {
            get => OutilBonLivraison.StatutTransportNumeriqueVersTypeChaineComplet(DeliveryOrder.StatutTransport);
            set
            {
                if (string.Equals(this.SelectedStatutTransport, value, StringComparison.Ordinal))
                {
                    return;
                }

                // As with SelectedType, a label missing from the dictionary makes the indexer
                // throw.
                this.DeliveryOrder.StatutTransport = OutilBonLivraison.GetDicStatutTransportValueDeliveryOrder()[value];
                this.OnPropertyChanged(nameof(this.SelectedStatutTransport));
            }
        }

        public int GetTypeBonFromPreferences()
        {
            // When the dossier has no default-type preference, type 0 is checked instead.
            int typeBonToCreate = 0;

            if (!string.IsNullOrEmpty(GlobaleContext.Dossier.PreferenceTypeBonDefaut))
            {
                // int.Parse throws when the preference is not a whole number.
                typeBonToCreate = int.Parse(GlobaleContext.Dossier.PreferenceTypeBonDefaut);
            }

            // For example, a preference of "3" returns 3 if the user may create type 3, and -1
            // otherwise. Callers must treat -1 as "no type allowed".
            if (this.saisieDepenseUserRightsService.CanCreateBonLivraison(typeBonToCreate, GlobaleContext.UserConnected))
            {
                return typeBonToCreate;
            }
            else
            {
                return -1;
            }
        }
    }
}
