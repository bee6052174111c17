// The start: does on this machine what the Android head's MainActivity does, then shows which page
// the app opens on.
using System;
using FormsHost;
using WelveRex.Mobile.Fensatro;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;

int port = args.Length > 0 ? int.Parse(args[0]) : 9123;

Host.Init(typeof(App).Assembly);
Host.RegisterPlatformServices(() => DependencyService.Register<ILoggerService, HostLoggerService>());
Settings.IpAddr = "http://127.0.0.1";
Settings.Port = port;

Host.Start(() => Dependencies.Init());

Page page = Host.ShownPage;
Console.WriteLine($"Page shown: {page.GetType().Name} ({page.GetType().FullName})");
try
{
    Host.WaitUntil(() => !string.IsNullOrEmpty((page.BindingContext as LoginViewModel)?.WebServiceVersionNumber), TimeSpan.FromSeconds(15));
    Console.WriteLine((page.BindingContext as LoginViewModel).WebServiceVersionNumber);
}
catch (TimeoutException)
{
    Console.WriteLine($"No API version from {Settings.IpAddr}:{Settings.Port}: is FensatroServer running?");
}
