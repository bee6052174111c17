/*
 * Backs a screen where the user matches lines of existing documents into a new document. The user
 * picks a source type and then a supplier in a popup. LoadList then fetches that supplier's
 * documents that are not fully matched, and expanding a tree node fetches the document's remaining
 * lines on demand. Checked lines are copied into a new document of the selected target type, which
 * is handed to a creation popup. The two type lists are rebuilt on every get and, as a side
 * effect, reset SelectedTypeSource and SelectedTypeTarget, so reading ListTypeBonSource also
 * cascades into a fresh target list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.TreeView.Engine;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces;
using WelveRex.Mobile.Fensatro.Tools;
using WelveRex.Mobile.Fensatro.Views;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class RapprochementViewModel : BaseViewModel
    {
        /// <summary>
        /// Used both for the filtered document list and for fetching one full document by its code.
        /// </summary>
        private readonly IDeliveryOrderDataService serviceBonLivraison;
        
        /// <summary>
        /// Pushes the supplier-selection and document-creation popups, whose results are awaited
        /// through PageClosedTask.
        /// </summary>
        private readonly IPopupNavigation popupNavigation;

        /// <summary>
        /// Queried with GlobaleContext.UserConnected each time a type list is rebuilt, so rights
        /// are never cached here.
        /// </summary>
        private readonly ISaisieDepenseUserRightsService saisieDepenseUserRightsService;
        /// <summary>
        /// Setting the key does not load anything by itself; LoadList receives the supplier as an
        /// argument.
        /// </summary>
        public string SelectedSupplierKey
        {
            get => selectedSupplierKey;

            set
            {
                if (string.Equals(selectedSupplierKey, value, StringComparison.Ordinal))
                    return;

                selectedSupplierKey = value;
                // BonCanBeCreated depends on the key, so it is raised along with the key itself.
                OnPropertyChanged(nameof(BonCanBeCreated));
                OnPropertyChanged(nameof(SelectedSupplierKey));
            }
        }

        /// <summary>
        /// Plain notifying property; nothing in this class computes the height.
        /// </summary>
        public int TreeViewHeight
        {
            get => treeViewHeight;
            set
            {
                if (treeViewHeight == value)
                {
                    return;
                }

                treeViewHeight = value;
                OnPropertyChanged(nameof(TreeViewHeight));
            }
        }

        /// <summary>
        /// True only when a supplier is chosen and at least one checked item is a LigneBLDto;
        /// checked document nodes alone do not count. It is evaluated on each read, so in-place
        /// changes to CheckedItems need UpdatePropertyBonCanBeCreated to refresh bindings.
        /// </summary>
        public bool BonCanBeCreated
        {
            get
            {
                if (!string.IsNullOrEmpty(SelectedSupplierKey))
                {
                    return CheckedItems.Where(x => x is LigneBLDto).Count() > 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Replaced as a whole by LoadList and ResetSelectedFournisseur rather than edited item by
        /// item.
        /// </summary>
        private ObservableCollection<BonLivraisonDto> listeBonCommande = new ObservableCollection<BonLivraisonDto>();

        public ObservableCollection<BonLivraisonDto> ListeBonCommande
        {
            get => listeBonCommande;

            set
            {
                if (Equals(listeBonCommande, value))
                {
                    return;
                }

                listeBonCommande = value;
                OnPropertyChanged(nameof(ListeBonCommande));
            }
        }

        /// <summary>
        /// Typed as object because it can hold things other than LigneBLDto; only the LigneBLDto
        /// entries are read here.
        /// </summary>
        private IList<object> checkedItems = new ObservableCollection<object>();
        public IList<object> CheckedItems
        {
            get => checkedItems;

            set
            {
                if (Equals(checkedItems, value))
                {
                    return;
                }

                checkedItems = value;
                // Only replacing the collection raises BonCanBeCreated here; adding to or removing
                // from the existing collection does not.
                OnPropertyChanged(nameof(BonCanBeCreated));
                OnPropertyChanged(nameof(CheckedItems));
            }
        }

        /// <summary>
        /// A new Command is built on every read, and it has no CanExecute, so it is not tied to
        /// BonCanBeCreated.
        /// </summary>
        public ICommand OpenCreationBonCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await OpenBonCreation();
                });
            }
        }

        public ICommand OpenSupplierCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await OpenFournisseurSelection();
                });
            }
        }

        public ICommand ForceListeRefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    RefreshingList = true;
                    // LoadFromServer is passed explicitly; with an empty supplier LoadList returns
                    // without calling the service.
                    await LoadList(SelectedSupplierKey, LoadType.LoadFromServer);
                    RefreshingList = false;
                });
            }
        }
        /// <summary>
        /// CanExecuteOnDemandLoading limits this to nodes whose content is a document, so line
        /// nodes never trigger a fetch.
        /// </summary>
        public ICommand ExpandNodeCommand
        {
            get
            {
                return new Command<object>(obj =>
                {
                    ExpandNode(obj as TreeViewNode);
                }, CanExecuteOnDemandLoading);
            }
        }

        /// <summary>
        /// Rebuilt on every read, and each rebuild overwrites SelectedTypeSource with the default
        /// choice.
        /// </summary>
        public List<string> ListTypeBonSource
        {
            get
            {
                return GetListTypeBonSource();
            }
        }

        /// <summary>
        /// Rebuilt on every read, and it sets SelectedTypeTarget to the first allowed entry when
        /// there is one.
        /// </summary>
        public List<string> ListTypeBonTarget
        {
            get
            {
                return GetListTypeBonTarget();
            }
        }

        public string SelectedTypeSource
        {
            get => selectedTypeSource;
            set
            {
                if (string.Equals(selectedTypeSource, value, StringComparison.Ordinal))
                {
                    return;
                }

                selectedTypeSource = value;
                // Raising ListTypeBonTarget makes bound views re-read it, which recomputes the
                // allowed targets and resets the selected target.
                OnPropertyChanged(nameof(ListTypeBonTarget));
                OnPropertyChanged(nameof(SelectedTypeSource));
            }
        }

        public string SelectedTypeTarget
        {
            get => selectedTypeTarget;
            set
            {
                if (string.Equals(selectedTypeTarget, value, StringComparison.Ordinal))
                {
                    return;
                }

                selectedTypeTarget = value;
                OnPropertyChanged(nameof(SelectedTypeTarget));
            }
        }

        /// <summary>
        /// Only stores the dependencies; no list or type data is loaded here.
        /// </summary>
        public RapprochementViewModel(IDeliveryOrderDataService serviceBonLivraison, IPopupNavigation popupNavigation, ISaisieDepenseUserRightsService saisieDepenseUserRightsService)
        {
            this.serviceBonLivraison = serviceBonLivraison;
            this.popupNavigation = popupNavigation;
            this.saisieDepenseUserRightsService = saisieDepenseUserRightsService;
        }
        private string selectedSupplierKey;
        private int treeViewHeight;
        private string selectedTypeSource;
        private string selectedTypeTarget;

        /// <summary>
        /// For callers that change CheckedItems in place, since the collection's setter is not
        /// involved then.
        /// </summary>
        public void UpdatePropertyBonCanBeCreated()
        {
            OnPropertyChanged(nameof(BonCanBeCreated));
        }

        /// <summary>
        /// A null or empty supplier returns an empty QueryAnswer without calling the service.
        /// Otherwise it asks for documents of the chosen source type for the current dossier,
        /// worksite and supplier, excluding fully matched ones. On failure it shows an alert and
        /// keeps the current list and checks. The answer is returned in both cases.
        /// </summary>
        public async Task<QueryAnswer<ObservableCollection<BonLivraisonDto>>> LoadList(string supplier, LoadType cacheUsage = LoadType.LoadFromServer)
        {
            QueryAnswer<ObservableCollection<BonLivraisonDto>> serverAnswer = new QueryAnswer<ObservableCollection<BonLivraisonDto>>();
            if (!string.IsNullOrEmpty(supplier))
            {
                BonLivraisonParameters deliveryOrderParameters = new BonLivraisonParameters
                {
                    Dossier = GlobaleContext.Dossier.Code,
                    CodeChantier = GlobaleContext.WorkSite.Code,
                    CodeFournisseur = supplier,
                    TypeBon = OutilBonLivraison.TypeChaineVersTypeNumerique(SelectedTypeSource),
                    IsTotalementRapproche = false,
                    IsFilterByRapprochement = true
                };
                serverAnswer = await serviceBonLivraison.GetDeliveryOrderListAsync(deliveryOrderParameters, cacheUsage);
                if (serverAnswer.Status == ResponseStatus.Ok)
                {
                    // Checks are cleared before the list is swapped because the old checked lines
                    // belong to documents that are no longer shown.
                    CheckedItems = new ObservableCollection<object>();
                    ListeBonCommande = serverAnswer.Value;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Erreur", serverAnswer.Exception.Message, "OK");
                }
            }
            return serverAnswer;
        }

        /// <summary>
        /// A node whose children are already loaded is simply expanded; otherwise the full document
        /// is fetched once and its lines added.
        /// </summary>
        private void ExpandNode(TreeViewNode node)
        {
            BonLivraisonDto bonLivraison = node.Content as BonLivraisonDto;

            if (node.ChildNodes.Count > 0)
                node.IsExpanded = true;
            else
            {
                node.ShowExpanderAnimation = true;
                // The full document is fetched on the main thread without being awaited; the
                // animation flag is cleared once the lines have arrived.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    BonLivraisonDto bonFull = await GetFullBon(bonLivraison.Code);
                    if (bonFull != null)
                    {
                        // Only lines that are not fully matched become children, so a document
                        // whose lines are all matched stays collapsed.
                        node.PopulateChildNodes(bonFull.LignesDetail.Where(x => x.IsTotalementRapprochee == false));

                        if (node.ChildNodes.Count > 0)
                            node.IsExpanded = true;
                    }
                    node.ShowExpanderAnimation = false;
                });
            }
        }

        /// <summary>
        /// Casts the sender and tests its content; document nodes can load on demand, while line
        /// nodes cannot.
        /// </summary>
        private bool CanExecuteOnDemandLoading(object sender)
        {
            return (sender as TreeViewNode).Content is BonLivraisonDto;
        }

        /// <summary>
        /// After an alert on failure it still returns Value, which ExpandNode treats as null and
        /// then skips populating.
        /// </summary>
        private async Task<BonLivraisonDto> GetFullBon(string code)
        {
            BonLivraisonParameters deliveryOrderParameters = new BonLivraisonParameters
            {
                Dossier = GlobaleContext.Dossier.Code,
                CodeChantier = GlobaleContext.WorkSite.Code,
                CodeBon = code
            };
            QueryAnswer<BonLivraisonDto> serverAnswer = await serviceBonLivraison.GetDeliveryOrderByCode(deliveryOrderParameters);
            if (serverAnswer.Status != ResponseStatus.Ok)
            {
                await Application.Current.MainPage.DisplayAlert("Erreur", serverAnswer.Exception.Message, "OK");
            }
            return serverAnswer.Value;
        }

        /// <summary>
        /// The popup's view model gets the short form of the source type when its BindingContext
        /// has the expected type. A null result, such as a cancel, changes nothing. Choosing the
        /// same supplier again also leaves RefreshingList untouched.
        /// </summary>
        public async Task OpenFournisseurSelection()
        {
            AwaitableRgPopup popupFournisseur = new PopupFournisseurForRapprochementSelect();
            if (popupFournisseur.BindingContext is PopupSelectFournisseurForRapprochementViewModel context)
            {
                context.TypeBon = OutilBonLivraison.GetChaineCourteFromChaineLongue(SelectedTypeSource);
            }
            await popupNavigation.PushAsync(popupFournisseur);
            KeyDto selectedSupplier = await popupFournisseur?.PageClosedTask as KeyDto;
            if (selectedSupplier != null)
            {
                if (selectedSupplier?.Code != SelectedSupplierKey)
                {
                    SelectedSupplierKey = selectedSupplier.Code;
                    RefreshingList = true;
                }
            }
        }

        /// <summary>
        /// An empty key makes BonCanBeCreated false and LoadList skip the service; CheckedItems is
        /// left as it is.
        /// </summary>
        public void ResetSelectedFournisseur()
        {
            SelectedSupplierKey = string.Empty;
            ListeBonCommande = new ObservableCollection<BonLivraisonDto>();
        }

        public async Task OpenBonCreation()
        {
            // The document is built before the popup opens, so later changes to the checks do not
            // affect an open popup.
            BonLivraisonDto deliveryOrder = GetDeliveryOrder();
            
            AwaitableRgPopup popupBonCreation = new CreateDeliveryOrder(deliveryOrder);
            await popupNavigation.PushAsync(popupBonCreation);
            var resultat = await popupBonCreation?.PageClosedTask;
            // Only a boolean true result sets RefreshingList; any other result, including null,
            // leaves the list alone.
            if (resultat is bool isSuccess && isSuccess)
            {
                RefreshingList = true;
            }
        }

        /// <summary>
        /// Header values come from the global context plus the selected target type and supplier;
        /// the lines come from the checked LigneBLDto items, in their checked order.
        /// </summary>
        private BonLivraisonDto GetDeliveryOrder()
        {
            BonLivraisonDto deliveryOrder = new BonLivraisonDto
            {
                CodeChantier = GlobaleContext.WorkSite.Code,
                Dossier = GlobaleContext.Dossier.Code,
                TypeDeBon = OutilBonLivraison.TypeChaineVersTypeNumerique(SelectedTypeTarget),
                CodeFournisseur = SelectedSupplierKey
            };
            List<LigneBLDto> lignesDuBonCommande = CheckedItems.Where(x => x is LigneBLDto).Cast<LigneBLDto>().ToList();
            foreach (LigneBLDto ligneSource in lignesDuBonCommande)
            {
                // The new document gets a copy, so the line shown in the tree stays as it is when
                // the creation is cancelled and opened again.
                LigneBLDto ligne = JsonConvert.DeserializeObject<LigneBLDto>(JsonConvert.SerializeObject(ligneSource));
                // Links the copy back to the source line through the source line's Guid.
                ligne.GuidLigneARapprocher = ligne.Guid;
                // Turns the line into the not-yet-matched remainder, e.g. Quantite 10 with
                // QuantiteRapprochee 4 gives 6.
                ligne.Quantite -= ligne.QuantiteRapprochee;
                // Every copied line gets this fixed label, replacing whatever InfosDivers held
                // before.
                ligne.InfosDivers = "Ligne de rapprochement mobilité";
                deliveryOrder.LignesDetail.Add(ligne);
            }
            return deliveryOrder;
        }

        /// <summary>
        /// Walks the dictionary keys in order, and only "Bon de commande" and "Bon de livraison"
        /// can be added; each needs any one of the read, update or create rights for its kind. Any
        /// other key is never offered as a source.
        /// </summary>
        private List<string> GetListTypeBonSource()
        {
            List<string> listBonType = new List<string>();
            foreach (var item in OutilBonLivraison.DicTypeValueDeliveryOrder.Keys.ToList())
            {
                if (item == "Bon de commande")
                {
                    if (saisieDepenseUserRightsService.CanReadBC(GlobaleContext.UserConnected) || saisieDepenseUserRightsService.CanUpdateBC(GlobaleContext.UserConnected) || saisieDepenseUserRightsService.CanCreateBC(GlobaleContext.UserConnected))
                    {
                        listBonType.Add(item);
                    }
                }
                else if (item == "Bon de livraison")
                {
                    if (saisieDepenseUserRightsService.CanReadBL(GlobaleContext.UserConnected) || saisieDepenseUserRightsService.CanUpdateBL(GlobaleContext.UserConnected) || saisieDepenseUserRightsService.CanCreateBL(GlobaleContext.UserConnected))
                    {
                        listBonType.Add(item);
                    }
                }
            }
            SelectedTypeSource = GetDefaultSelectedTypeBon(listBonType);
            return listBonType;
        }

        /// <summary>
        /// From "Bon de commande" the targets are "Bon de livraison" (needs the create-BL right)
        /// and "Facture d'achat" (needs the create-FA right). From "Bon de livraison" the only
        /// target is "Facture d'achat". For any other source the list is empty and
        /// SelectedTypeTarget keeps its previous value.
        /// </summary>
        public List<string> GetListTypeBonTarget()
        {
            List<string> listBonType = new List<string>();
            foreach (var item in OutilBonLivraison.DicTypeValueDeliveryOrder.Keys.ToList())
            {
                if(SelectedTypeSource == "Bon de commande")
                {
                    if (item == "Bon de livraison" && saisieDepenseUserRightsService.CanCreateBL(GlobaleContext.UserConnected))
                    {
                        listBonType.Add(item);
                    }else if(item == "Facture d'achat" && saisieDepenseUserRightsService.CanCreateFA(GlobaleContext.UserConnected))
                    {
                        listBonType.Add(item);
                    }
                }
                else if(SelectedTypeSource == "Bon de livraison")
                {
                    if (item == "Facture d'achat" && saisieDepenseUserRightsService.CanCreateFA(GlobaleContext.UserConnected))
                    {
                        listBonType.Add(item);
                    }
                }
            }
            if(listBonType.Count > 0)
            {
                // The entries follow the dictionary's key order; for example, with both targets
                // allowed, the one listed first in DicTypeValueDeliveryOrder becomes the selected
                // target.
                SelectedTypeTarget = listBonType[0];
            }
            return listBonType;
        }

        /// <summary>
        /// Retourne le type de bon qui doit être sélectionné par défaut dans la liste des types de bon disponible pour l'utilisateur.
        /// Sélectionne le Bon de commande s'il est présent dans la liste,
        /// sinon prend le premier element de la liste de type de Bon de l'utilisateur
        /// </summary>
        /// <param name="typeBon">Liste de type de bon disponibles pour l'utilisateur</param>
        private string GetDefaultSelectedTypeBon(List<string> typeBon)
        {
            if(typeBon.Count > 0)
            {
                // Find returns null when no entry matches, which the IsNullOrEmpty check below
                // catches; for example, ["Bon de livraison"] gives "Bon de livraison".
                string selectedType = typeBon.Find(x => x == "Bon de commande");
                if (string.IsNullOrEmpty(selectedType))
                {
                    return typeBon[0];
                }
                return selectedType;
            }
            // With no allowed types the result is string.Empty rather than null, which becomes
            // SelectedTypeSource.
            return string.Empty;
        }
    }
}
