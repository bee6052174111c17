/*
 * Reads and writes persisted server connection settings through the cross-platform settings
 * plugin, and falls back to the coded defaults when a key has never been stored.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro
{
    public static class Settings
    {
        static ISettings CurrentAppSettings => CrossSettings.Current;

        /// <summary>
        /// Android gets a different default host from other platforms. The check runs once, when
        /// the class is first used.
        /// </summary>
        static string DefaultAddress = Device.RuntimePlatform == "Android" ? "https://10.0.2.2" : "https://localhost";

        #region Setting Constants

        private const string IP_ADDR = "IpAddr";
        private const string PORT = "Port";
        private const string CACHELIFETIME = "CacheLifeTime";

        #endregion

        public static string IpAddr
        {
            get => CurrentAppSettings.GetValueOrDefault(IP_ADDR, DefaultAddress);
            set => CurrentAppSettings.AddOrUpdateValue(IP_ADDR, value);
        }

        public static int Port
        {
            get => CurrentAppSettings.GetValueOrDefault(PORT, 9123);
            set => CurrentAppSettings.AddOrUpdateValue(PORT, value);
        }

        public static int CacheLifeTime
        {
            get => CurrentAppSettings.GetValueOrDefault(CACHELIFETIME, 1);
            set => CurrentAppSettings.AddOrUpdateValue(CACHELIFETIME, value);
        }

        /// <summary>
        /// Holds only with a non-empty address and a port from 1 to 65535. For example, a stored
        /// port of 0 or 70000 makes it false.
        /// </summary>
        public static bool IsAvailable => !string.IsNullOrEmpty(IpAddr) && Port >= 1 && Port <= 65535;
    }
}
