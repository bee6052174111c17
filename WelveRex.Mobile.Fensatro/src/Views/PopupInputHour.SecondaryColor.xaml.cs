/*
 * Sets up the hour-entry popup: the constructor loads the XAML, sets the title and, when a
 * secondary background colour exists, tints the page and tab selection with it, while a toolbar
 * click shows or hides the rubric filter.
 */
using System;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.TabView;
using WelveRex.Mobile.Fensatro.Dto.Interfaces.RubriqueElement;
using WelveRex.Mobile.Fensatro.Services;
using WelveRex.Mobile.Fensatro.Utils;
using WelveRex.Mobile.Fensatro.Views.Components;
using WelveRex.Mobile.Fensatro.Views.PopupMutiselect.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupInputHour
    {
        public PopupInputHour()
        {
            InitializeComponent();
            Title = RecordHourMessageProvider.HourEntryParameters;
            if (SecondaryColorService.Current.BackgroundColor.HasValue)
            {
                // A transparent secondary colour gets the "Gray-200" page background, and any
                // other colour gets a transparent one.
                SetDynamicResource(BackgroundColorProperty, SecondaryColorService.Current.BackgroundColor == Color.Transparent ? "Gray-200" : "Transparent");
                Tabview.SelectionIndicatorSettings.Color = SecondaryColorService.Current.BackgroundColor.Value;
                SecondaryTab.SelectionColor = SecondaryColorService.Current.BackgroundColor.Value;
            }
        }

        void ToolbarItem_Clicked(System.Object sender, System.EventArgs e)
        {
            // Each click flips the filter's visibility, so clicks alternate between showing and
            // hiding it.
            txtRubricFilter.IsVisible = !txtRubricFilter.IsVisible;
        }
    }
}
