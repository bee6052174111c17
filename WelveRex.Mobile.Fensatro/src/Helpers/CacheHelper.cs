using System;
using MonkeyCache.FileStore;

namespace WelveRex.Mobile.Fensatro.Helpers
{
    /// <summary>
    /// Keeps values in the device cache; without an expiry given, they last the number of days
    /// set in Settings.CacheLifeTime.
    /// </summary>
    public static class CacheHelper
    {
        public static void SaveInCache<T>(string key, T value, TimeSpan? expireIn = null)
        {
            Barrel.Current.Add(key, value, expireIn ?? TimeSpan.FromDays(Settings.CacheLifeTime));
        }

        /// <summary>
        /// The default value when the key is missing or expired.
        /// </summary>
        public static T LoadFromCache<T>(string key)
        {
            return Barrel.Current.IsExpired(key) ? default : Barrel.Current.Get<T>(key);
        }
    }
}
