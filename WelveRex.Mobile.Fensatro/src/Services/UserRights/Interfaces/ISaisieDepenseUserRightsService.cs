/*
 * Declares rights checks for seven BonLivraison kinds: BC, BL, FA, SS, RS, DA and DP. Each kind
 * has its own create, read, update, delete and filter method. Every Can method takes the
 * IUtilisateurDto being checked and returns a bool, while the GetCanFilter methods take no user.
 * Beyond these checks, it takes and returns BonLivraison collections, and has void Set methods
 * acting on a single IBonLivraisonDto.
 */
using System.Collections.ObjectModel;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces
{
    public interface ISaisieDepenseUserRightsService
    {
        bool CanCreate(IUtilisateurDto utilisateur);

        /// <summary>
        /// Takes the kind as an int typeBon instead of naming it in the method, unlike the seven
        /// CanCreate methods that follow.
        /// </summary>
        bool CanCreateBonLivraison(int typeBon, IUtilisateurDto utilisateur);

        bool CanCreateBC(IUtilisateurDto utilisateur);

        bool CanCreateBL(IUtilisateurDto utilisateur);

        bool CanCreateFA(IUtilisateurDto utilisateur);

        bool CanCreateSS(IUtilisateurDto utilisateur);

        bool CanCreateRS(IUtilisateurDto utilisateur);

        bool CanCreateDA(IUtilisateurDto utilisateur);

        bool CanCreateDP(IUtilisateurDto utilisateur);

        bool CanCreateRessource(IUtilisateurDto utilisateur);

        bool CanReadBC(IUtilisateurDto utilisateur);

        bool CanReadBL(IUtilisateurDto utilisateur);

        bool CanReadFA(IUtilisateurDto utilisateur);

        bool CanReadSS(IUtilisateurDto utilisateur);

        bool CanReadRS(IUtilisateurDto utilisateur);

        bool CanReadDA(IUtilisateurDto utilisateur);

        bool CanReadDP(IUtilisateurDto utilisateur);

        bool CanUpdateBC(IUtilisateurDto utilisateur);

        bool CanUpdateBL(IUtilisateurDto utilisateur);

        bool CanUpdateFA(IUtilisateurDto utilisateur);

        bool CanUpdateSS(IUtilisateurDto utilisateur);

        bool CanUpdateRS(IUtilisateurDto utilisateur);

        bool CanUpdateDA(IUtilisateurDto utilisateur);

        bool CanUpdateDP(IUtilisateurDto utilisateur);

        bool CanDeleteBC(IUtilisateurDto utilisateur);

        bool CanDeleteBL(IUtilisateurDto utilisateur);

        bool CanDeleteFA(IUtilisateurDto utilisateur);

        bool CanDeleteSS(IUtilisateurDto utilisateur);

        bool CanDeleteRS(IUtilisateurDto utilisateur);

        bool CanDeleteDA(IUtilisateurDto utilisateur);

        bool CanDeleteDP(IUtilisateurDto utilisateur);

        /// <summary>
        /// Both Tri methods return an ObservableCollection of the same element type they receive,
        /// given the same IUtilisateurDto.
        /// </summary>
        ObservableCollection<BonLivraisonEnteteDto> TriBonLivraisonEntete(ObservableCollection<BonLivraisonEnteteDto> listeBonLivraison, IUtilisateurDto utilisateur);

        ObservableCollection<BonLivraisonDto> TriBonLivraison(ObservableCollection<BonLivraisonDto> listeBonLivraison, IUtilisateurDto utilisateur);

        /// <summary>
        /// The three Set methods return void, so the caller gets no result from the call itself.
        /// </summary>
        void SetCanBeRead(IBonLivraisonDto bl, IUtilisateurDto utilisateur);

        void SetCanBeUpdated(IBonLivraisonDto bl, IUtilisateurDto utilisateur);

        /// <summary>
        /// Takes the concrete BonLivraisonDto rather than IBonLivraisonDto, and returns a bool,
        /// unlike the void Set methods around it.
        /// </summary>
        bool GetEtatCanBeValidated(BonLivraisonDto bl, IUtilisateurDto utilisateur);

        void SetCanBeDeleted(IBonLivraisonDto bl, IUtilisateurDto utilisateur);

        /// <summary>
        /// No filter check takes a user, so its answer cannot depend on the IUtilisateurDto passed
        /// to the other methods.
        /// </summary>
        bool GetCanFilterBC();

        bool GetCanFilterBL();

        bool GetCanFilterDA();

        bool GetCanFilterDP();

        bool GetCanFilterFA();

        bool GetCanFilterRS();

        bool GetCanFilterSS();
    }
}
