// Stands in for Xamarin.Essentials' DeviceDisplay, DisplayInfo, DeviceInfo and DevicePlatform: the values the host sets in EssentialsStandIn.
using System;

namespace Xamarin.Essentials
{
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double height, double density)
        {
            Height = height;
            Density = density;
        }

        /// <summary>In physical pixels.</summary>
        public double Height { get; }

        /// <summary>Physical pixels per device-independent unit.</summary>
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// Reports whatever EssentialsStandIn.Display holds, unlike Xamarin.Essentials, which reads
        /// the real main screen.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => EssentialsStandIn.Display;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public bool Equals(DevicePlatform other) => string.Equals(name ?? "Unknown", other.name ?? "Unknown", StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => (name ?? "Unknown").GetHashCode();

        public override string ToString() => name ?? "Unknown";

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Reports EssentialsStandIn.Platform, which is Unknown unless set, where
        /// Xamarin.Essentials gives the running OS.
        /// </summary>
        public static DevicePlatform Platform => EssentialsStandIn.Platform;
    }
}
