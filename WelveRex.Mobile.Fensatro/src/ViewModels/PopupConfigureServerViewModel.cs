/*
 * Binds the server address, port and cache lifetime straight to Settings, so each edit is stored
 * at once with no separate save step. It also tests whether the server answers.
 * TestConnectionCommand runs TestConnection, which holds CurrentlyTesting true while
 * ConnectionState moves from Loading to Success or Error.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using WelveRex.Mobile.Fensatro.Interfaces;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    /// <summary>
    /// The web service's address, port and the cache lifetime, kept in the settings as they are
    /// edited, and a test of the connection to them.
    /// </summary>
    public class PopupConfigureServerViewModel : BaseViewModel
    {
        private readonly IPingService pingService;

        public PopupConfigureServerViewModel(IPingService pingService)
        {
            this.pingService = pingService;
            TestConnectionCommand = new Command(async () => await TestConnection());
        }

        /// <summary>
        /// Nothing is kept in this class: the getter reads Settings each time, and the setter
        /// writes there before notifying. Port and CacheLifeTime work the same way.
        /// </summary>
        public string BaseAddr
        {
            get => Settings.IpAddr;
            set
            {
                Settings.IpAddr = value;
                OnPropertyChanged();
            }
        }

        public int Port
        {
            get => Settings.Port;
            set
            {
                Settings.Port = value;
                OnPropertyChanged();
            }
        }

        public int CacheLifeTime
        {
            get => Settings.CacheLifeTime;
            set
            {
                Settings.CacheLifeTime = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stays None until the first test, so the view can show no result before any attempt.
        /// </summary>
        private LayoutState _connectionState = LayoutState.None;
        public LayoutState ConnectionState
        {
            get => _connectionState;
            set => SetProperty(ref _connectionState, value);
        }

        private bool _currentlyTesting;
        public bool CurrentlyTesting
        {
            get => _currentlyTesting;
            set => SetProperty(ref _currentlyTesting, value);
        }

        public ICommand TestConnectionCommand { get; }

        private async Task TestConnection()
        {
            CurrentlyTesting = true;
            ConnectionState = LayoutState.Loading;
            // When Settings.IsAvailable is false, the && skips the ping entirely and the state
            // goes straight to Error.
            bool reached = Settings.IsAvailable && await pingService.PingHost(BaseAddr, Port);
            ConnectionState = reached ? LayoutState.Success : LayoutState.Error;
            CurrentlyTesting = false;
        }
    }
}
