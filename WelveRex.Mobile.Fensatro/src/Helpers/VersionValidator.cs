using System;
using WelveRex.Mobile.Fensatro.Dto;

namespace WelveRex.Mobile.Fensatro.Helpers
{
    /// <summary>
    /// Checks the web service's version against the oldest this app works with, and this app's
    /// version against the oldest the web service accepts.
    /// </summary>
    public class VersionValidator
    {
        public const string MinimumAPIVersion = "1.0";

        private readonly VersionDto versionDto;

        public VersionValidator(VersionDto versionDto)
        {
            this.versionDto = versionDto;
        }

        public string MinAPIVersion => MinimumAPIVersion;

        public string MinAPKVersion => versionDto.MinAPKVersion;

        public bool ValidateAPI() => IsAtLeast(versionDto.APIVersion, MinAPIVersion);

        public bool ValidateAPK() => IsAtLeast(typeof(VersionValidator).Assembly.GetName().Version.ToString(), MinAPKVersion);

        /// <summary>
        /// An absent minimum accepts every version; an unreadable version passes no minimum.
        /// </summary>
        private static bool IsAtLeast(string version, string minimum)
        {
            if (string.IsNullOrEmpty(minimum))
                return true;
            return Version.TryParse(version, out Version current) && Version.TryParse(minimum, out Version required) && current >= required;
        }
    }
}
