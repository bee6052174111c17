/*
 * Loads this popup's XAML markup at runtime and connects the named elements it declares to the
 * page's fields, so code can use them after loading.
 */
#pragma warning disable CA1416 // Valider la compatibilité de la plateforme

using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using MonkeyCache.FileStore;
using Rg.Plugins.Popup.Pages;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Dto.Device;
using WelveRex.Mobile.Fensatro.Helpers;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Syncfusion.SfListView.XForms;
using WelveRex.Mobile.Fensatro.Dto.Client;
using WelveRex.Mobile.Fensatro.Components.ViewModels;

using Xamarin.Forms.Xaml;
using Xamarin.Forms;
namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewListeTache : AwaitableRgPopup
    {
        void __InitComponentRuntime()
        {
            // Parses the markup tied to the ViewListeTache type into this instance; the lookups
            // below depend on it, because named elements exist only once loading is done.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::WelveRex.Mobile.Fensatro.Views.ViewListeTache));
            // Each name must match an x:Name in the markup; a missing name leaves the field null.
            SelectTaskList = this.FindByName<AwaitableRgPopup>("SelectTaskList");
            searchBox = this.FindByName<SearchBar>("searchBox");
        }
    }
}
