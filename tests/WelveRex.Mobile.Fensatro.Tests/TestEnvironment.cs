using MonkeyCache.FileStore;

namespace WelveRex.Mobile.Fensatro.Tests
{
    /// <summary>
    /// What the Android head does before the app runs, reduced to what the core services need.
    /// </summary>
    static class TestEnvironment
    {
        public static void Init()
        {
            FormsHost.Host.Init(typeof(Settings).Assembly);
            Barrel.ApplicationId = "WelveRex.Mobile.Fensatro.Tests";
        }
    }
}
