/*
 * Drives the login screen. It holds the chosen user key, password and dossier key, and keeps both
 * keys in CacheHelper between sessions. Login first checks that the server is reachable. It then
 * authenticates through the REST client, and on success loads the user and dossier into
 * GlobaleContext, caches the keys for 31 days and starts a timer that mirrors token expiry into
 * TokenExpired. GetWebServiceVersion compares server and app versions and turns CanConnect off
 * when either is too old. The user and dossier pickers are popups; picking a new user clears the
 * password and dossier. Failures are recorded in LastException instead of being thrown.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Exceptions.RestException;
using WelveRex.Mobile.Fensatro.Helpers;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services;
using WelveRex.Mobile.Fensatro.Services.Communication;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Views;
using WelveRex.Mobile.Fensatro.Views.PopupEntry;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    /// <summary>
    /// Preserve with AllMembers keeps every member from being removed by the Xamarin linker,
    /// including members used only through data binding.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LoginViewModel : BaseViewModel
    {
        private readonly IPingService pingService;

        private readonly IRestClientService restClientService;

        private readonly IUserDataService userDataService;
        private readonly IDossierDataService dossierDataService;

        /// <summary>
        /// Filled only by SetCurrentUtilisateurAsync after a user is chosen. Login stores its user
        /// in GlobaleContext.UserConnected instead.
        /// </summary>
        private UtilisateurDto _currentUtilisateur;

        public UtilisateurDto CurrentUtilisateur
        {
            get =>  _currentUtilisateur;
            set
            {
                if (Equals(_currentUtilisateur, value))
                    return;
               _currentUtilisateur = value;
                OnPropertyChanged(nameof(CurrentUtilisateur));
            }
        }

        private KeyDto _keyUtilisateur;

        public KeyDto KeyUtilisateur
        {
            get =>  _keyUtilisateur;
            set
            {
                if (Equals(_keyUtilisateur, value))
                    return;
               _keyUtilisateur = value;
                OnPropertyChanged(nameof(KeyUtilisateur));
            }
        }

        private string _password;

        public string Password
        {
            get =>  _password;
            set
            {
                if (string.Equals(_password, value))
                    return;
               _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        private KeyDto _keyDossier;

        public KeyDto KeyDossier
        {
            get => _keyDossier;
            set
            {
                if (Equals(_keyDossier, value))
                    return;
                _keyDossier = value;
                OnPropertyChanged(nameof(KeyDossier));
            }
        }

        private bool _isInvalidUserName;

        public bool IsInvalidUserName

        {
            get => _isInvalidUserName;
            set
            {
                if (_isInvalidUserName == value) return;
                _isInvalidUserName = value;
                OnPropertyChanged(nameof(IsInvalidUserName));
            }
        }

        public string VersionNumber
        {
            // Computed from the assembly version on each read, prefixed with "App : ", and never
            // raises change notifications because the value does not change while the app runs.
            get => "App : " + typeof(LoginViewModel).Assembly.GetName().Version.ToString();
        }

        private string _webServiceVersionNumber;

        /// <summary>
        /// Gets or Sets Version
        /// </summary>
        public string WebServiceVersionNumber
        {
            get => _webServiceVersionNumber;
            set
            {
                if (string.Equals(_webServiceVersionNumber, value))
                    return;

                _webServiceVersionNumber = value;
                OnPropertyChanged(nameof(WebServiceVersionNumber));
            }
        }


        /// <summary>
        /// Starts true, so connecting is allowed until GetWebServiceVersion finds a version that is
        /// too old. An unreachable server or a failed version query leaves it unchanged.
        /// </summary>
        private bool _canConnect = true;

        public bool CanConnect
        {
            get => _canConnect;
            set
            {
                if (_canConnect == value)
                    return;

                _canConnect = value;
                OnPropertyChanged(nameof(CanConnect));
            }
        }

        public LoginViewModel(IPingService pingService, IRestClientService restClientService, IUserDataService userDataService, IDossierDataService dossierDataService)
        {

            this.pingService = pingService;
            this.restClientService = restClientService;
            this.userDataService = userDataService;
            this.dossierDataService = dossierDataService;
        }

        /// <summary>
        /// Restores only the two keys. The password is never cached, and CurrentUtilisateur is not
        /// reloaded here.
        /// </summary>
        public void LoadSavedInformations()
        {
            KeyUtilisateur = CacheHelper.LoadFromCache<KeyDto>("UserConnected");
            KeyDossier = CacheHelper.LoadFromCache<KeyDto>("SelectedDossier");
        }

        /// <summary>
        /// A new user invalidates the earlier dossier and password, so both are reset. The dossier
        /// is reset to an empty KeyDto rather than null. These saves pass no lifetime, unlike the
        /// 31-day saves made after a successful Login.
        /// </summary>
        public async Task UpdateUtilisateur(KeyDto keyUtilisateur)
        {
            KeyUtilisateur = keyUtilisateur;
            Password = string.Empty;
            KeyDossier = new KeyDto();

            CacheHelper.SaveInCache("UserConnected", KeyUtilisateur);
            CacheHelper.SaveInCache("SelectedDossier", KeyDossier);
            await SetCurrentUtilisateurAsync(keyUtilisateur.Code);
        }

        [LoadingIndicator("Vérification de la connexion avec le serveur...")]
        public async Task<ConnectionStatus> Login()
        {
            // When the server cannot be reached, no login request is sent; the caller gets
            // CantReachServer and LastException holds the reason.
            if (!await PingServer())
            {
                LastException = new ServerUnreachableException();
                return ConnectionStatus.CantReachServer;
            }

            MessageBusy = "Connexion...";
            // Null-conditional access lets a missing user or dossier key send a null code, leaving
            // rejection to the server.
            ILoginAnswer answerValid = await restClientService.LoginAsync(KeyUtilisateur?.Code, Password, KeyDossier?.Code);

            if (answerValid.Status == ConnectionStatus.Ok)
            {
                // Failures inside SetGlobalContext only set LastException and do not change the Ok
                // status this method returns.
                await SetGlobalContext();

                CacheHelper.SaveInCache("UserConnected", KeyUtilisateur, TimeSpan.FromDays(31));
                CacheHelper.SaveInCache("SelectedDossier", KeyDossier, TimeSpan.FromDays(31));

                // Each time TimerService fires, the stored token is checked again: TokenExpired
                // becomes true when it has expired and false otherwise.
                TimerService.Instance.StartTimer(async () => 
                {

                    if (TokenStorage.IsTokenExpired(await TokenStorage.GetTokenAsync()))
                    {
                        TokenExpired = true;
                        return;
                    }
                    TokenExpired = false;
                });
            }
            return answerValid.Status;
        }

        /// <summary>
        /// Does nothing when no token is stored. Otherwise the server logout is awaited first, and
        /// the token is emptied last, so it is still stored while that call runs.
        /// </summary>
        public async Task Logout()
        {
            if (!String.IsNullOrEmpty(await TokenStorage.GetTokenAsync()))
            {
                await restClientService.Logout();
                TimerService.Instance.StopTimer();
                TokenExpired = false;
                await TokenStorage.EmptyTokenAsync();
            }

        }

        /// <summary>
        /// Being async void, it returns to its caller at the first await. WebServiceVersionNumber
        /// and CanConnect update later, and nothing is changed if the ping or the query fails.
        /// </summary>
        public async void GetWebServiceVersion()
        {
            if (await PingServer())
            {
                QueryAnswer<VersionDto> answer = await restClientService.GetVersions<VersionDto>();

                if (answer.Status == ResponseStatus.Ok)
                {
                    // Displays the server version with an "API : " prefix, matching the "App : "
                    // prefix of VersionNumber.
                    WebServiceVersionNumber = "API : " + answer.Value.APIVersion;

                    VersionValidator validator = new(answer.Value);

                    // The API minimum is checked before the APK minimum, so only the API message
                    // shows when both are too old; with both recent enough CanConnect is true again.
                    if (!validator.ValidateAPI())
                    {
                        CanConnect = false;
                        LastException = new WrongVersionException("Attention la version de votre API est trop ancienne, version minimum : " + validator.MinAPIVersion);
                    }
                    else if (!validator.ValidateAPK())
                    {
                        CanConnect = false;
                        LastException = new WrongVersionException("Attention la version de votre APK est trop ancienne, version minimum : " + validator.MinAPKVersion);
                    }
                    else CanConnect = true;
                }
            }
        }

        /// <summary>
        /// A false result covers both an unavailable configuration and a failed ping; callers do
        /// not tell them apart.
        /// </summary>
        private async Task<bool> PingServer()
        {
            // The host is pinged only when Settings.IsAvailable is true.
            return Settings.IsAvailable && await pingService.PingHost(Settings.IpAddr, Settings.Port);
        }

        #region popups commands

        /// <summary>
        /// This expression-bodied property builds a new Command on every read; a binding reads it
        /// once and keeps that instance.
        /// </summary>
        public ICommand SelectDossierCommand => new Command(async () =>
        {
            await OpenPopupDossier();
        });

        public ICommand SelectUtilisateurCommand => new Command(async () =>
        {
            await OpenPopupUtilisateur();
        });

        private async Task OpenPopupDossier()
        {
            AwaitableRgPopup popup = new PopupEntitySelect();
            // The dossier list is filtered by the selected user, if one is chosen.
            if (popup.BindingContext is PopupSelectEntityViewModel popupContext)
                popupContext.CodeUtilisateur = KeyUtilisateur?.Code;

            // Uses the static Rg popup navigator rather than an injected service.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup, true);

            if (popup != null)
            {
                if (await popup?.PageClosedTask is KeyDto ret)
                {
                    // Choosing the current dossier again, by the == comparison, leaves the
                    // property and cache untouched.
                    if (ret == KeyDossier)
                        return;
                    KeyDossier = ret;

                    // Saved without a lifetime argument, unlike the 31-day save in Login.
                    CacheHelper.SaveInCache("SelectedDossier", KeyDossier);
                }
            }
        }

        private async Task OpenPopupUtilisateur()
        {
            AwaitableRgPopup popup = new PopupUserSelect();

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup, true);

            if (popup != null)
            {
                if (await popup?.PageClosedTask is KeyDto ret)
                {
                    // Re-selecting the current user skips UpdateUtilisateur, so the password and
                    // dossier are kept.
                    if (ret == KeyUtilisateur)
                        return;
                    await UpdateUtilisateur(ret);
                }
            }
        }
        #endregion popups commands

        /// <summary>
        /// On success the fetched user replaces CurrentUtilisateur. On failure the previous value
        /// stays and the service's exception goes to LastException.
        /// </summary>
        private async Task SetCurrentUtilisateurAsync(string code)
        {
            UtilisateurParameters parameters = new UtilisateurParameters()
            {
                Code = code
            };

            QueryAnswer<UtilisateurDto> answer = await userDataService.GetUserAsync(parameters);

            if (answer.Status == ResponseStatus.Ok)
            {
                CurrentUtilisateur = answer.Value;
                return;
            }

            LastException = answer.Exception;
        }

        /// <summary>
        /// Looks up the user first and stops at the first failure, so a failed user lookup skips
        /// the dossier request. The dossier is always fetched from the server, not from local data.
        /// A failed dossier request records its exception but still reaches the work site reset.
        /// </summary>
        private async Task SetGlobalContext()
        {
            UtilisateurParameters parametersUtilisateur = new UtilisateurParameters()
            {
                Code = KeyUtilisateur.Code
            };

            QueryAnswer<UtilisateurDto> answerUtilisateur = await userDataService.GetUserAsync(parametersUtilisateur);

            if (answerUtilisateur.Status != ResponseStatus.Ok)
            {
                LastException = answerUtilisateur.Exception;
                return;
            }

            GlobaleContext.UserConnected = answerUtilisateur.Value;

            DossierParameters parametersDossier = new DossierParameters(KeyDossier.Code);

            QueryAnswer<DossierDto> answerDossier = await dossierDataService.GetDossierAsync(parametersDossier, Enum.LoadType.LoadFromServer);

            if (answerDossier.Status == ResponseStatus.Ok)
            {
                GlobaleContext.Dossier = answerDossier.Value;
            }
            else LastException = answerDossier.Exception;

            // Cleared whenever the user lookup succeeded, so no earlier work site remains in
            // GlobaleContext after login. The early return on a failed user lookup skips this
            // line.
            GlobaleContext.WorkSite = null;
        }
    }
}
