// Stands in for Xamarin.Essentials.SecureStorage: values kept in a small file (EssentialsStandIn.StorageFolder/securestorage.txt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object Gate = new object();

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            lock (Gate)
            {
                Dictionary<string, string> values = Load();
                values[key] = value;
                var text = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in values)
                    text.Append(Encode(pair.Key)).Append('\t').Append(Encode(pair.Value)).Append('\n');
                // Values are stored only Base64-encoded in a plain file, whereas
                // Xamarin.Essentials encrypts them in the platform's keystore or keychain.
                File.WriteAllText(FilePath, text.ToString());
            }
            return Task.CompletedTask;
        }

        /// <summary>The stored value, or null when the key was never set.</summary>
        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));

            lock (Gate)
            {
                Load().TryGetValue(key, out string value);
                return Task.FromResult(value);
            }
        }

        static string FilePath => Path.Combine(EssentialsStandIn.StorageFolder, "securestorage.txt");

        static Dictionary<string, string> Load()
        {
            var values = new Dictionary<string, string>();
            if (!File.Exists(FilePath))
                return values;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 2)
                    values[Decode(parts[0])] = Decode(parts[1]);
            }
            return values;
        }

        static string Encode(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        static string Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }
}
