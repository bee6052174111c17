/*
 * Fetches one user by code and the list of user keys through the inherited GetNewDataAsync, both
 * always loaded from the server. The user lookup builds its dictionary by hand with only Code, so
 * no other field of UtilisateurParameters is sent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.API;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using System.Collections.ObjectModel;

namespace WelveRex.Mobile.Fensatro.Services
{
    public class UserDataService : FensatroDataService, IUserDataService
    {
        public UserDataService(IRestClientService restService) : base(restService)
        {
        }

        public async Task<QueryAnswer<UtilisateurDto>> GetUserAsync(UtilisateurParameters param)
        {
            var paramModele = new Dictionary<string, string>
            {
                { "Code" , param.Code }
            };
            return await GetNewDataAsync<UtilisateurDto>(Constants.GetUserByCode, paramModele, LoadType.LoadFromServer);
        }

        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetKeys()
        {
            // GetKeys takes no filter, so it passes an empty parameter dictionary. It still
            // returns a task despite lacking the Async suffix.
            return await GetNewDataAsync<ObservableCollection<KeyDto>>(Constants.GetUsersKeys, new Dictionary<string, string>(), LoadType.LoadFromServer);
        }
    }
}
