/*
 * Builds the server endpoint URLs that the data services pass to the shared FensatroDataService
 * calls, such as GetListActivity used by ActivityService.GetActivityListAsync. Each property is
 * expression-bodied, so it re-reads Settings.IpAddr and Settings.Port on every access and a
 * settings change reaches the next request without a restart. Routes hang off two roots: the
 * general web service root for token, user and dossier calls, and a TIAMPMOBILE sub-root for
 * worksite, timesheet, delivery order, resource and document calls.
 */
using System;

namespace WelveRex.Mobile.Fensatro.Services
{
    public static class Constants
    {
        /// <summary>
        /// The host text comes from Settings.IpAddr unchanged, with no scheme or slash added here;
        /// with IpAddr H and Port P this yields "H:P".
        /// </summary>
        public static string BaseAddress => Settings.IpAddr + ":" + Settings.Port;
        /// <summary>
        /// Root for the general routes; with the example above GetToken reads
        /// "H:P/api/FensatroWebService/Token".
        /// </summary>
        public static string BaseAddressAPI => BaseAddress + "/api/FensatroWebService";
        /// <summary>
        /// Extends the general root with the TIAMPMOBILE segment, so GetListActivity becomes
        /// "H:P/api/FensatroWebService/TIAMPMOBILE/Activite/GetList".
        /// </summary>
        public static string BaseAddressAppAPI => BaseAddress + "/api/FensatroWebService/TIAMPMOBILE";
        /// <summary>
        /// Token, regenerate and logout routes sit on the general root, not the app root.
        /// </summary>
        public static string GetToken => BaseAddressAPI + "/Token";
        public static string RegenerateToken => BaseAddressAPI + "/Token/Regenerate";
        public static string Logout => BaseAddressAPI + "/Token/Logout";

        /// <summary>
        /// Within this first group, the version check is the only route built on the app root.
        /// </summary>
        public static string GetVersion => BaseAddressAppAPI + "/version";

        public static string GetUserByCode => BaseAddressAPI + "/Utilisateur/GetByCode";

        public static string GetUsersKeys => BaseAddressAPI + "/Utilisateur/GetKeys";

        public static string GetDossierKeys => BaseAddressAPI + "/Dossier/GetKeys";
        public static string GetDossierByCode => BaseAddressAPI + "/Dossier/GetByCode";

        /// <summary>
        /// From here to the end, every route is built on the app root.
        /// </summary>
        public static string GetWorksiteByCode => BaseAddressAppAPI + "/Chantier/GetByCode";
        public static string GetKeysChantier => BaseAddressAppAPI + "/Chantier/GetKeys";
        public static string GetKeysSalarie => BaseAddressAppAPI + "/Salarie/GetKeys";
        public static string GetKeysSalarieByNature => BaseAddressAppAPI + "/Salarie/GetKeysByNature";
        public static string GetSalaries => BaseAddressAppAPI + "/Salarie/GetList";
        public static string GetKeysMaterielByNature => BaseAddressAppAPI + "/Materiel/GetKeysByNature";
        public static string GetMateriels => BaseAddressAppAPI + "/Materiel/GetList";

        public static string GetKeysFamily => BaseAddressAppAPI + "/Famille/GetKeys";

        // Saisie de pointage salarié
        public static string GetListInputLaborLine => BaseAddressAppAPI + "/PointageSalarie/GetList";
        /// <summary>
        /// Employee timesheet routes mirror the equipment routes below one to one: list, add,
        /// delete, update and copy.
        /// </summary>
        public static string AddNewInputLaborLine => BaseAddressAppAPI + "/PointageSalarie/AddPointage";
        public static string RemoveInputLaborLine => BaseAddressAppAPI + "/PointageSalarie/DeletePointage";
        public static string UpdateInputLaborLine => BaseAddressAppAPI + "/PointageSalarie/UpdatePointage";
        public static string CopyInputLaborLine => BaseAddressAppAPI + "/PointageSalarie/CopyPointage";

        // Saisie de pointage matériel
        public static string GetListInputEquipmentLine => BaseAddressAppAPI + "/PointageMateriel/GetList";
        /// <summary>
        /// InputEquipmentDataService posts to Add, sends Delete through DeleteDataAsync and uses
        /// PutDataAsync for both Update and Copy; the list route is read with GetNewDataAsync, with
        /// the date formatted as MM/dd/yyyy in the invariant culture.
        /// </summary>
        public static string AddNewInputEquipmentLine => BaseAddressAppAPI + "/PointageMateriel/AddPointage";
        public static string RemoveInputEquipmentLine => BaseAddressAppAPI + "/PointageMateriel/DeletePointage";
        public static string UpdateInputEquipmentLine => BaseAddressAppAPI + "/PointageMateriel/UpdatePointage";
        public static string CopyInputEquipmentLine => BaseAddressAppAPI + "/PointageMateriel/CopyPointage";

        // Rubriques
        public static string GetListRubric => BaseAddressAppAPI + "/Rubrique/GetList";

        // Activités
        public static string GetListActivity => BaseAddressAppAPI + "/Activite/GetList";

        // Bons de livraison
        public static string GetListDeliveryOrder => BaseAddressAppAPI + "/BonLivraison/GetList";
        /// <summary>
        /// DeliveryOrderDataService always reads GetByCode and the mail info route from the server,
        /// while the list and header list follow the caller's LoadType.
        /// </summary>
        public static string GetListDeliveryOrderEntete => BaseAddressAppAPI + "/BonLivraison/GetListEntete";
        public static string GetDeliveryOrderByCode => BaseAddressAppAPI + "/BonLivraison/GetByCode";
        public static string CreateDeliveryOrder => BaseAddressAppAPI + "/BonLivraison/CreateBonLivraison";
        public static string UpdateDeliveryOrder => BaseAddressAppAPI + "/BonLivraison/UpdateBonLivraison";
        public static string RemoveDeliveryOrder => BaseAddressAppAPI + "/BonLivraison/DeleteBonLivraison";
        /// <summary>
        /// The edition comes back as raw bytes through DownloadDataAsync rather than a typed read.
        /// </summary>
        public static string GetEditionDeliveryOrder => BaseAddressAppAPI + "/BonLivraison/DownloadEditionBonLivraison";
        public static string GetInfosMailEditionBonLivraison => BaseAddressAppAPI + "/BonLivraison/GetInfosMailEditionBonLivraison";

        // Ressources
        public static string GetKeysFournisseur => BaseAddressAppAPI + "/Fournisseur/GetKeys";
        /// <summary>
        /// Key and single-item resource routes come in parallel sets per source: BBase, BU and
        /// Depot.
        /// </summary>
        public static string GetKeysFournisseurForRapprochement => BaseAddressAppAPI + "/Fournisseur/GetKeysForRapprochement";
        public static string GetKeysRessourcesBBase => BaseAddressAppAPI + "/Ressource/GetKeysBBase";
        public static string GetListRessourcesByChantier => BaseAddressAppAPI + "/Ressource/GetListByChantier";
        public static string GetKeysRessourcesBU => BaseAddressAppAPI + "/Ressource/GetKeysBU";
        public static string GetKeysRessourcesByDepot => BaseAddressAppAPI + "/Ressource/GetKeysByDepot";
        public static string GetListRessourcesByEmplacementBudget => BaseAddressAppAPI + "/Ressource/GetListByEmplacementBudget";
        public static string GetRessourceFromBBase => BaseAddressAppAPI + "/Ressource/GetFromBBase";
        public static string GetRessourceFromBU => BaseAddressAppAPI + "/Ressource/GetFromBU";
        public static string GetRessourceFromDepot => BaseAddressAppAPI + "/Ressource/GetFromDepot";
        public static string CreateRessource => BaseAddressAppAPI + "/Ressource/CreateRessource";

        // Documents
        public static string GetListDocumentChantier => BaseAddressAppAPI + "/Document/GetListByChantier";
        /// <summary>
        /// DocumentGedDataService sends DeleteDocument through DeleteDataAsync, sends
        /// RenameDocument through PutDataAsync with the parameter object as body, and always loads
        /// GetRenduFromGuid from the server.
        /// </summary>
        public static string DeleteDocument => BaseAddressAppAPI + "/Document/DeleteDocument";
        public static string AddDocument => BaseAddressAppAPI + "/Document/AddDocument";
        public static string GetDocumentRendu => BaseAddressAppAPI + "/Document/GetRenduFromGuid";
        public static string RenameDocument => BaseAddressAppAPI + "/Document/RenameDocument";

        // Unités
        public static string GetUnite => BaseAddressAppAPI + "/Unite/GetByCode";
        public static string GetKeysUnite => BaseAddressAppAPI + "/Unite/GetKeys";

        // Depots
        public static string GetListDepot => BaseAddressAppAPI + "/Depot/GetListKey";

        // Taches
        public static string GetListeTacheFromEmplacementBudget => BaseAddressAppAPI + "/Tache/GetListeTacheFromEmplacementBudget";

        // Rapports journaliers de chantier
        public static string GetRapportJournalierChantier => BaseAddressAppAPI + "/RapportJournalierChantier/Get";
        /// <summary>
        /// The daily site report routes share one controller segment and differ only in the final
        /// action name.
        /// </summary>
        public static string UpdateRapportJournalierChantier => BaseAddressAppAPI + "/RapportJournalierChantier/Update";
        public static string CreateRapportJournalierChantier => BaseAddressAppAPI + "/RapportJournalierChantier/Create";

        /// <summary>
        /// Unlike the routes, this is a static field, so it is parsed once when the class is first
        /// used and does not depend on Settings.
        /// </summary>
        public static Guid WelverexAPIKey = Guid.Parse("00000000-0000-0000-0000-000000000000");
    }
}
