/*
 * Loads the current worksite's expense document headers through the delivery-order data service
 * and keeps them in two collections. The rights service sorts the headers and marks which may be
 * deleted, and the result is kept whole in deliveryOrders. ListeDeliveryOrder holds only what the
 * type filter, the waiting filter and the delivery-date sort leave. ApplyFilters always reads
 * deliveryOrders, so changing a filter needs no server call, but the list stays empty until
 * LoadDeliveryOrders has run once. Deleting, creating or modifying a document ends with a reload
 * from the server, which reapplies the current filters. A failed answer goes to LastException
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Contracts;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces;
using WelveRex.Mobile.Fensatro.Tools;
using WelveRex.Mobile.Fensatro.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    /// <summary>
    /// The expense documents of the worksite that the user may read, newest first, narrowed by a
    /// document type and the advanced filters; from a card they are opened, mailed or deleted.
    /// </summary>
    public class SaisieDepenseViewModel : BaseViewModel
    {
        private readonly IDeliveryOrderDataService deliveryOrderDataService;
        private readonly ISaisieDepenseUserRightsService saisieDepenseUserRightsService;
        private readonly IPopupNavigation popupNavigation;

        /// <summary>
        /// Every document loaded, before the filters.
        /// </summary>
        private ObservableCollection<BonLivraisonEnteteDto> deliveryOrders = new ObservableCollection<BonLivraisonEnteteDto>();
        /// <summary>
        /// What the list view shows: deliveryOrders after ApplyFilters. It is replaced as a whole,
        /// never edited item by item.
        /// </summary>
        private ObservableCollection<BonLivraisonEnteteDto> listeDeliveryOrder = new ObservableCollection<BonLivraisonEnteteDto>();

        public SaisieDepenseViewModel(IDeliveryOrderDataService deliveryOrderDataService, ISaisieDepenseUserRightsService saisieDepenseUserRightsService, IPopupNavigation popupNavigation)
        {
            this.deliveryOrderDataService = deliveryOrderDataService;
            this.saisieDepenseUserRightsService = saisieDepenseUserRightsService;
            this.popupNavigation = popupNavigation;
        }

        public ObservableCollection<BonLivraisonEnteteDto> ListeDeliveryOrder
        {
            get => listeDeliveryOrder;
            set => SetProperty(ref listeDeliveryOrder, value);
        }

        /// <summary>
        /// Each of these properties asks the rights service again on every read; nothing is cached
        /// here.
        /// </summary>
        public bool CanFilterBC => saisieDepenseUserRightsService.GetCanFilterBC();
        public bool CanFilterBL => saisieDepenseUserRightsService.GetCanFilterBL();
        public bool CanFilterFA => saisieDepenseUserRightsService.GetCanFilterFA();
        public bool CanFilterSS => saisieDepenseUserRightsService.GetCanFilterSS();
        public bool CanFilterRS => saisieDepenseUserRightsService.GetCanFilterRS();
        public bool CanFilterDA => saisieDepenseUserRightsService.GetCanFilterDA();
        public bool CanFilterDP => saisieDepenseUserRightsService.GetCanFilterDP();

        /// <summary>
        /// Waiting for receipt and the delivery date concern the purchase orders.
        /// </summary>
        public bool CanFilterIsTotalementRapproche => saisieDepenseUserRightsService.GetCanFilterBC();
        /// <summary>
        /// Both advanced filters read the BC right, so they appear together exactly when the user
        /// may filter purchase orders.
        /// </summary>
        public bool CanFilterDateLivraison => saisieDepenseUserRightsService.GetCanFilterBC();
        public bool IsAdvancedFiltersVisible => CanFilterIsTotalementRapproche || CanFilterDateLivraison;

        /// <summary>
        /// Read against GlobaleContext.UserConnected at the moment of the read, so it follows
        /// whoever is connected then.
        /// </summary>
        public bool CanCreate => saisieDepenseUserRightsService.CanCreate(GlobaleContext.UserConnected);

        /// <summary>
        /// Short name of the only type shown ("BC", "BL"...); null shows every type.
        /// </summary>
        public string TypeFilter { get; set; }

        /// <summary>
        /// Only the documents not fully matched yet.
        /// </summary>
        public bool FiltreEnAttenteReception { get; set; }

        /// <summary>
        /// Soonest delivery first instead of newest first.
        /// </summary>
        public bool TriDateLivraison { get; set; }

        /// <summary>
        /// Each read of a command property builds a new Command, so a binding keeps the instance it
        /// read. This command always forces a server load.
        /// </summary>
        public ICommand RefreshListCommand => new Command(async () => await LoadDeliveryOrders(LoadType.LoadFromServer));

        public ICommand CreateCommand => new Command(async () => await OpenCreation());

        /// <summary>
        /// Receives the tapped card's document and reloads the list only if the modification popup
        /// reports true.
        /// </summary>
        public ICommand PressedCommand => new Command<BonLivraisonEnteteDto>(async bonLivraison => await OpenModification(bonLivraison));

        [LoadingIndicator("Chargement des bons...")]
        public async Task LoadDeliveryOrders(LoadType loadType)
        {
            // Parameters(null) sends no document code, so the request targets the list of the
            // current dossier and worksite. loadType is passed on as given; every call in this
            // class passes LoadFromServer.
            QueryAnswer<ObservableCollection<BonLivraisonEnteteDto>> answer = await deliveryOrderDataService.GetDeliveryOrderListEnteteAsync(Parameters(null), loadType);
            // On failure deliveryOrders and the shown list keep their previous contents.
            if (answer.Status != ResponseStatus.Ok)
            {
                LastException = answer.Exception;
                return;
            }

            // The rights service receives the raw answer and the connected user, and its result
            // becomes the full set that the filters read.
            deliveryOrders = saisieDepenseUserRightsService.TriBonLivraisonEntete(answer.Value, GlobaleContext.UserConnected);
            // Deletability is set on every document before filtering, so documents hidden now are
            // already settled when a filter later shows them.
            foreach (BonLivraisonEnteteDto bonLivraison in deliveryOrders)
            {
                saisieDepenseUserRightsService.SetCanBeDeleted(bonLivraison, GlobaleContext.UserConnected);
            }
            // Reapplying the filters keeps the user's current type, waiting and sort choices
            // across reloads.
            ApplyFilters();
        }

        /// <summary>
        /// The filters combine: with TypeFilter "BC" and FiltreEnAttenteReception true, only
        /// purchase orders not yet fully matched remain. The LINQ chain is deferred and runs once,
        /// inside the ObservableCollection constructor.
        /// </summary>
        public void ApplyFilters()
        {
            IEnumerable<BonLivraisonEnteteDto> bons = deliveryOrders;
            // An empty TypeFilter counts as null and keeps every type. The numeric TypeDeBon goes
            // to its full name, then to its short name, which must equal TypeFilter exactly, case
            // included.
            if (!string.IsNullOrEmpty(TypeFilter))
                bons = bons.Where(bl => OutilBonLivraison.GetChaineCourteFromChaineLongue(OutilBonLivraison.TypeNumeriqueVersTypeChaineComplet(bl.TypeDeBon)) == TypeFilter);
            if (FiltreEnAttenteReception)
                bons = bons.Where(bl => !bl.IsTotalementRapproche);
            // OrderBy is stable, so documents with the same delivery date keep the order the
            // rights service gave them. Without this option, that order is kept as a whole.
            if (TriDateLivraison)
                bons = bons.OrderBy(bl => bl.DateLivraison);

            // A new collection, so that the list shows its empty text when nothing is left.
            ListeDeliveryOrder = new ObservableCollection<BonLivraisonEnteteDto>(bons);
        }

        [LoadingIndicator("Suppression du bon...")]
        public async Task Delete(BonLivraisonEnteteDto bonLivraison)
        {
            // The document is addressed by its code within the current dossier and worksite.
            QueryAnswer answer = await deliveryOrderDataService.DeleteBonLivraisonAsync(Parameters(bonLivraison.Code));
            // A failed delete leaves the list untouched and skips the reload.
            if (answer.Status != ResponseStatus.Ok)
            {
                LastException = answer.Exception;
                return;
            }

            // Read again from the server, so that the cached list forgets the document too.
            await LoadDeliveryOrders(LoadType.LoadFromServer);
        }

        /// <summary>
        /// Writes the document's PDF edition to a file and opens a mail to its supplier or depot
        /// with that file attached.
        /// </summary>
        [LoadingIndicator("Préparation du mail...")]
        public async Task SendMail(BonLivraisonEnteteDto bonLivraison)
        {
            try
            {
                QueryAnswer<InfosMailEditionDto> infos = await deliveryOrderDataService.GetInfosMailEditionBonLivraison(Parameters(bonLivraison.Code));
                // The PDF is downloaded only after the mail details arrive; otherwise edition
                // stays null.
                QueryAnswer<byte[]> edition = infos.Status == ResponseStatus.Ok ? await deliveryOrderDataService.DownloadEditionBonLivraisonAsync(Parameters(bonLivraison.Code)) : null;
                // The test is true both when edition is null (the details failed) and when the
                // download itself failed.
                if (edition?.Status != ResponseStatus.Ok)
                {
                    // The download's exception is reported if there is one; otherwise the details'
                    // exception is reported.
                    LastException = edition?.Exception ?? infos.Exception;
                    return;
                }

                // The file name comes from the server. A later mail with the same name overwrites
                // this file in the temp folder.
                string filePath = Path.Combine(Path.GetTempPath(), infos.Value.FileName);
                File.WriteAllBytes(filePath, edition.Value);

                EmailMessage message = new EmailMessage
                {
                    Subject = infos.Value.MailObject,
                    Body = infos.Value.MailBody,
                    Attachments = new List<EmailAttachment> { new EmailAttachment(filePath) }
                };
                // Without an address the mail opens with no recipient, for the user to fill in.
                if (!string.IsNullOrEmpty(infos.Value.AddressTo))
                    message.To.Add(infos.Value.AddressTo);

                await Email.ComposeAsync(message);
            }
            catch (Exception exception)
            {
                // No mail application on the device, or the file could not be written.
                LastException = exception;
            }
        }

        private async Task OpenCreation()
        {
            // The popup is given null.
            var popup = new CreateDeliveryOrder(null);
            await popupNavigation.PushAsync(popup);
            // PageClosedTask yields an object. Only a boolean true triggers the reload; null from
            // a popup closed without a result, or any other value, leaves the list as it is.
            if (await popup.PageClosedTask is bool created && created)
                await LoadDeliveryOrders(LoadType.LoadFromServer);
        }

        private async Task OpenModification(BonLivraisonEnteteDto bonLivraison)
        {
            var popup = new ModifyDeliveryOrder(bonLivraison.Code);
            await popupNavigation.PushAsync(popup);
            // Same rule as for creation: the list is reloaded only when the popup ends with true.
            if (await popup.PageClosedTask is bool updated && updated)
                await LoadDeliveryOrders(LoadType.LoadFromServer);
        }

        /// <summary>
        /// Reads GlobaleContext.Dossier and WorkSite at each call, so both must be set before any
        /// request. Null codeBon is used for the whole list.
        /// </summary>
        private static BonLivraisonParameters Parameters(string codeBon)
        {
            return new BonLivraisonParameters
            {
                Dossier = GlobaleContext.Dossier.Code,
                CodeChantier = GlobaleContext.WorkSite.Code,
                CodeBon = codeBon
            };
        }
    }
}
