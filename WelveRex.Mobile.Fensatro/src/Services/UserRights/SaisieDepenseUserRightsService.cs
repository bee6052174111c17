/*
 * Derives every expense-entry permission from three numeric rights on the user: creation,
 * modification and suppression. The private Create, Update and Delete checks feed Read, and the
 * public methods for each document kind delegate to them, so all kinds share one rule set. The
 * filter getters look at GlobaleContext.UserConnected instead of a user passed in, and give false
 * when no one is connected.
 */
using System.Collections.ObjectModel;
using System.Linq;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services.UserRights
{
    /// <summary>
    /// The expense-entry rights of the user apply to every kind of document: creation 1 creates,
    /// modification 1 or 2 updates (only 1 may set a document to validated), suppression 1
    /// deletes, and any of them reads. The filters follow the connected user's read rights.
    /// </summary>
    public class SaisieDepenseUserRightsService : ISaisieDepenseUserRightsService
    {
        /// <summary>
        /// Only the value 1 grants creation; any other number, 2 included, refuses it.
        /// </summary>
        private static bool Create(IUtilisateurDto u) => u.CreationCSaisieDepense is 1;
        /// <summary>
        /// Both 1 and 2 grant updating, while GetEtatCanBeValidated narrows validation to 1 alone.
        /// E.g. a user with modification 2 may edit a document but not validate it.
        /// </summary>
        private static bool Update(IUtilisateurDto u) => u.ModificationCSaisieDepense is 1 || u.ModificationCSaisieDepense is 2;
        private static bool Delete(IUtilisateurDto u) => u.SuppressionCSaisieDepense is 1;
        /// <summary>
        /// Any one of the three rights is enough to read; a user with creation 0, modification 0
        /// and suppression 0 reads nothing.
        /// </summary>
        private static bool Read(IUtilisateurDto u) => Create(u) || Update(u) || Delete(u);
        /// <summary>
        /// The null check comes first, so a missing connected user gives false instead of reaching
        /// Read with null.
        /// </summary>
        private static bool ReadConnected() => GlobaleContext.UserConnected != null && Read(GlobaleContext.UserConnected);

        public bool CanCreate(IUtilisateurDto utilisateur) => Create(utilisateur);
        /// <summary>
        /// A type of -1 is refused before the user's right is looked at; any other type falls back
        /// to the plain creation right.
        /// </summary>
        public bool CanCreateBonLivraison(int typeBon, IUtilisateurDto utilisateur) => typeBon != -1 && Create(utilisateur);
        public bool CanCreateBC(IUtilisateurDto utilisateur) => Create(utilisateur);
        public bool CanCreateBL(IUtilisateurDto utilisateur) => Create(utilisateur);
        public bool CanCreateFA(IUtilisateurDto utilisateur) => Create(utilisateur);
        public bool CanCreateSS(IUtilisateurDto utilisateur) => Create(utilisateur);
        public bool CanCreateRS(IUtilisateurDto utilisateur) => Create(utilisateur);
        public bool CanCreateDA(IUtilisateurDto utilisateur) => Create(utilisateur);
        public bool CanCreateDP(IUtilisateurDto utilisateur) => Create(utilisateur);
        public bool CanCreateRessource(IUtilisateurDto utilisateur) => Create(utilisateur);

        public bool CanReadBC(IUtilisateurDto utilisateur) => Read(utilisateur);
        public bool CanReadBL(IUtilisateurDto utilisateur) => Read(utilisateur);
        public bool CanReadFA(IUtilisateurDto utilisateur) => Read(utilisateur);
        public bool CanReadSS(IUtilisateurDto utilisateur) => Read(utilisateur);
        public bool CanReadRS(IUtilisateurDto utilisateur) => Read(utilisateur);
        public bool CanReadDA(IUtilisateurDto utilisateur) => Read(utilisateur);
        public bool CanReadDP(IUtilisateurDto utilisateur) => Read(utilisateur);

        public bool CanUpdateBC(IUtilisateurDto utilisateur) => Update(utilisateur);
        public bool CanUpdateBL(IUtilisateurDto utilisateur) => Update(utilisateur);
        public bool CanUpdateFA(IUtilisateurDto utilisateur) => Update(utilisateur);
        public bool CanUpdateSS(IUtilisateurDto utilisateur) => Update(utilisateur);
        public bool CanUpdateRS(IUtilisateurDto utilisateur) => Update(utilisateur);
        public bool CanUpdateDA(IUtilisateurDto utilisateur) => Update(utilisateur);
        public bool CanUpdateDP(IUtilisateurDto utilisateur) => Update(utilisateur);

        public bool CanDeleteBC(IUtilisateurDto utilisateur) => Delete(utilisateur);
        public bool CanDeleteBL(IUtilisateurDto utilisateur) => Delete(utilisateur);
        public bool CanDeleteFA(IUtilisateurDto utilisateur) => Delete(utilisateur);
        public bool CanDeleteSS(IUtilisateurDto utilisateur) => Delete(utilisateur);
        public bool CanDeleteRS(IUtilisateurDto utilisateur) => Delete(utilisateur);
        public bool CanDeleteDA(IUtilisateurDto utilisateur) => Delete(utilisateur);
        public bool CanDeleteDP(IUtilisateurDto utilisateur) => Delete(utilisateur);

        /// <summary>
        /// The documents the user may read, newest first.
        /// </summary>
        public ObservableCollection<BonLivraisonEnteteDto> TriBonLivraisonEntete(ObservableCollection<BonLivraisonEnteteDto> listeBonLivraison, IUtilisateurDto utilisateur)
        {
            // The filter reads the user's right and not the document, so for a given user the
            // result is the whole list or an empty one, sorted by DateBon with the latest first,
            // in a new collection that leaves the input as it was.
            return new ObservableCollection<BonLivraisonEnteteDto>(listeBonLivraison.Where(bl => Read(utilisateur)).OrderByDescending(bl => bl.DateBon));
        }

        public ObservableCollection<BonLivraisonDto> TriBonLivraison(ObservableCollection<BonLivraisonDto> listeBonLivraison, IUtilisateurDto utilisateur)
        {
            return new ObservableCollection<BonLivraisonDto>(listeBonLivraison.Where(bl => Read(utilisateur)).OrderByDescending(bl => bl.DateBon));
        }

        /// <summary>
        /// Writes the result onto the document; the document itself plays no part in the check.
        /// </summary>
        public void SetCanBeRead(IBonLivraisonDto bl, IUtilisateurDto utilisateur) => bl.CanBeRead = Read(utilisateur);

        public void SetCanBeUpdated(IBonLivraisonDto bl, IUtilisateurDto utilisateur) => bl.CanBeUpdated = Update(utilisateur);

        /// <summary>
        /// The document is not consulted; only modification right 1 allows validation.
        /// </summary>
        public bool GetEtatCanBeValidated(BonLivraisonDto bl, IUtilisateurDto utilisateur) => utilisateur.ModificationCSaisieDepense is 1;

        public void SetCanBeDeleted(IBonLivraisonDto bl, IUtilisateurDto utilisateur) => bl.CanBeDeleted = Delete(utilisateur);

        /// <summary>
        /// All seven filter getters give the same answer, so a user who may filter one kind of
        /// document may filter them all.
        /// </summary>
        public bool GetCanFilterBC() => ReadConnected();
        public bool GetCanFilterBL() => ReadConnected();
        public bool GetCanFilterDA() => ReadConnected();
        public bool GetCanFilterDP() => ReadConnected();
        public bool GetCanFilterFA() => ReadConnected();
        public bool GetCanFilterRS() => ReadConnected();
        public bool GetCanFilterSS() => ReadConnected();
    }
}
