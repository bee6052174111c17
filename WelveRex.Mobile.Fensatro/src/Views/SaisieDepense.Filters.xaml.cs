/*
 * Keeps a set of list filters in step with the filter controls on the view. Two bindable
 * properties copy the chosen agency and document type into ViewModel.Filters when they get a new
 * value. Each sort or state button stores an integer filter code under a settings key built from
 * its ClassId, flips between two codes on each press, swaps its icon, passes the code to Filters
 * and awaits applyFilters. After the view gets a parent, SetBindings binds a named element in the
 * parent to this view's two displayed properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using ValueType = WelveRex.Mobile.Fensatro.Services.DataStore.ValueType;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using WelveRex.Mobile.Fensatro.Dto.Interfaces.Models;
using WelveRex.Mobile.Fensatro.Views.Bl;
using WelveRex.Mobile.Fensatro.Exceptions;
using WelveRex.Mobile.Fensatro.Extensions;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Fensatro;
using WelveRex.Mobile.Fensatro.Services;
using WelveRex.Mobile.Fensatro.Services.DataStore;
using WelveRex.Mobile.Fensatro.Services.DataStore.BL;
using WelveRex.Mobile.Fensatro.Services.DataStore.Fensatro;
using WelveRex.Mobile.Fensatro.Services.Navigation;
using WelveRex.Mobile.Fensatro.Services.Settings;
using WelveRex.Mobile.Fensatro.Services.Settings.Fensatro;
using WelveRex.Mobile.Fensatro.Services.WelveRex;
using WelveRex.Mobile.Fensatro.Services.WelveRex.BL;
using WelveRex.Mobile.Fensatro.ViewModels.Bl;
using WelveRex.Mobile.Fensatro.Views.Components;
using WelveRex.Mobile.Fensatro.ViewModels.Fensatro;
using WelveRex.Mobile.Fensatro.Views.ElementsDesign;
using WelveRex.Mobile.Fensatro.Views.Components.Fensatro;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static WelveRex.Mobile.Fensatro.Services.DataStore.FormMode;

namespace WelveRex.Mobile.Fensatro.Views
{
    public partial class SaisieDepense : FensatroContentView
    {
        #region Properties
        #region DisplayedAgency
        /// <summary>
        /// Defaults to OneWayToSource, so a binding on this property writes back to its source; the
        /// change callback is what pushes the value into the filters.
        /// </summary>
        public static BindableProperty DisplayedAgencyProperty = BindableProperty.Create(nameof(DisplayedAgency), typeof(IAgencyConstraint), typeof(SaisieDepense), null, BindingMode.OneWayToSource, default, OnDisplayedAgencyChanged);

        private static void OnDisplayedAgencyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // A null or differently typed new value fails the pattern match, so clearing the
            // property leaves Filters.Agency as it was; the key is cast to string and throws if it
            // is another type.
            if (newvalue is IAgencyConstraint agency &&
                bindable is SaisieDepense saisieDepense)
                saisieDepense.ViewModel.Filters.Agency = (string)agency.Key;
        }

        public IAgencyConstraint DisplayedAgency
        {
            get => (IAgencyConstraint)GetValue(DisplayedAgencyProperty);
            set => SetValue(DisplayedAgencyProperty, value);
        }

        #endregion

        #region DisplayedDocumentType
        public static BindableProperty DisplayedDocumentTypeProperty = BindableProperty.Create(nameof(DisplayedDocumentType), typeof(TerminalDocumentTypeDecorator), typeof(SaisieDepense), defaultBindingMode: BindingMode.OneWayToSource, propertyChanged: OnDisplayedDocumentTypeChanged);

        private static void OnDisplayedDocumentTypeChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Stores a one-item list; if the decorator does not resolve to ITerminalDocumentType,
            // the list holds one null entry rather than being empty.
            if (newvalue is TerminalDocumentTypeDecorator documentType &&
                bindable is SaisieDepense saisieDepense)
                saisieDepense.ViewModel.Filters.DocumentType = new List<string> { documentType.Key.Fensatro.As<ITerminalDocumentType>()?.DocumentType };
        }

        public TerminalDocumentTypeDecorator DisplayedDocumentType
        {
            get => (TerminalDocumentTypeDecorator)GetValue(DisplayedDocumentTypeProperty);
            set => SetValue(DisplayedDocumentTypeProperty, value);
        }
        #endregion

        public Fensatro.TerminalDocumentDecorator TerminalDocumentTypeDecorator { get; set; }


        #endregion
        #region ViewModel
        /// <summary>
        /// Cast of BindingContext; if another object is assigned as BindingContext, this getter
        /// throws InvalidCastException.
        /// </summary>
        public SaisieDepenseViewModel ViewModel
        {
            get
            {
                return (SaisieDepenseViewModel)BindingContext;
            }
        }
        #endregion

        public SaisieDepense()
        {
            // The view model is assigned before InitializeComponent so bindings created from the
            // XAML have their context from the start.
            BindingContext = DependencyHelper.Injector.CreateInstance<SaisieDepenseViewModel>();
            InitializeComponent();
        }

		#region Commands

		#region Button SearchByDateFilter
		/// <summary>
		/// Opens the filter menu popup; isByDate is true only when the pressed button's text,
		/// lowercased, contains "rapproch" (so "Rapprochement" gives true, and null text gives
		/// false through ??).
		/// </summary>
		private async void SearchByDocumentTypeFilter_Click(object sender, EventArgs e)
		{
			if (!(sender is SfButton sfButton))
				return;
			InputMenuFilters menuPopupPage = new InputMenuFilters();

			var selectedFilter = sfButton.Text;
			menuPopupPage.isByDate = selectedFilter?.ToLower()?.Contains("rapproch")??false;
			await PopupNavigation.Instance.PushAsync(menuPopupPage);
		}
		#endregion
		
		#region Button Click
		/// <summary>
		/// The button's visible text is handed to applyFilters as the filter type, so renaming the
		/// button changes what is applied.
		/// </summary>
		private async void Handle_Click(object sender, System.EventArgs e)
		{
			if (!(sender is SfButton sfButton))
				return;

			var type = sfButton.Text;
			await applyFilters(type);
		}
		#endregion
		
		#region Button Click
		/// <summary>
		/// Clears the stored code to 0 or sets it to 2. A button with an empty ClassId does
		/// nothing, since the ClassId forms the settings key "{ClassId}.{filter}".
		/// </summary>
		private async void RefreshIsTotalementRapproche_Click(object sender, EventArgs e)
		{
			if (sender is SfButton sfButton)
			{
				var name = sfButton.ClassId;
				if (string.IsNullOrEmpty(name))
					return;
				// LoadAgency(true) is awaited before the stored code is read and changed.
				await ViewModel.LoadAgency(true);
				int filter = Settings.Get<int>($"{name}.{Settings.FensatroMobile.filter}");
				// A stored 0 becomes 2; any other value, including 1 or 2, becomes 0.
				filter = filter == 0 ? 2 : 0;
				Settings.Set($"{name}.{Settings.FensatroMobile.filter}", filter);

				// Code 0 shows the filterFalse glyph and code 2 shows filterTrue, drawn with the
				// fasolid font in WhiteSmoke.
				sfButton.ImageSource =
					new FontImageSource
					{
						Glyph = filter == 0 ? Settings.FensatroMobile.filterFalse : Settings.FensatroMobile.filterTrue,
						FontFamily = "fasolid",
						Color = Color.WhiteSmoke
					};
				
				// The same code goes to Filters, then applyFilters runs with no type argument.
				ViewModel.Filters.SetFilterIsTRapproche(filter);
				await applyFilters();
			}
		}

		/// <summary>
		/// Same scheme as the reset handler but alternates between 1 and 2: a stored 1 becomes 2,
		/// any other value becomes 1, and the icon is filterFalse at 1.
		/// </summary>
		private async void IsTotalementRapproche_Click(object sender, EventArgs e)
		{
			if (sender is SfButton sfButton)
			{
				var name = sfButton.ClassId;
				if (string.IsNullOrEmpty(name))
					return;
				await ViewModel.LoadAgency(true);
				int filter = Settings.Get<int>($"{name}.{Settings.FensatroMobile.filter}");
				filter = filter == 1 ? 2 : 1;
				Settings.Set($"{name}.{Settings.FensatroMobile.filter}", filter);

				sfButton.ImageSource =
					new FontImageSource
					{
						Glyph = filter == 1 ? Settings.FensatroMobile.filterFalse : Settings.FensatroMobile.filterTrue,
						FontFamily = "fasolid",
						Color = Color.WhiteSmoke
					};
				
				ViewModel.Filters.SetFilterIsTRapproche(filter);
				await applyFilters();
			}
		}

		/// <summary>
		/// Alternates between 3 and 4 for SetFilterIsValideTotal: a stored 3 becomes 4, anything
		/// else becomes 3. Because every handler works on the key of its own button's ClassId, the
		/// code saved there always comes from the pair of the handler last pressed.
		/// </summary>
		private async void DateValideTotalDesc_Click(object sender, EventArgs e)
        {
            if (sender is SfButton sfButton)
			{
				var name = sfButton.ClassId;
				if (string.IsNullOrEmpty(name))
					return;
				await ViewModel.LoadAgency(true);
				int filter = Settings.Get<int>($"{name}.{Settings.FensatroMobile.filter}");
				filter = filter == 3 ? 4 : 3;
				Settings.Set($"{name}.{Settings.FensatroMobile.filter}", filter);

				sfButton.ImageSource =
					new FontImageSource
					{
						Glyph = filter == 3 ? Settings.FensatroMobile.filterFalse : Settings.FensatroMobile.filterTrue,
						FontFamily = "fasolid",
						Color = Color.WhiteSmoke
					};
				
				ViewModel.Filters.SetFilterIsValideTotal(filter);
				await applyFilters();
			}
		}

		/// <summary>
		/// Alternates between 5 and 6, also passed to SetFilterIsValideTotal; a stored 5 becomes 6,
		/// anything else becomes 5, and the icon is filterFalse at 5.
		/// </summary>
		private async void DateValideTotalAsc_Click(object sender, EventArgs e)
		{
			if (sender is SfButton sfButton)
			{
				var name = sfButton.ClassId;
				if (string.IsNullOrEmpty(name))
					return;
				await ViewModel.LoadAgency(true);
				int filter = Settings.Get<int>($"{name}.{Settings.FensatroMobile.filter}");
				filter = filter == 5 ? 6 : 5;
				Settings.Set($"{name}.{Settings.FensatroMobile.filter}", filter);

				sfButton.ImageSource =
					new FontImageSource
					{
						Glyph = filter == 5 ? Settings.FensatroMobile.filterFalse : Settings.FensatroMobile.filterTrue,
						FontFamily = "fasolid",
						Color = Color.WhiteSmoke
					};
				
				ViewModel.Filters.SetFilterIsValideTotal(filter);
				await applyFilters();
			}
		}

		/// <summary>
		/// Alternates between 7 and 8 for SetFilterDateDepart: a stored 7 becomes 8, anything else
		/// becomes 7.
		/// </summary>
		private async void DateDepart_Click(object sender, EventArgs e)
        {
            if (sender is SfButton sfButton)
			{
				var name = sfButton.ClassId;
				if (string.IsNullOrEmpty(name))
					return;
				await ViewModel.LoadAgency(true);
				int filter = Settings.Get<int>($"{name}.{Settings.FensatroMobile.filter}");
				filter = filter == 7 ? 8 : 7;
				Settings.Set($"{name}.{Settings.FensatroMobile.filter}", filter);

				sfButton.ImageSource =
					new FontImageSource
					{
						Glyph = filter == 7 ? Settings.FensatroMobile.filterFalse : Settings.FensatroMobile.filterTrue,
						FontFamily = "fasolid",
						Color = Color.WhiteSmoke
					};
				
				ViewModel.Filters.SetFilterDateDepart(filter);
				await applyFilters();
			}
		}

		/// <summary>
		/// Alternates between 9 and 10 for SetFilterDateArrivee: a stored 9 becomes 10, anything
		/// else becomes 9.
		/// </summary>
		private async void DateArrivee_Click(object sender, EventArgs e)
        {
            if (sender is SfButton sfButton)
			{
				var name = sfButton.ClassId;
				if (string.IsNullOrEmpty(name))
					return;
				await ViewModel.LoadAgency(true);
				int filter = Settings.Get<int>($"{name}.{Settings.FensatroMobile.filter}");
				filter = filter == 9 ? 10 : 9;
				Settings.Set($"{name}.{Settings.FensatroMobile.filter}", filter);

				sfButton.ImageSource =
					new FontImageSource
					{
						Glyph = filter == 9 ? Settings.FensatroMobile.filterFalse : Settings.FensatroMobile.filterTrue,
						FontFamily = "fasolid",
						Color = Color.WhiteSmoke
					};
				
				ViewModel.Filters.SetFilterDateArrivee(filter);
				await applyFilters();
			}
		}

		/// <summary>
		/// Alternates between 11 and 12 for SetFilterDateLivraison: a stored 11 becomes 12,
		/// anything else becomes 11.
		/// </summary>
		private async void DateLivraison_Click(object sender, EventArgs e)
        {
            if (sender is SfButton sfButton)
			{
				var name = sfButton.ClassId;
				if (string.IsNullOrEmpty(name))
					return;
				await ViewModel.LoadAgency(true);
				int filter = Settings.Get<int>($"{name}.{Settings.FensatroMobile.filter}");
				filter = filter == 11 ? 12 : 11;
				Settings.Set($"{name}.{Settings.FensatroMobile.filter}", filter);

				sfButton.ImageSource =
					new FontImageSource
					{
						Glyph = filter == 11 ? Settings.FensatroMobile.filterFalse : Settings.FensatroMobile.filterTrue,
						FontFamily = "fasolid",
						Color = Color.WhiteSmoke
					};
				
				ViewModel.Filters.SetFilterDateLivraison(filter);
				await applyFilters();
			}
		}
		
		/// <summary>
		/// Only updates Filters; unlike the buttons it does not call applyFilters.
		/// </summary>
		private void ReferenceCommerceSearch_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (sender is SearchBar searchBar)
			{
				// Null or empty text sets the filter to null; any other text becomes a one-item
				// list holding the whole search text.
				ViewModel.Filters.ReferenceCommerce = string.IsNullOrEmpty(searchBar.Text) ? null : new List<string> {searchBar.Text};
			}
		}
		#endregion

		private async void MenuDelivery_OnClicked(object sender, EventArgs e)
        {
            // Shows the delivery date popup; this handler reads no result from it.
            var menuPopupPage = new InputPageDeliveryDateBl();
            await PopupNavigation.Instance.PushAsync(menuPopupPage);
        }

        #endregion

        #region Templates
        /// <summary>
        /// Each item renders as a bold, padded, medium-size label bound to the item's Key property.
        /// </summary>
        private DataTemplate CreateKeyItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Padding = new Thickness(10),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = (Color)FindResource("Gray-400")
                };
                // The color resource is looked up when the template creates a label, not when the
                // template is built.
                label.SetBinding(Label.TextProperty, "Key");
                return label;
            });
        }

        private object FindResource(string key)
        {
            // This view's own resources are tried first, then the application's dictionary, whose
            // indexer throws if the key is absent there too.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
        #endregion

        /// <summary>
        /// Runs again each time the parent changes, so the bindings follow the view into its
        /// current parent.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            SetBindings();
        }

        public void SetBindings()
        {
            // Finds an element named "ViewModel" in the parent's name scope and binds its Agency
            // property one way from this view's DisplayedAgency; with no parent or no such
            // element, nothing is bound.
            this.Parent?.FindByName<SaisieDepenseViewModel>(nameof(ViewModel))?.SetBinding(SaisieDepenseViewModel.AgencyProperty, new Binding(nameof(DisplayedAgency), source: this, mode: BindingMode.OneWay));
            // Same lookup, binding the element's TerminalDocumentTypeDecorator property one way
            // from DisplayedDocumentType.
            this.Parent?.FindByName<SaisieDepenseViewModel>(nameof(ViewModel))?.SetBinding(SaisieDepenseViewModel.TerminalDocumentTypeDecoratorProperty, new Binding(nameof(DisplayedDocumentType), source: this, mode: BindingMode.OneWay));
        }
    }
}
