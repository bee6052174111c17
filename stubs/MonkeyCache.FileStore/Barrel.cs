// Stand-in for MonkeyCache.FileStore's Barrel: a file per key holding its expiry and its JSON data.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace MonkeyCache.FileStore
{
    public class Barrel
    {
        static readonly Lazy<Barrel> current = new Lazy<Barrel>(() => new Barrel());

        /// <summary>
        /// Names the cache folder; set it before the first use of Current.
        /// </summary>
        public static string ApplicationId { get; set; }

        public static Barrel Current => current.Value;

        readonly string folder;

        Barrel()
        {
            if (string.IsNullOrEmpty(ApplicationId))
                throw new InvalidOperationException("Barrel.ApplicationId must be set before Barrel.Current is used.");
            folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                ApplicationId, "MonkeyCache");
            Directory.CreateDirectory(folder);
        }

        string PathOf(string key)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                key = key.Replace(c, '_');
            return Path.Combine(folder, key);
        }

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            string expiry = DateTime.UtcNow.Add(expireIn).Ticks.ToString(CultureInfo.InvariantCulture);
            lock (this)
                File.WriteAllText(PathOf(key), expiry + "\n" + JsonConvert.SerializeObject(data));
        }

        /// <summary>
        /// True when the key is absent or its time is past.
        /// </summary>
        public bool IsExpired(string key)
        {
            string content = Read(key);
            return content == null || new DateTime(long.Parse(content.Substring(0, content.IndexOf('\n')), CultureInfo.InvariantCulture), DateTimeKind.Utc) < DateTime.UtcNow;
        }

        /// <summary>
        /// The stored data, expired or not; the default value for an absent key.
        /// </summary>
        public T Get<T>(string key)
        {
            string content = Read(key);
            return content == null ? default : JsonConvert.DeserializeObject<T>(content.Substring(content.IndexOf('\n') + 1));
        }

        string Read(string key)
        {
            string path = PathOf(key);
            lock (this)
                return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }
}
