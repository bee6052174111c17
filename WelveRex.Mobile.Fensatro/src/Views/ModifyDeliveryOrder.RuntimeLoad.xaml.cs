/*
 * Builds this popup's view at runtime from its XAML and stores the named elements in fields. It
 * also builds a swipe template that shows a delete icon on a red background. The XAML must be
 * loaded before any lookup, because the named elements only exist in the page's name scope after
 * loading.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
public partial class ModifyDeliveryOrder : AwaitableRgPopup 
{
	private void __InitComponentRuntime () 
	{
		// Parses the XAML tied to this type and applies it to this instance, which registers every
		// x:Name in the page's name scope.
		global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::WelveRex.Mobile.Fensatro.Views.ModifyDeliveryOrder));
		// Each lookup matches the name string to an x:Name in the XAML and casts the result to the
		// requested control type, so both must stay in step with the markup.
		btnValidate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button> (this, "btnValidate");
		generalTab = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.XForms.TabView.SfTabItem> (this, "generalTab");
		DeliveryOrderTypePicker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker> (this, "DeliveryOrderTypePicker");
		EtatBonLivraison = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker> (this, "EtatBonLivraison");
		InputCodeFournisseur = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.XForms.TextInputLayout.SfTextInputLayout> (this, "InputCodeFournisseur");
		btnEmplacementBudget = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button> (this, "btnEmplacementBudget");
		DateLivraisonPrevue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.XForms.TextInputLayout.SfTextInputLayout> (this, "DateLivraisonPrevue");
		DatePickerDateLivraisonPreveue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DatePicker> (this, "DatePickerDateLivraisonPreveue");
		StatutTransportConteneur = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.XForms.TextInputLayout.SfTextInputLayout> (this, "StatutTransportConteneur");
		StatutTransport = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker> (this, "StatutTransport");
		InputCodeReceptionneur = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.XForms.TextInputLayout.SfTextInputLayout> (this, "InputCodeReceptionneur");
		btnCodeReceptionneur = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button> (this, "btnCodeReceptionneur");
		checkBoxReceptionTotale = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.XForms.Buttons.SfCheckBox> (this, "checkBoxReceptionTotale");
		dataGrid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.SfDataGrid.XForms.SfDataGrid> (this, "dataGrid");
		// The resource named LeftSwipeTemplate is resolved through the same name scope as the
		// controls.
		LeftSwipeTemplate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DataTemplate> (this, "LeftSwipeTemplate");
	}
}
public partial class ModifyDeliveryOrder
{
	/// <summary>
	/// Creates the swipe view in code: a red outer grid holding a centred inner grid that holds the
	/// delete icon.
	/// </summary>
	DataTemplate CreateLeftSwipeTemplate()
        {
            // The factory lambda runs each time the template is inflated, so every swipe gets its
            // own grid and image.
            return new DataTemplate(() => {
                // FromRgb takes 0–255 channels here, giving a red tone; Fill lets the outer grid
                // cover the whole swipe area.
                var mainGrid = new Grid
                {
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    Margin = 5, Padding = 1, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill
                };
                // Centring this inner grid, rather than the image itself, keeps the icon in the
                // middle of the red area.
                var gridContainer = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // The image source comes from the ProvideValue result for the embedded resource
                // path, cast to ImageSource.
                var img = new Image()
                {
                    Source = (ImageSource)new ImageResourceExtension
                        {Source = "WelveRex.Mobile.Fensatro.Resources.Images.Delete.png"}.ProvideValue(null),
                    HeightRequest = 35,
                    WidthRequest = 35,
                    BackgroundColor = Color.Transparent,
                };
                // Row and column 0 place the icon in the inner grid's single cell.
                Grid.SetColumn(img, 0);
                Grid.SetRow(img, 0);
                gridContainer.Children.Add(img);
                mainGrid.Children.Add(gridContainer);
                return mainGrid;
            }
            );
        }
}
}
